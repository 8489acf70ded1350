/*
 * Because this object handles the drag interfaces, the event system delivers drags to it instead
 * of its ancestors. Each handler re-sends the same event data starting at the parent, and the
 * nearest ancestor with a matching handler receives it. The object needs a parent transform.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Passes the drag events to the parent RectTransform (ScrollRect).
/// </summary>
public class PassDragEventsUp : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    void Start() {
    }
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
    }

    public void OnDrag(PointerEventData eventData)
    {
        ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.dragHandler);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.endDragHandler);
    }
}
