using UnityEngine;
using UnityEngine.EventSystems;

public class Hoverable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {

	public bool sendWorldPoint = false;
	/// <summary>
	/// Determine whether to check if mouse/pointer is pressed or not
	/// </summary>
	public bool checkPressed = false;

	public Camera cam;

	/// <summary>
	/// Should the controller get a bit of haptic feedback when entering the hoverable?
	/// </summary>
	public bool sendHapticFeedback = true;

	public PointerEvent enterEvent = new PointerEvent();

	public PointerEvent exitEvent = new PointerEvent();

	private bool isHovered;
	private int hoverPointerId;

	private void Start() {
		// This replaces any camera set in the inspector. Without a main camera, no events fire.
		cam = Camera.main;
	}

	bool CanUse(int pointerId, bool expectPressed = true) {
		// Unity gives mouse buttons ids -1, -2 and -3, so only the left button and touches (0 and
		// up) pass.
		if(pointerId < -1)
			return false;
			
		return expectPressed == SingletonBehavior<InputManager>.Instance.IsPointerPressed(pointerId);
	}

	public void OnPointerEnter(PointerEventData eventData) {
		if(SingletonBehavior<GameController>.Instance.LockInput) return;

		//Only continue if mouse is pressed
		if(!checkPressed || CanUse(eventData.pointerId)) {
			StartHover(eventData);
		}
	}

	void StartHover(PointerEventData eventData) {
		if(!isHovered && enabled && enterEvent != null && cam) {
			hoverPointerId = eventData.pointerId;

			Vector3 point = eventData.position;
			// For example, an object at z 0 and a camera at z -10 give a distance of 10 for
			// ScreenToWorldPoint.
			point.z = transform.position.z - cam.transform.position.z; //plane distance is the Z-coordinate
			// Rumble only while the pointer is held, so a plain mouse hover gives none.
			if(sendHapticFeedback && CanUse(eventData.pointerId)) {
				Platform.Android.RumbleController.StartRumble(Platform.RumblePattern.Soft, eventData.pointerId);
			}

			enterEvent.Invoke(new TouchData(sendWorldPoint ? cam.ScreenToWorldPoint(point) : point, eventData.pointerId));
		}
		// Set even when no event fired, so later enters are ignored until StopHover runs.
		isHovered = true;
	}

	public void OnPointerExit(PointerEventData eventData) {
		StopHover(eventData);
	}

	void StopHover(PointerEventData eventData) {
		// Only the pointer that started the hover can fire the exit event.
		if(isHovered && eventData.pointerId == hoverPointerId && enabled && exitEvent != null && cam) {
            Vector3 point = eventData.position;
			point.z = transform.position.z - cam.transform.position.z; //plane distance is the Z-coordinate
			exitEvent.Invoke(new TouchData(sendWorldPoint ? cam.ScreenToWorldPoint(point) : point, eventData.pointerId));
		}
		isHovered = false;
	}

	public void OnPointerDown(PointerEventData eventData) {
		if(SingletonBehavior<GameController>.Instance.LockInput) return;

		//Given that set to true, only send hover event if mouse is pressed
		if(checkPressed && CanUse(eventData.pointerId)) {
			StartHover(eventData);
        }
	}

	public void OnPointerUp(PointerEventData eventData) {
		//Given that set to true, only send unhover event if mouse is NOT pressed
		if(checkPressed && CanUse(eventData.pointerId, false)) {
			StopHover(eventData);
        }
	}

}
