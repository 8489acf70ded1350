/*
 * Holds a spline node's movement bounds as an x/y rectangle and clamps or measures positions
 * against it. The bounds are taken from a BoxCollider's bounds in Start, and the collider is then
 * disabled; without a collider the bounds stay a zero-size rectangle at the origin. Callers move
 * the node through UpdatePosition, which raises positionUpdated after each move.
 */
using UnityEngine;
using UnityEngine.Events;

public class FormableNode : MonoBehaviour
{
    [HideInInspector]
    public SplineNode splineNode;

    [HideInInspector]
    public Rect limits = new Rect(0, 0, 0, 0);

    [HideInInspector]
    public Vector3 lastPosAtLimit;

    [HideInInspector]
    public Vector3 lastPosOverLimit;

    [HideInInspector]
    public Vector3 toPosOverLimit;

    [HideInInspector]
    public Vector3 posWhileOverLimit;

    public UnityEvent positionUpdated;

    protected virtual void Start ()
    {
        splineNode = GetComponent<SplineNode>();

        BoxCollider collider = GetComponent<BoxCollider>();

        if (collider != null)
        {
            setLimits(collider.bounds);

			collider.enabled = false;
        }
    }

    public void setLimits(Bounds b)
    {
        // Only x and y of the bounds are kept, so depth is ignored in every later check.
        limits = new Rect(b.min.x, b.min.y, b.size.x, b.size.y);
    }

    public bool overVerticalLimits(Vector3 pos)
    {
        return pos.y < limits.yMin || pos.y > limits.yMax;
    }

	public Vector3 getPosInsideLimits(Vector3 pos, float offset=0)
	{
		// Each axis is clamped on its own, and the comparisons include the edges, so a point lying
		// exactly on an edge is also pushed inward by offset. For example, with x limits 0..10 and
		// an offset of 1, an x of -3 becomes 1 and an x of 12 becomes 9.
		Vector3 inPos = pos;
        
        if(inPos.x <= limits.xMin)
            inPos.x = limits.xMin + offset;
    
        if(inPos.y <= limits.yMin)
            inPos.y = limits.yMin + offset;
    
        if(inPos.x >= limits.xMax)
            inPos.x = limits.xMax - offset;

        if(inPos.y >= limits.yMax)
            inPos.y = limits.yMax - offset;
        
        return inPos;
	}

    public Vector3 getPosInsideVerticalLimits(Vector3 position, float offset=0)
    {
        Vector3 inPos = position;
        
        // The else-if skips the upper check when the lower one has already moved the value.
        if(inPos.y <= limits.yMin)
            inPos.y = limits.yMin + offset;
        else if(inPos.y >= limits.yMax)
            inPos.y = limits.yMax - offset;

        return inPos;
    }

    public Vector3 getPosInsideHorizontalLimits(Vector3 position, float offset=0)
    {
        Vector3 inPos = position;
        
        if(inPos.x <= limits.xMin)
            inPos.x = limits.xMin + offset;
        else if(inPos.x >= limits.xMax)
            inPos.x = limits.xMax - offset;
        
        return inPos;
    }

    /// <summary>
    /// Returns 0 at the vertical centre and 1 at either edge. For example, with y limits 0..10, a y
    /// of 7.5 or 2.5 gives 0.5. InverseLerp clamps, so a position beyond a limit also gives 1.
    /// </summary>
    public float getNormalizedDistanceToVerticalLimits()
    {
        float y = transform.position.y;

        if(y > limits.center.y) //Over center;
            return Mathf.InverseLerp(limits.center.y, limits.yMax, y);

        return Mathf.InverseLerp(limits.center.y, limits.yMin, y);
    }

    public float getNormalizedVerticalPosition()
    {
        float y = transform.position.y;

        // For example, with y limits 0..10, a y of 2.5 gives 0.25.
        float t = Mathf.InverseLerp(limits.yMin, limits.yMax, y);

        return Mathf.Clamp(t, 0, 1);
    }

    public float getVerticalLimitSize()
    {
        return limits.yMax - limits.yMin;
    }

    public void UpdatePosition(Vector3 position)
    {
        transform.position = position;

        // Listeners are notified only after the transform has moved, so they read the new
        // position.
        SendPositionUpdated();
    }

    public void SendPositionUpdated()
    {
        positionUpdated.Invoke();
    }
}
