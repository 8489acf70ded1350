/*
 * Makes a Rigidbody bob around a height. Every few seconds it picks a new target, alternately
 * above and below targetY, and while it is below that target it pushes up with a capped force.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RiseToPosition : MonoBehaviour
{
	private float nextTimeToChangeTarget;
	public float targetY;
	private float currentTargetY;
	private int currentOffsetSign;
	private Rigidbody body;
	public float speed = 2f;
	public float maxForce = 1f;
	[Tooltip("how far we want random targets to be from set target. Only use positive values. Will be toggled between " +
	         "addition and subtraction every time target changes")]
	public Vector2 targetOffsetRange = new Vector2(2, 5);
	[Tooltip("how much time passes between target changes")]
	public Vector2 changeTargetRange = new Vector2(2, 4);

	[Button(nameof(UseCurrentPositionAsTarget))]
	public ButtonCallback SetTarget;
	
	private void Start ()
	{
		body = GetComponent<Rigidbody>();
		nextTimeToChangeTarget = Time.time+Random.Range(changeTargetRange[0], changeTargetRange[1]);
		currentTargetY = targetY;
		currentOffsetSign = 1;
	}
	
	private void FixedUpdate()
	{
		if (Time.time > nextTimeToChangeTarget)
		{
			// The sign starts at 1, so the first random target is below targetY and later ones
			// alternate.
			currentOffsetSign *= -1;
			currentTargetY = targetY + currentOffsetSign* Random.Range(targetOffsetRange[0], targetOffsetRange[1]);
			nextTimeToChangeTarget = Time.time+Random.Range(changeTargetRange[0], changeTargetRange[1]);
		}
		
		float distance = currentTargetY - transform.position.y;
		float speedToGetTo = speed - body.velocity.y;

		// With speed 2 and an upward velocity of 0.5 the push is min(1.5, maxForce 1) = 1. Above a
		// velocity of 2 it turns negative and brakes the rise. No force is applied above the
		// target.
		if (distance > 0)
		{
			body.AddForce(0, Mathf.Min(speedToGetTo, maxForce), 0);
		}
	}

	/// <summary>
	/// Only targetY changes here; the moving target picks it up at the next target change.
	/// </summary>
	public void UseCurrentPositionAsTarget()
	{
		targetY = transform.position.y;
	}
}
