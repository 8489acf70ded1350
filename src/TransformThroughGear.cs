/*
 * Base class for components that move their transform in step with a gear. While the gear is
 * moving, each frame passes the gear's transmission, scaled by factor and masked per axis by
 * affectedAxes, to the subclass's UpdateTransform. Roughly every 0.1 seconds it also tells the
 * listed intersectors to refresh their data. Start calls the subclass's Initialize before caching
 * anything.
 */
using UnityEngine;
using UnityDebugger;

public abstract class TransformThroughGear : MonoBehaviour
{
    [SerializeField]
    private Gear gear;

    public Intersector[] intersectorsToUpdate;

    //the SplineEvents of just _those_ that will be updated - just to cache them!
    private SplineEvents[] eventsToUpdate;

    public Vector3 affectedAxes = Vector3.one;
    public float factor = 1f;

    private float updateIntersectorsEvery = 0.1f;
    private float timer;

    /// <summary>
    /// Example: transmission 2, factor 0.5 and affectedAxes (0, 1, 0) give (0, 1, 0).
    /// </summary>
    private Vector3 Transmission { get { return this.affectedAxes * (this.gear.transmission * this.factor); } }

    protected abstract void Initialize();
    protected abstract void UpdateTransform(Vector3 transmission);

    void Start()
    {
        Initialize();

        // Null intersectors and those without SplineEvents are skipped, so the trailing slots of
        // this array can remain null.
        eventsToUpdate = new SplineEvents[intersectorsToUpdate.Length];
        int setTo = 0;
        foreach (Intersector intersector in intersectorsToUpdate)
        {
            if (intersector == null)
            {
                Debugger.LogWarning(this.GetPath() + " has an Intersector that is NULL. Continueing for now.");
                continue;
            }
            SplineEvents splineEvents = intersector.GetComponent<SplineEvents>();
            if (splineEvents != null)
                eventsToUpdate[setTo++] = splineEvents;
        }
    }

    void Update()
    {
        // While the gear is missing or stopped, nothing moves and the refresh timer does not
        // advance.
        if (gear == null || !gear.moving)
            return;
        
        UpdateTransform(Transmission);

        timer += Time.deltaTime;

        if (intersectorsToUpdate != null && timer > updateIntersectorsEvery)
        {
            // Reset to zero rather than reduced by the interval, so refreshes come at most once
            // per 0.1 s and any overshoot is dropped.
            timer = 0f;
            foreach (Intersector inter in intersectorsToUpdate)
            {
                if (inter == null)
                    continue;

                inter.UpdateData();
            }
        }
    }
}
