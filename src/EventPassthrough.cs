/*
 * Relays pointer and drag events that reach this object to each receiver GameObject with
 * BroadcastMessage, so the receiver and its children get a method call named after the event. Each
 * interface handler passes its own flag to PassOn, which drops events whose bit is not set in the
 * events mask. With CheckOverlap on, a receiver is skipped unless a ray from the main camera
 * through the pointer position hits its collider bounds, or its renderer bounds when it has no
 * collider.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventPassthrough : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IDropHandler {
	public GameObject[] receivers;
	public bool CheckOverlap = false;
	[Flags] public enum EventTypes { PointerEnter = 1 << 0, PointerExit = 1 << 1, PointerDown = 1 << 2, PointerUp = 1 << 3, PointerClick = 1 << 4, BeginDrag = 1 << 5, EndDrag = 1 << 6, Drag = 1 << 7, Drop = 1 << 8 }
	[FlagField] public EventTypes events;

	public void OnPointerEnter(PointerEventData eventData) { PassOn(EventTypes.PointerEnter, eventData); }
	public void OnPointerExit(PointerEventData eventData) { PassOn(EventTypes.PointerExit, eventData); }
	public void OnPointerDown(PointerEventData eventData) { PassOn(EventTypes.PointerDown, eventData); }
	public void OnPointerUp(PointerEventData eventData) { PassOn(EventTypes.PointerUp, eventData); }
	public void OnPointerClick(PointerEventData eventData) { PassOn(EventTypes.PointerClick, eventData); }
	public void OnBeginDrag(PointerEventData eventData) { PassOn(EventTypes.BeginDrag, eventData); }
	public void OnEndDrag(PointerEventData eventData) { PassOn(EventTypes.EndDrag, eventData); }
	public void OnDrag(PointerEventData eventData) { PassOn(EventTypes.Drag, eventData); }
	public void OnDrop(PointerEventData eventData) { PassOn(EventTypes.Drop, eventData); }

	private void PassOn(EventTypes eventType, BaseEventData eventData) {
		foreach (GameObject receiver in receivers) {
			receiver.BroadcastMessage("On"+eventType, eventData, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void PassOn(EventTypes eventType, PointerEventData eventData) {
		// Mask test example: with events = PointerDown|PointerUp (4|8 = 12), a click (16) gives 12
		// & 16 = 0 and is dropped.
		if ((events & eventType) == 0) return;
		foreach (GameObject receiver in receivers) {
			if (CheckOverlap) {
				// Check for 3D colliders
				Collider collider = receiver.GetComponent<Collider>();
				if (collider != null) {
					if (!collider.bounds.IntersectRay(Camera.main.ScreenPointToRay(eventData.position))) {
						// this receiver does not exist under the pointer, skip this one
						continue;
					}
				} else {
					// Check for 3D renderers if 3D colliders are not available
					Renderer renderer = receiver.GetComponent<Renderer>();
					if (renderer != null) {
						if (!renderer.bounds.IntersectRay(Camera.main.ScreenPointToRay(eventData.position))) {
							// this receiver does not exist under the pointer, skip this one
							continue;
						}
					}
				}
			}
			// The message name is "On" plus the enum value's name, so PointerClick becomes
			// "OnPointerClick". DontRequireReceiver means receivers without that method raise no
			// error.
			receiver.BroadcastMessage("On"+eventType, eventData, SendMessageOptions.DontRequireReceiver);
		}
	}
}
