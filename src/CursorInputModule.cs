using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sends pointer events for controller cursors as the engine's standalone module does for the
/// mouse: each cursor from GetInputModules is one pointer, with the cursor's cursorId as its id.
/// The object under a cursor is the first collider a ray from the main camera through the cursor
/// hits on the default raycast layers (UI graphics are not hit).
/// </summary>
public abstract class CursorInputModule : BaseInputModule
{
	private readonly Dictionary<int, PointerEventData> pointerData = new Dictionary<int, PointerEventData>();

	/// <summary>
	/// The cursors this module reads.
	/// </summary>
	protected abstract CursorInput[] GetInputModules();

	/// <summary>
	/// Worth running only while one of its cursors has a controller.
	/// </summary>
	public override bool ShouldActivateModule()
	{
		if (!base.ShouldActivateModule())
		{
			return false;
		}

		foreach (CursorInput cursor in GetInputModules())
		{
			if (cursor.isActiveAndEnabled && cursor.HasController())
			{
				return true;
			}
		}
		return false;
	}

	public override void Process()
	{
		foreach (CursorInput cursor in GetInputModules())
		{
			if (cursor.isActiveAndEnabled && cursor.HasController())
			{
				ProcessCursor(cursor);
			}
		}
	}

	/// <summary>
	/// Enter and exit as the object under the cursor changes; down, up and click (up over the
	/// object that got the down, without a drag in between) from button 0; begin drag, drag and
	/// end drag once the cursor has moved the event system's drag threshold while pressed.
	/// </summary>
	private void ProcessCursor(CursorInput cursor)
	{
		Vector2 position = cursor.mousePosition;

		PointerEventData data;
		if (!pointerData.TryGetValue(cursor.cursorId, out data))
		{
			data = new PointerEventData(eventSystem);
			data.pointerId = cursor.cursorId;
			data.position = position;
			pointerData[cursor.cursorId] = data;
		}

		data.delta = position - data.position;
		data.position = position;

		GameObject target = null;
		RaycastResult raycast = new RaycastResult();
		RaycastHit hit;
		Camera camera = Camera.main;
		if (camera != null && Physics.Raycast(camera.ScreenPointToRay(position), out hit))
		{
			target = hit.collider.gameObject;
			raycast.gameObject = target;
			raycast.screenPosition = position;
		}
		data.pointerCurrentRaycast = raycast;

		if (target != data.pointerEnter)
		{
			if (data.pointerEnter != null)
			{
				ExecuteEvents.ExecuteHierarchy(data.pointerEnter, data, ExecuteEvents.pointerExitHandler);
			}
			data.pointerEnter = target;
			if (target != null)
			{
				ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerEnterHandler);
			}
		}

		if (cursor.GetMouseButtonDown(0))
		{
			data.pressPosition = position;
			data.pointerPressRaycast = raycast;
			data.pressEventCamera = camera;
			data.eligibleForClick = true;
			data.dragging = false;
			data.pointerPress = target;
			data.pointerDrag = target;
			if (target != null)
			{
				ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
			}
		}

		if (cursor.GetMouseButton(0) && data.pointerDrag != null)
		{
			float threshold = eventSystem.pixelDragThreshold;
			if (!data.dragging && (position - data.pressPosition).sqrMagnitude >= threshold * threshold)
			{
				data.dragging = true;
				data.eligibleForClick = false;
				ExecuteEvents.ExecuteHierarchy(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
			}
			if (data.dragging && data.delta != Vector2.zero)
			{
				ExecuteEvents.ExecuteHierarchy(data.pointerDrag, data, ExecuteEvents.dragHandler);
			}
		}

		if (cursor.GetMouseButtonUp(0))
		{
			if (data.pointerPress != null)
			{
				ExecuteEvents.ExecuteHierarchy(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
				if (data.eligibleForClick && data.pointerPress == target)
				{
					ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
				}
			}
			if (data.dragging && data.pointerDrag != null)
			{
				ExecuteEvents.ExecuteHierarchy(data.pointerDrag, data, ExecuteEvents.endDragHandler);
			}

			data.eligibleForClick = false;
			data.dragging = false;
			data.pointerPress = null;
			data.pointerDrag = null;
		}
	}
}
