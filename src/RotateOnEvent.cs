/*
 * Maps each event value to an angle through floatToAngle and adds it to the current z rotation.
 */
using UnityEngine;

public class RotateOnEvent : MonoBehaviour
{
	public SubscriptionFloat updateEvent;
	public MapFloat floatToAngle = new MapFloat(0,10,0,10);
	private float zRotation;

	private void Start ()
	{
		updateEvent.Action = UpdateRotation;
	}

	protected virtual void UpdateRotation (float speed)
	{
		transform.Rotate(0, 0, floatToAngle.Map(speed));
	}
}
