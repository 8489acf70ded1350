/*
 * Each physics step, while the Rigidbody's speed is inside the threshold band and the object is
 * not being dragged, it asks every child SplineEvents' Intersector to refresh its data and then
 * notifies that SplineEvents. These refreshes are spaced at least updateEvery seconds apart. When
 * a drag begins, each child's intersections are reset once, and the dragged flag stops that reset
 * from repeating. Dropping below the lower threshold clears the timer, so the next movement
 * refreshes immediately.
 */
using UnityEngine;
using UnityDebugger;

public class UpdateSplines : MonoBehaviour 
{
    private SplineEvents[] splineEvents;
    private DraggableEvents draggable;
    public Rigidbody body;
    /// <summary>
    /// x is the exclusive lower speed bound and y the inclusive upper bound, compared as squares;
    /// at speed 2, 0.0025 &lt; 4 &lt;= 9, so an update is allowed.
    /// </summary>
    public Vector2 updateVelocityThresholds = new Vector2(0.05f, 3f);
    [Tooltip("how long the pause is until updating again. in seconds")]
    public float updateEvery = 0.2f;
    /// <summary>
    /// -1 is below any Time.time, so an update is due at once.
    /// </summary>
    private float nextUpdateTime = -1f;
    /// <summary>
    /// Remembers the previous drag state so only the step a drag starts resets intersections.
    /// </summary>
    private bool dragged = false;

    void Start () 
    {   
        // Each SplineEvents found here is expected to carry an Intersector on the same object.
        splineEvents = GetComponentsInChildren<SplineEvents>();
        draggable = GetComponent<DraggableEvents>();
        if (body == null){
            body = GetComponent<Rigidbody>();
        }
        if (body == null){
            Debugger.LogWarning("UpdateSplines expects a Rigidbody component", null);
            // Disabling stops FixedUpdate, which reads body without a null check.
            enabled = false;
        }   
        nextUpdateTime = -1f;
    }
    
    void FixedUpdate()
    {
        if (draggable != null)
        {
            if (draggable.IsDragged)
            {
                if (!dragged)
                {
                    foreach (SplineEvents events in splineEvents)
                    {
                        Intersector inter = events.GetComponent<Intersector>();
                        inter.ResetIntersections();
                    }
                    dragged = true;
                }
            } else {
                if (dragged){
                    dragged = false;
                }
            }
        }

        Vector3 velocity = body.velocity;
        float velocitysqrMagnitude = velocity.sqrMagnitude;         
        // Squares are compared so no square root is needed.
        bool bigEnough = velocitysqrMagnitude > updateVelocityThresholds[0] * updateVelocityThresholds[0];
        bool slowEnough = velocitysqrMagnitude <= updateVelocityThresholds[1] * updateVelocityThresholds[1];
        
        if (bigEnough)
        {
            if ((draggable != null && !draggable.IsDragged) || draggable == null) 
            {
                // Above the upper bound the timer is left as is, so updates resume on the schedule
                // once the speed falls back.
                if (slowEnough && Time.time > nextUpdateTime) 
                {   
                    foreach (SplineEvents events in splineEvents)
                    {
                        Intersector inter = events.GetComponent<Intersector>();
                        inter.UpdateData();
                        events.IntersectionsUpdated();
                    }
                    
                    nextUpdateTime = Time.time + updateEvery;
                }
            }
        } 
        else {
            // Slow or still objects clear the wait, so the next movement updates without delay.
            nextUpdateTime = -1f;
        }
    }
}
