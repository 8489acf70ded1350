/*
 * Lets the player drag a gondola cabin along a spline while the cabin pulls on a rope. Start links
 * the hook's spline mover, the cabin's tap events and the rope's child elements. A coroutine then
 * keeps finding the rope body nearest the hook. Each physics step, while the cabin is held, the
 * spline parameter moves toward the pointer's side, and the nearest rope body is pushed toward the
 * cabin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityDebugger.Debugger;

public class GondolaController : MonoBehaviour {

	StayOnSpline mover;
	public Transform hook;
	public Transform cabin;
	public GameObject rope;

	/// <summary>
	/// Seconds between searches for the rope element nearest the hook; between searches,
	/// FixedUpdate keeps pushing whichever body the last search found.
	/// </summary>
	public float findClosestRopeEvery = 0.066f;
	public float weight = 10;

	[Tooltip("Maps the horizontal aspect of the vector from hook to finger to the move speed in parameters")]
	public MapFloat dragSpeed = new MapFloat(0, 1, 0, 0.01f);

	float postDragDuration = 0.5f;
	float postDragSpeed = 1;

	/// <summary>
	/// Set and cleared by the cabin's down and up events; FixedUpdate only drags while it is true.
	/// </summary>
	bool touched;
	List<GameObject> ropeElements;
	Rigidbody closestRopeBody;
	Vector3 lastPointerPosition;
	Vector3 startPointerPosition;
	SplineEvents[] splineEvents;

	void Start () {
		if (hook != null) {
			mover = hook.GetComponent<StayOnSpline>();
		}
		else Debug.LogWarning("Please assign a hook to Gondola " + gameObject.GetPath());
		if (cabin != null) {
			Tappable t = cabin.GetComponent<Tappable>();
			t.downEvent.AddListener(OnCabinTouchStarted);
			t.upEvent.AddListener(OnCabinTouchFinished);
		}
		else Debug.LogWarning("Please assign a cabin to Gondola " + gameObject.GetPath());
		if (rope != null) {
			ropeElements = new List<GameObject>();
			for (int i = 0; i < rope.transform.childCount; i++) {
				ropeElements.Add(rope.transform.GetChild(i).gameObject);
			}
			StartCoroutine(FindClosestRopeElement());
		}
		else Debug.LogWarning("Please assign a rope to Gondola " + gameObject.GetPath());

		splineEvents = GetComponentsInChildren<SplineEvents>();
	}
	
	void FixedUpdate () {
		if (touched) {
			// Dragging is skipped when neither output bound of dragSpeed is positive.
			if (dragSpeed.to[0] > 0 || dragSpeed.to[1] > 0)
			{
				Vector3 touchWorldPosition = Camera.main.ScreenToWorldPoint((Vector2)Input.mousePosition, cabin.position.z);
				Vector3 vectorTowardsTouch = touchWorldPosition - cabin.position;
				lastPointerPosition = touchWorldPosition;
				// Cosine between screen-right and the direction to the pointer, from -1 to 1; its
				// sign picks the direction along the spline and its size is mapped to a step, so a
				// pointer up and to the right at 45 degrees gives about 0.71 and a positive step
				// of dragSpeed.Map(0.71).
				float horizontalAlignment = Vector3.Dot(Vector3.right, vectorTowardsTouch.normalized);
				float targetParameter = mover.Parameter + Mathf.Sign(horizontalAlignment) * dragSpeed.Map(Mathf.Abs(horizontalAlignment));

				mover.Parameter = targetParameter;
			}
		}
		// The push grows with the hook-to-cabin distance and with weight, and is applied at the
		// hook's position.
		Vector3 forceTowardsControlPoint = cabin.position - hook.position;
		// Inside FixedUpdate, Time.deltaTime returns the fixed step. Without rope elements there is
		// no body to push.
		if (closestRopeBody != null)
			closestRopeBody.AddForceAtPosition(forceTowardsControlPoint * weight * Time.deltaTime, hook.position);
	}

	IEnumerator FindClosestRopeElement() {
		while (true) {
			float closestDistance = Mathf.Infinity;
			foreach (GameObject element in ropeElements) {
				Vector3 distanceVectorToElement = element.transform.position - hook.position;
				// Strict comparison keeps the earlier child when two elements are equally close.
				if (distanceVectorToElement.magnitude < closestDistance) {
					closestRopeBody = element.GetComponent<Rigidbody>();
					closestDistance = distanceVectorToElement.magnitude;
				}
			}
			yield return new WaitForSeconds(findClosestRopeEvery);
		}
	}

	public void OnCabinTouchStarted (TouchData touchData) {
		touched = true;
		startPointerPosition = Camera.main.ScreenToWorldPoint(touchData.worldPoint);
	}

	public void OnCabinTouchFinished (TouchData touchData) {
		touched = false;
	}

	IEnumerator MoveHook(Vector3 pointerPosition) {
		float timer = 0;
		float direction = Mathf.Sign((Camera.main.ScreenToWorldPoint(pointerPosition) - startPointerPosition).x);
		float magnitude = Camera.main.ScreenToWorldPoint(pointerPosition).x - lastPointerPosition.x;
		float normedMagnitude = Mapping.Normalize(magnitude, 0, 0.001f, true);
		while (timer < postDragDuration) {
			float targetParameter = mover.Parameter + normedMagnitude * direction * postDragSpeed * (postDragDuration - timer) / postDragDuration * Time.fixedDeltaTime;
			mover.Parameter = targetParameter;
			yield return new WaitForFixedUpdate();
			timer += Time.fixedDeltaTime;
		}
	}
}
