/*
 * Turns the wheel about z by the mapped speed, signed by directionReference's direction, or
 * forward when there is none.
 */
using UnityEngine;
using UnityDebugger;

public class Wheels : RotateOnEvent 
{
	public MoveOnSpline directionReference;

	protected override void UpdateRotation(float speed)
	{
		int direction = 1;
		if (directionReference != null)
		{
			direction = directionReference.direction;
		}

		transform.Rotate(0f, 0f, floatToAngle.Map(speed) * direction);
	}
}
