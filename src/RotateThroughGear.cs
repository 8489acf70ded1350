/*
 * Sets the rotation to the starting Euler angles plus the latest transmission, so each update
 * replaces the previous turn instead of adding to it.
 */
using UnityEngine;

public class RotateThroughGear : TransformThroughGear
{
	private Vector3 initialRotation;

	protected override void Initialize ()
	{
		initialRotation = transform.rotation.eulerAngles;
	}
	
	protected override void UpdateTransform (Vector3 transmission)
	{
		Vector3 newRotation = initialRotation + transmission;
		transform.rotation = Quaternion.Euler(newRotation);
	}
}
