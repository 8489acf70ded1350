using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the places where its spline crosses the splines of its neighbours, as intersections
/// sorted by parameter. Crossings are looked for in x and y only (on screen when the game controller
/// projects intersections), so splines at different depths cross where they look crossed. Each
/// crossing is a pair: one intersection in each intersector, linked through other. Subclasses build
/// the geometry and find the crossings; this class keeps the pairs, the neighbourhood, the direction
/// and tag rules, and finds the spline positions closest to a screen point.
/// </summary>
[RequireComponent(typeof(Spline))]
public class Intersector : PoolActive<Intersector>
{
    /// <summary>
    /// The directions of travel along the spline: Forward is towards higher parameters. Block
    /// allows none.
    /// </summary>
    public enum Direction
    {
        Both, Forward, Backward, Block
    }

    /// <summary>
    /// Rules for the screen search. Distances are in pixels, the components weighted by factor.
    /// tag: when not empty, only intersectors that this tag can use. visibleOnly: only positions the
    /// camera sees unhidden by hills, tested at the spline position, or with
    /// useDragPositionVisibility at the screen point brought to the spline position's depth.
    /// </summary>
    public class Filter
    {
        public float maxScreenDistance;
        public string tag;
        public bool visibleOnly;
        public bool useDragPositionVisibility;
        public Vector2 factor;

        public Filter(float maxScreenDistance, string tag, bool visibleOnly, bool useDragPositionVisibility, Vector2 factor)
        {
            this.maxScreenDistance = maxScreenDistance;
            this.tag = tag;
            this.visibleOnly = visibleOnly;
            this.useDragPositionVisibility = useDragPositionVisibility;
            this.factor = factor;
        }
    }

    /// <summary>
    /// Screen search: at least this many samples, and one per this many world units.
    /// </summary>
    const int minScreenSamples = 20;
    const float screenSampleLength = 0.5f;

    public Spline spline;

    [Tooltip("The part of the spline (from, to parameter) this intersector covers")]
    public Vector2 limits = new Vector2(0f, 1f);

    public bool transitional;
    public bool invisble;
    public bool jump;

    [Tooltip("Maximum distance a touch above the spline can drag it [% of screen height]; negative uses the selector's value")]
    public float maxDistanceFactorAboveSpline = -1f;

    public Direction direction;

    [Tooltip("Tags of the objects that can use this spline; empty allows all")]
    public string[] allowedTags = new string[0];

    public float costFactor = 1f;
    public float speedFactor = 1f;

    [HideInInspector]
    public Bounds worldBounds;

    [HideInInspector]
    public List<Intersector> neighbours = new List<Intersector>();

    public SortedList<float, Intersection> intersections = new SortedList<float, Intersection>();

    bool started;

    /// <summary>
    /// Multiplies path costs along this spline.
    /// </summary>
    public float CostFactor
    {
        get { return costFactor; }
    }

    /// <summary>
    /// Divides path costs along this spline.
    /// </summary>
    public float SpeedFactor
    {
        get { return speedFactor; }
    }

    /// <summary>
    /// Length in world units of the part of the spline within limits.
    /// </summary>
    public float Length
    {
        get { return spline.ConvertNormalizedParameterToDistance(limits[1] - limits[0]); }
    }

    protected void Awake()
    {
        if (spline == null)
            spline = GetComponent<Spline>();
    }

    protected void Start()
    {
        started = true;
        Initialize();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The first time, Start initializes, once every intersector of the scene is enabled.
        if (started)
            Initialize();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        foreach (Intersector neighbour in neighbours)
        {
            if (neighbour != null)
                neighbour.neighbours.Remove(this);
        }
        neighbours.Clear();
        ResetIntersections();
    }

    /// <summary>
    /// Makes the neighbourhood mutual, so that an update of either side finds the pair's
    /// crossings, and updates the data. Neighbours that have not started yet gather their own
    /// when they do, so their lists are left empty until then.
    /// </summary>
    public virtual void Initialize()
    {
        foreach (Intersector neighbour in neighbours)
        {
            if (neighbour != null && neighbour.started && !neighbour.neighbours.Contains(this))
                neighbour.neighbours.Add(this);
        }

        UpdateData();
    }

    /// <summary>
    /// Rebuilds geometry and bounds from the spline and finds the intersections again. A disabled
    /// intersector keeps none.
    /// </summary>
    public void UpdateData()
    {
        if (!isActiveAndEnabled || spline == null)
            return;

        UpdateGeometry();
        UpdateBounds();
        ResetIntersections();
        FindIntersections();
    }

    /// <summary>
    /// Removes every intersection of this intersector and their partners from the neighbours.
    /// </summary>
    public void ResetIntersections()
    {
        foreach (Intersection intersection in intersections.Values)
        {
            Intersection other = intersection.other;
            if (other == null || other.intersector == null)
                continue;

            int index = other.intersector.intersections.IndexOfValue(other);
            if (index >= 0)
                other.intersector.intersections.RemoveAt(index);
        }
        intersections.Clear();
    }

    /// <summary>
    /// Whether travel in a direction (-1, +1, or 0 for starting out either way) is allowed.
    /// </summary>
    public bool AllowDirection(int checkDirection)
    {
        switch (direction)
        {
            case Direction.Forward:
                return checkDirection >= 0;
            case Direction.Backward:
                return checkDirection <= 0;
            case Direction.Block:
                return false;
            default:
                return true;
        }
    }

    public bool CanUse(string tag)
    {
        return allowedTags.Length == 0 || System.Array.IndexOf(allowedTags, tag) >= 0;
    }

    /// <summary>
    /// Whether the bounds of both overlap in x and y (on screen when intersections are projected).
    /// Depth is ignored.
    /// </summary>
    public bool Overlaps(Intersector other)
    {
        Vector2 min, max, otherMin, otherMax;
        FlatBounds(worldBounds, out min, out max);
        FlatBounds(other.worldBounds, out otherMin, out otherMax);
        return min.x <= otherMax.x && max.x >= otherMin.x && min.y <= otherMax.y && max.y >= otherMin.y;
    }

    /// <summary>
    /// The intersection at a parameter, or null.
    /// </summary>
    public Intersection GetIntersection(float param)
    {
        foreach (Intersection intersection in intersections.Values)
        {
            if (Mathf.Abs(intersection.Parameter - param) < 0.0001f)
                return intersection;
        }
        return null;
    }

    /// <summary>
    /// Adds the nearest intersection at or below param (direction -1), at or above it (+1), or
    /// both (0) to result. Returns the number added.
    /// </summary>
    public int GetAdjacentIntersections(float param, List<Intersection> result, int direction)
    {
        Intersection previous = null, next = null;
        foreach (Intersection intersection in intersections.Values)
        {
            if (intersection.Parameter <= param)
                previous = intersection;
            if (intersection.Parameter >= param && next == null)
                next = intersection;
        }

        int added = 0;
        if (direction <= 0 && previous != null)
        {
            result.Add(previous);
            added++;
        }
        if (direction >= 0 && next != null && next != previous)
        {
            result.Add(next);
            added++;
        }
        return added;
    }

    /// <summary>
    /// The spline position within limits closest to a screen point, or null if the filter rejects
    /// it.
    /// </summary>
    public virtual ISplinePosition FindClosestTo(Vector2 screenPoint, Filter filter = null)
    {
        float screenDistance;
        return ClosestOnScreen(screenPoint, filter, out screenDistance);
    }

    /// <summary>
    /// This intersector's closest position keyed by its screen distance (empty if rejected).
    /// </summary>
    public virtual SortedList<float, ISplinePosition> OrderByClosestTo(Vector2 screenPoint, Filter filter = null)
    {
        SortedList<float, ISplinePosition> result = new SortedList<float, ISplinePosition>(1);
        AddClosest(result, screenPoint, filter);
        return result;
    }

    public static ISplinePosition FindClosest(Vector2 screenPoint, ICollection<Intersector> intersectors, Filter filter = null)
    {
        SortedList<float, ISplinePosition> ordered = OrderByClosest(screenPoint, intersectors, filter);
        return ordered.Count == 0 ? null : ordered.Values[0];
    }

    /// <summary>
    /// The closest position of each intersector keyed by screen distance, nearest first. A null
    /// collection means every active intersector.
    /// </summary>
    public static SortedList<float, ISplinePosition> OrderByClosest(Vector2 screenPoint, ICollection<Intersector> intersectors, Filter filter = null)
    {
        if (intersectors == null)
            intersectors = GetObjects();

        SortedList<float, ISplinePosition> result = new SortedList<float, ISplinePosition>(intersectors.Count);
        foreach (Intersector intersector in intersectors)
        {
            if (intersector != null)
                intersector.AddClosest(result, screenPoint, filter);
        }
        return result;
    }

    protected virtual void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        foreach (Intersection intersection in intersections.Values)
            OnDrawIntersection(intersection);
    }

    protected virtual void OnDrawIntersection(Intersection intersection)
    {
        Gizmos.DrawSphere(intersection.Position, 0.1f);
    }

    /// <summary>
    /// Finds the crossings with the neighbours and adds them with AddIntersectionPair.
    /// </summary>
    protected virtual void FindIntersections()
    {
    }

    /// <summary>
    /// Sets worldBounds around the spline within limits.
    /// </summary>
    protected virtual void UpdateBounds()
    {
        int count = Mathf.Max(minScreenSamples, Mathf.CeilToInt(Length / screenSampleLength));
        worldBounds = new Bounds(spline.GetPositionOnSpline(limits[0]), Vector3.zero);
        for (int i = 1; i <= count; i++)
            worldBounds.Encapsulate(spline.GetPositionOnSpline(Mathf.Lerp(limits[0], limits[1], (float)i / count)));
    }

    /// <summary>
    /// Rebuilds the shapes the crossings are found with.
    /// </summary>
    protected virtual void UpdateGeometry()
    {
    }

    /// <summary>
    /// Adds a crossing as a pair of linked intersections: one on this spline, one on the
    /// neighbour's. The positions are where the crossing was found, on screen when intersections
    /// are projected (z being the depth of each side), else in the world; each side's parameter is
    /// the closest point of its spline within its limits. The neighbour's side gets the opposite
    /// direction. Returns this side.
    /// </summary>
    protected Intersection AddIntersectionPair(Spline spline, Intersector neighbour, int direction, Vector3 screenPosition, Vector3 otherScreenPosition)
    {
        Camera camera = MainCamera.Instance;
        bool projected = Projected;
        Vector3 worldPosition = projected ? camera.ScreenToWorldPoint(screenPosition) : screenPosition;
        Vector3 otherWorldPosition = projected ? camera.ScreenToWorldPoint(otherScreenPosition) : otherScreenPosition;

        float parameter = spline.GetClosestPointParam(worldPosition, 5, limits[0], limits[1]);
        float otherParameter = neighbour.spline.GetClosestPointParam(otherWorldPosition, 5, neighbour.limits[0], neighbour.limits[1]);
        Vector3 position = spline.GetPositionOnSpline(parameter);
        Vector3 otherPosition = neighbour.spline.GetPositionOnSpline(otherParameter);
        Vector2 positionOnScreen = camera == null ? (Vector2)position : (Vector2)camera.WorldToScreenPoint(position);
        Vector2 otherPositionOnScreen = camera == null ? (Vector2)otherPosition : (Vector2)camera.WorldToScreenPoint(otherPosition);

        Intersection intersection = new Intersection(parameter, direction, this, position, positionOnScreen, null);
        Intersection otherIntersection = new Intersection(otherParameter, -direction, neighbour, otherPosition, otherPositionOnScreen, intersection);
        intersection.other = otherIntersection;

        Insert(intersections, parameter, intersection);
        Insert(neighbour.intersections, otherParameter, otherIntersection);
        return intersection;
    }

    static bool Projected
    {
        get
        {
            GameController controller = SingletonBehavior<GameController>.Instance;
            return controller != null && controller.ProjectedIntersections && MainCamera.Instance != null;
        }
    }

    /// <summary>
    /// Keys must be unique, so an intersection at a taken parameter is keyed a little higher.
    /// </summary>
    static void Insert(SortedList<float, Intersection> list, float parameter, Intersection intersection)
    {
        while (list.ContainsKey(parameter))
            parameter += 0.00001f;
        list.Add(parameter, intersection);
    }

    /// <summary>
    /// The x and y extent of bounds, in pixels when intersections are projected.
    /// </summary>
    static void FlatBounds(Bounds bounds, out Vector2 min, out Vector2 max)
    {
        min = bounds.min;
        max = bounds.max;
        if (!Projected)
            return;

        Vector2 a = MainCamera.Instance.WorldToScreenPoint(bounds.min);
        Vector2 b = MainCamera.Instance.WorldToScreenPoint(bounds.max);
        min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
        max = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
    }

    void AddClosest(SortedList<float, ISplinePosition> list, Vector2 screenPoint, Filter filter)
    {
        float screenDistance;
        ISplinePosition position = ClosestOnScreen(screenPoint, filter, out screenDistance);
        if (position == null)
            return;

        while (list.ContainsKey(screenDistance))
            screenDistance += Mathf.Max(0.0001f, screenDistance * 1.2e-7f);
        list.Add(screenDistance, position);
    }

    /// <summary>
    /// Samples the spline within limits on screen (through Camera.main), refines around the
    /// nearest sample and applies the filter.
    /// </summary>
    SplinePosition ClosestOnScreen(Vector2 screenPoint, Filter filter, out float screenDistance)
    {
        screenDistance = float.MaxValue;
        Camera camera = Camera.main;
        if (camera == null || spline == null || !spline.isActiveAndEnabled)
            return null;
        if (filter != null && !string.IsNullOrEmpty(filter.tag) && !CanUse(filter.tag))
            return null;

        int count = Mathf.Max(minScreenSamples, Mathf.CeilToInt(Length / screenSampleLength));
        float from = limits[0], to = limits[1];
        float step = (to - from) / count;
        float best = from;
        for (int iteration = 0; iteration < 3; iteration++)
        {
            for (int i = 0; i <= count; i++)
            {
                float param = Mathf.Min(from + step * i, to);
                float distance = ScreenDistance(camera, screenPoint, param, filter);
                if (distance < screenDistance)
                {
                    screenDistance = distance;
                    best = param;
                }
            }

            from = Mathf.Max(best - step, limits[0]);
            to = Mathf.Min(best + step, limits[1]);
            count = 10;
            step = (to - from) / count;
        }

        if (filter != null && screenDistance > filter.maxScreenDistance)
            return null;

        SplinePosition result = new SplinePosition(spline, best);
        if (filter != null && filter.visibleOnly)
        {
            Vector3 position = result.Position;
            if (filter.useDragPositionVisibility)
                position = camera.ScreenToWorldPoint(screenPoint, position.z);
            if (!camera.IsVisible(result, position))
                return null;
        }
        return result;
    }

    float ScreenDistance(Camera camera, Vector2 screenPoint, float param, Filter filter)
    {
        Vector3 onScreen = camera.WorldToScreenPoint(spline.GetPositionOnSpline(param));
        if (onScreen.z < 0f)
            return float.MaxValue;

        Vector2 difference = (Vector2)onScreen - screenPoint;
        if (filter != null)
        {
            difference.x *= filter.factor.x;
            difference.y *= filter.factor.y;
        }
        return difference.magnitude;
    }
}
