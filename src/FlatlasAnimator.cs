/*
 * Handles animation event strings aimed at child objects. Each string is parsed into a child path
 * and a parameter, and the child is looked up under this transform. The child's Render hierarchy
 * is then created if it is missing, before the frame is switched or the render is mirrored.
 */
using UnityEngine;

public class FlatlasAnimator : MonoBehaviour
{
	public static string GetFrameObject(string objectPath)
	{
		// Slashes become underscores, so "Walk/3" maps to "Walk_3"; null passes through unchanged.
		return objectPath == null ? null : objectPath.Replace("/", "_");
	}

	public void LoopAnimation()
	{

	}

	/*
		Note: This can be called with no parameter, just object path,
		if one wants the sprite to disappear.
  */
	public void EnableFrameObject(string childEventString)
	{
		FlatlasChildEvent evt = childEventString.ToChildEvent();

		Transform object_transform = transform.Find(evt.ObjectPath);

		if (object_transform != null) {
			FlatlasObjectMaker.CreateOrGetRender(object_transform);
			FlatlasObject flatlasObject = object_transform.GetComponent<FlatlasObject>();


			if (flatlasObject != null) {
				// A string with no parameter yields a null name, which hides the current frame and
				// shows none.
				flatlasObject.UpdateCurrentObject(GetFrameObject(evt.Parameter));


			} else
				Debug.Log("Child " + evt.ObjectPath + " is not a Flatlas Object!");
		} else
			Debug.Log("Child " + evt.ObjectPath + " could not be found!");

	}

	public void RotateX(string childEventString)
	{

		FlatlasChildEvent evt = childEventString.ToChildEvent();

		Transform object_transform = transform.Find(evt.ObjectPath);

		if (object_transform != null) {
			Transform render = FlatlasObjectMaker.CreateOrGetRender(object_transform);

			// A parameter of "true" sets x scale to -1 and mirrors the render; "false" restores 1.
			render.localScale = new Vector3(bool.Parse(evt.Parameter) ? -1 : 1, 1, 1);

		} else
			Debug.Log("Child " + evt.ObjectPath + " could not be found!");
	}

}
