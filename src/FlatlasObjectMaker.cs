/*
 * Turns a sprite child into a Flatlas object on first use. It adds FlatlasObject, removes the
 * SpriteRenderer and builds a Render child with one empty folder per tier. Later calls return the
 * existing Render.
 */
using UnityEngine;

public class FlatlasObjectMaker
{

	public static Transform CreateOrGetRender(Transform childTransform)
	{

		Transform render = childTransform.Find(FlatlasObject.RENDER_NAME);
		if (render == null) {
			childTransform.gameObject.AddComponent<FlatlasObject>();
			var r = childTransform.GetComponent<SpriteRenderer>();

			// flipX is read before the SpriteRenderer is destroyed, then carried over as a
			// negative x scale on Render.
			var flip = r != null && r.flipX;
			Object.DestroyImmediate(r);

			render = CreateChild(childTransform, FlatlasObject.RENDER_NAME);
			render.localScale = new Vector3(flip ? -1 : 1, 1, 1);

			foreach (FlatlasResolutionMode resolution in FlatlasResolutionMode.MODES) {
				CreateChild(render, resolution.Path);
			}
		}

		return render;
	}

	private static Transform CreateChild(Transform parent, string name)
	{
		Transform newChild = new GameObject(name).transform;
		newChild.SetParent(parent);
		// A reset local transform keeps every folder aligned with its parent.
		newChild.localPosition = new Vector3(0, 0, 0);
		newChild.localScale = new Vector3(1, 1, 1);
		newChild.localRotation = Quaternion.identity;
		return newChild;
	}

}
