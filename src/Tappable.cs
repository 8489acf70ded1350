/*
 * Turns pointer down, up and click events on this object into UnityEvents that carry a TouchData
 * with the pointer's position and id. A press records its time and pointer id. Up and click fire
 * only for that same pointer. A click also needs no drag and a hold shorter than the pointer's
 * tapTimeout from InputManager. Positions are screen coordinates with z set to the
 * camera-to-object depth, optionally converted to world space.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Platform;

public class Tappable : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public bool sendWorldPoint;
    public bool sendHapticFeedback = true;
    public PointerEvent tapEvent = new PointerEvent();
    public PointerEvent downEvent = new PointerEvent();
    public PointerEvent upEvent = new PointerEvent();

    private float downTime = 0.0f;
    private int downPointerId;

    private void Start () 
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Seconds since the last recorded press. For example, a press at 3.2 and a click at 3.5
        // gives 0.3.
        float timeDelta = Time.time - downTime;

        if (!eventData.dragging && eventData.pointerId == downPointerId && timeDelta < SingletonBehavior<InputManager>.Instance.thresholds.input[eventData.pointerId].tapTimeout && enabled && tapEvent != null)
        {
            Vector3 point = eventData.position;

            // The depth is measured along world z from the camera to this object. With the camera
            // at z = -10 and the object at 0, this gives 10, so ScreenToWorldPoint lands on the
            // object's plane.
            point.z = transform.position.z - eventData.pressEventCamera.transform.position.z;

            if (sendHapticFeedback)
            {
                RumbleController.StartRumble(RumblePattern.Soft, eventData.pointerId);
            }

            // Without sendWorldPoint, the listener receives the screen position with that depth in
            // z.
            tapEvent.Invoke(new TouchData(sendWorldPoint ? eventData.pressEventCamera.ScreenToWorldPoint(point) : point, eventData.pointerId));
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // While input is locked, the method returns before the press time and id are recorded. A
        // later click is then checked against the earlier press.
        if (SingletonBehavior<GameController>.Instance.LockInput)
        {
            return;
        }

        downTime = Time.time;
        downPointerId = eventData.pointerId;

        if (enabled && downEvent != null)
        {
            Vector3 point = eventData.position;

            point.z = transform.position.z - eventData.pressEventCamera.transform.position.z;
            downEvent.Invoke(new TouchData(sendWorldPoint ? eventData.pressEventCamera.ScreenToWorldPoint(point) : point, eventData.pointerId));
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (SingletonBehavior<GameController>.Instance.LockInput)
        {
            return;
        }

        // A release fires only for the pointer that last went down here. Unlike click, it has no
        // time or drag check.
        if (enabled && upEvent != null && eventData.pointerId == downPointerId)
        {
            Vector3 point = eventData.position;

            point.z = transform.position.z - eventData.pressEventCamera.transform.position.z;
            upEvent.Invoke(new TouchData(sendWorldPoint ? eventData.pressEventCamera.ScreenToWorldPoint(point) : point, eventData.pointerId));
        }   
    }
}
