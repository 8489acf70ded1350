using UnityEngine;

/*
	Applies a sideways impulse force in the swipe direction, at the given position if set

	Attach this script with a DraggableEvents script
 */
[RequireComponent(typeof(DraggableEvents))]
public class ApplyForceOnSwipe : MonoBehaviour
{
	public Transform applyAt;

	DraggableEvents drag;

	public float swipeImpulseStrength = 100.0f;

	public float swipeDurationThreshold = 0.5f;

	void Awake ()
	{
		drag = GetComponent<DraggableEvents>();
	}

	void OnEnable()
	{
		// This is undone in OnDisable, so a disabled component no longer reacts to swipes.
		drag.swipeDragged += SwipeDrag;
	}

	public void SwipeDrag()
	{
		// Only quick swipes count: the drag must have started less than swipeDurationThreshold
		// seconds ago.
		if(Time.time - drag.dragStartTime < swipeDurationThreshold) {

			// Only the sign of the horizontal delta is used, so swipe length never changes the
			// impulse. A zero delta pushes right.
			var impulse = Vector3.right * Mathf.Sign(drag.pointerDeltaX) * swipeImpulseStrength;

			if(applyAt==null)
				drag.body.AddForce(impulse, ForceMode.Impulse);
			else
				drag.body.AddForceAtPosition(impulse, applyAt.position, ForceMode.Impulse);
		}
	}

	void OnDisable()
	{
		drag.swipeDragged -= SwipeDrag;
	}
}
