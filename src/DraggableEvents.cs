using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Reports drags of this object by the event system: IsDragged while a pointer drags it, and on
/// release swipeDragged (with the drag's start time and horizontal screen travel) followed by
/// stopDragged. EndDrag ends a drag from code, raising only stopDragged.
/// </summary>
public class DraggableEvents : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// The body being dragged; this object's Rigidbody unless set.
    /// </summary>
    public Rigidbody body;

    public event Action swipeDragged;
    public event Action stopDragged;

    /// <summary>
    /// Time.time when the current (or last) drag began.
    /// </summary>
    [HideInInspector]
    public float dragStartTime;

    /// <summary>
    /// Horizontal screen distance the pointer has travelled since the drag began, in pixels.
    /// </summary>
    [HideInInspector]
    public float pointerDeltaX;

    public bool IsDragged { get; private set; }

    private int pointerId;
    private float startX;

    void Awake()
    {
        if (body == null)
        {
            body = GetComponent<Rigidbody>();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (IsDragged)
        {
            return;
        }
        IsDragged = true;
        pointerId = eventData.pointerId;
        dragStartTime = Time.time;
        startX = eventData.pressPosition.x;
        pointerDeltaX = eventData.position.x - startX;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!IsDragged || eventData.pointerId != pointerId)
        {
            return;
        }
        pointerDeltaX = eventData.position.x - startX;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!IsDragged || eventData.pointerId != pointerId)
        {
            return;
        }
        pointerDeltaX = eventData.position.x - startX;
        IsDragged = false;
        if (swipeDragged != null)
        {
            swipeDragged();
        }
        if (stopDragged != null)
        {
            stopDragged();
        }
    }

    public void EndDrag()
    {
        if (!IsDragged)
        {
            return;
        }
        IsDragged = false;
        if (stopDragged != null)
        {
            stopDragged();
        }
    }
}
