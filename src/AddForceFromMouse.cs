/*
 * Pushes this object's Rigidbody while it is dragged: each drag event applies a force at the point
 * first hit, equal to the world-space drag offset times forceFactor.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AddForceFromMouse : MonoBehaviour, IBeginDragHandler, IDragHandler
{

    public Vector3 startPosition;
    public Vector3 currentForce;
    public float forceFactor = 1;

    void Start()
    {
        
    }

    void Update ()
    {
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
        startPosition = eventData.pointerCurrentRaycast.worldPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        currentForce = (eventData.pointerCurrentRaycast.worldPosition - startPosition) * forceFactor;
        GetComponent<Rigidbody>().AddForceAtPosition(currentForce, startPosition);
    }
}
