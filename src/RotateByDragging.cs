/*
 * Turns an object with a pointer drag, like a crank. Pointer events record the pointer's angle
 * around the object's screen position, relative to where it was first grabbed. FixedUpdate then
 * applies torque towards that angle to an attached Rigidbody, or sets the rotation directly when
 * there is none. An optional Gear reports limits, and while at a limit the torque follows only the
 * drag direction.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class RotateByDragging : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
	[Tooltip("turn this on if this crank should work while camera moves")]
	public bool updateScreencenter = false;
	
	public float angle {get;private set;}
	/// <summary>
	/// -100 means no pointer holds the object; only the first pointer to press is tracked.
	/// </summary>
	int pointerId = -100;
	Vector3 vector;
	float lastAngle;
	float initialAngle;
	int rotationDirection;
	float dragAngleDiff;
	float rotationVelocity;
	float rotationSmoothTime;
	Vector2 screenCenter;
	Vector2 lastPointerPosition;
	[Tooltip("if this is true the object will try to rotate so that the point at which it has been dragged is as close as possible to the pointer. Set this to false when using slow rotation forces and encountering hiccups")]
	public bool rotateToPointer = true;
	public float speed = 2;
	float initialMaxAngularVelocity;
	public float maxAngularVelocity = 14;
	float initialAngularDrag;
	public float angularDrag = 1;
	Rigidbody body;
	Gear gear;
	bool atLimit = false;
	public bool dragged = false;
	/// <summary>
	/// Time without drag events after which dragged falls back to false.
	/// </summary>
	public float undragAfter = 0.034f; // tweak this value with great care
	Coroutine undragRoutine;

	void Start()
	{
		gear = GetComponent<Gear>();
		
		if (gear != null) {
			gear.atLimit.AddListener(AtLimit);
			gear.leavingLimit.AddListener(LeavingLimit);
		}
		
		screenCenter = (Vector2)Camera.main.WorldToScreenPoint(transform.position);
		
		body = GetComponent<Rigidbody>();
		// Started here so OnDrag always has a routine to stop.
		undragRoutine = StartCoroutine(SetDragFalse());
	}

	public void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1, 0, 0, 0.333f);
		Gizmos.DrawSphere(Camera.main.ScreenToWorldPoint(new Vector3(screenCenter.x, screenCenter.y, 20)), 0.15f);
		Gizmos.color = new Color(0, 0, 1, 0.333f);
		Gizmos.DrawSphere(Camera.main.ScreenToWorldPoint(new Vector3(lastPointerPosition.x, lastPointerPosition.y, 20)), 0.15f);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if(pointerId > -100) return;

		pointerId = eventData.pointerId;

		screenCenter = (Vector2)Camera.main.WorldToScreenPoint(transform.position);
		// Offset between the pointer's angle and the current z rotation, so later angles are
		// targets for the rotation itself and grabbing doesn't make it jump.
		initialAngle = AngleToUpVector(eventData.position) - transform.rotation.eulerAngles.z;

		// The body's own settings are saved here and restored when the pointer is let go.
		if(body != null) {
			initialAngularDrag = body.angularDrag;
			initialMaxAngularVelocity = body.maxAngularVelocity;
			body.maxAngularVelocity = maxAngularVelocity;
			body.angularDrag = angularDrag;
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Ending here restores the body's settings even when the pointer is released without
		// dragging.
		OnEndDrag(eventData);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if(eventData.pointerId != pointerId) return;

		lastAngle = AngleToUpVector(eventData.position, initialAngle);
	}

	public void OnDrag(PointerEventData eventData)
	{
		if(eventData.pointerId != pointerId) return;

		dragged = true;
		// Restarting the delay keeps dragged true while events keep arriving and clears it once
		// the pointer rests for undragAfter seconds.
		StopCoroutine(undragRoutine);
		undragRoutine = StartCoroutine(SetDragFalse());

		if(updateScreencenter)
			screenCenter = (Vector2)Camera.main.WorldToScreenPoint(transform.position);

		lastPointerPosition = eventData.position;
		angle = AngleToUpVector(eventData.position, initialAngle);
		// DeltaAngle gives the shortest signed step, so crossing 0/360 counts as a small move, not
		// a near-full turn.
		dragAngleDiff = Mathf.DeltaAngle(lastAngle, angle);
		rotationDirection = (int)Mathf.Sign(dragAngleDiff);
		lastAngle = angle;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if(eventData.pointerId != pointerId) return;

		pointerId = -100;
		if(body != null) {
			body.maxAngularVelocity = initialMaxAngularVelocity;
			body.angularDrag = initialAngularDrag;
		}
	}

	void FixedUpdate()
	{
		if(pointerId == -100) return;

		float diffAngle;

		if(rotateToPointer) {
			diffAngle = Mathf.DeltaAngle(transform.eulerAngles.z, angle);
			// At a limit the magnitude is kept but the sign follows the last drag direction.
			if(atLimit)
				diffAngle = Mathf.Abs(diffAngle) * rotationDirection;
		} else {
			// Without rotateToPointer, torque comes only from the last drag step, and only while
			// the pointer keeps moving.
			if(!dragged) return;

			diffAngle = dragAngleDiff;
		}

		if(body != null) {
			// Torque scales with the angle still to go, so a 90 degree gap pushes ten times harder
			// than a 9 degree one.
			Vector3 torque = Vector3.forward * diffAngle * Time.deltaTime * speed;
			body.AddTorque(torque);
		} else
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
	}

	public float AngleToUpVector(Vector2 pointerScreenPosition, float offset = 0)
	{
		Vector3 direction = pointerScreenPosition - screenCenter;
		direction.Normalize();
		// Atan2 measures from +x; adding 270 measures from up instead, so a pointer straight above
		// the center gives (90+270)%360 = 0 and one to the right gives 270.
		float angle = (Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x) - offset + 270) % 360;
		
		return angle;
	}

	void AtLimit()
	{
		atLimit = true;
	}

	void LeavingLimit()
	{
		atLimit = false;
	}

	IEnumerator SetDragFalse()
	{
		yield return new WaitForSeconds(undragAfter);
		dragged = false;
	}
}
