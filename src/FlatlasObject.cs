/*
 * Shows one frame of a sprite, found at Render/<resolution>/<frame>, by enabling its MeshRenderer
 * and disabling the previous one. Awake recovers the shown frame and its resolution from the
 * existing hierarchy. UpdateResolution and UpdateCurrentObject change which child is visible. When
 * a frame is missing at the chosen tier, lower tiers are tried in turn.
 */
using System;
using UnityEngine;


public class FlatlasObject : MonoBehaviour
{
	public static readonly string RENDER_NAME = "Render";
	public string currentName;
	public GameObject currentObject;


	/// <summary>
	/// This default holds until Awake finds a folder or the camera picks a tier.
	/// </summary>
	private FlatlasResolutionMode resolution = FlatlasResolutionMode.RESOLUTION_MD;


	void Awake()
	{
		// CreateOrGetRender adds this component before it makes the Render folders.
		if (currentObject == null && transform.Find(RENDER_NAME) != null) {
			Transform renderObject = transform.Find(RENDER_NAME);
			foreach (Transform resolutionMode in renderObject) {

				// If no frame is enabled, this ends as the last folder scanned, or null if that
				// folder's name matches no tier.
				resolution = FlatlasResolutionMode.GetResolution(resolutionMode.name);

				foreach (Transform potentialFrame in resolutionMode) {
					// Every frame child is expected to carry a MeshRenderer.
					if (potentialFrame.GetComponent<MeshRenderer>().enabled) {
						Debug.Log(currentObject);
						currentObject = potentialFrame.gameObject;
						currentName = currentObject.name;

						break;
					}

				}

				// The folder holding the shown frame keeps its resolution.
				if (currentObject != null)
					break;
			}
		}
	}

	public void UpdateResolution(FlatlasResolutionMode resolution)
	{
		if (this.resolution != resolution) {
			Debug.Log("Changing resolution of " + name + " to " + resolution.Path);

			this.resolution = resolution;
			// Shows the same frame name again under the new tier.
			UpdateCurrentObject(currentName);
		}
	}

	public void UpdateCurrentObject(string name)
	{
		if (currentObject != null) {

			// Hiding first ensures at most one frame is enabled by this component.
			currentName = null;
			currentObject.GetComponent<MeshRenderer>().enabled = false;
			currentObject = null;
		}

		currentName = name;

		if (!String.IsNullOrEmpty(name)) {
			EnableCurrentObject(resolution);
		}
	}

	private void EnableCurrentObject(FlatlasResolutionMode resolution)
	{
		if (resolution != null) {

			// Needs the Render child and the tier folder to exist, as CreateOrGetRender builds
			// them.
			Transform resObject = transform.Find(RENDER_NAME).Find(resolution.Path).Find(currentName);


			if (resObject != null) {
				currentObject = resObject.gameObject;
				currentObject.GetComponent<MeshRenderer>().enabled = true;
			} else {

				// A frame missing under "200" is looked for under "150", "100" and then "50"
				// before the warning.
				FlatlasResolutionMode downgraded = FlatlasResolutionMode.Downgrade(resolution);

				if (downgraded != null)
					EnableCurrentObject(downgraded);
				else
					Debug.LogWarning("Object " + currentName + " could not be found!");
			}


		} else
			Debug.LogWarning("Resolution is null! " + name);

	}
}
