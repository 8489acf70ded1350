/*
 * Chooses a resolution tier for every FlatlasObject from its depth distance to this camera. The
 * choice is made once at start and again whenever the camera's z position changes.
 */
using UnityEngine;

public class FlatlasCamera : MonoBehaviour
{
	private int maxResolution;
	private FlatlasObject[] flatlasObjects;
	private float lastZ;
	public static readonly float DISTANCE_4K = 10f;
	public static readonly float DISTANCE_HD = 15f;
	public static readonly float DISTANCE_MD = 25f;

	void Start()
	{

		// The result caps the tiers that may be chosen: 4K needs above 2, HD above 1, MD above 0.
		maxResolution = DpiUtility.GetCurrentVariant(0, 1, 2, 3);
		// The list is gathered once, so objects created later are never updated.
		flatlasObjects = Resources.FindObjectsOfTypeAll<FlatlasObject>();
		UpdateAllFlatlasObjects();
	}

	void Update()
	{
		if (lastZ != transform.position.z) {
			UpdateAllFlatlasObjects();
		}
	}

	private void UpdateAllFlatlasObjects()
	{
		lastZ = transform.position.z;

		foreach (FlatlasObject flObject in flatlasObjects) {

			float distance = flObject.transform.position.z - lastZ;
			// Dividing by x scale makes larger objects count as nearer. For example, a distance of
			// 20 at scale 2 gives 10, which is not below 10, so HD is chosen when allowed.
			distance /= flObject.transform.lossyScale.x;

			FlatlasResolutionMode chosen;

			if (distance < DISTANCE_4K && maxResolution > 2)
				chosen = FlatlasResolutionMode.RESOLUTION_4K;
			else if (distance < DISTANCE_HD && maxResolution > 1)
				chosen = FlatlasResolutionMode.RESOLUTION_HD;
			else if (distance < DISTANCE_MD && maxResolution > 0)
				chosen = FlatlasResolutionMode.RESOLUTION_MD;
			else
				chosen = FlatlasResolutionMode.RESOLUTION_SD;


			flObject.UpdateResolution(chosen);
		}
	}

}
