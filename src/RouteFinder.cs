using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the cheapest route over the intersection graph from where the mover on this object is to
/// a target (Dijkstra). The graph's nodes are the start, the target and the intersections; along a
/// spline any two of them are joined when the spline's intersectors allow that direction of
/// travel, at the distance divided by SpeedFactor times CostFactor; an intersection is joined to
/// its partner on the crossing spline at their straight distance. Switching needs both
/// intersections to be visible to path finding and the crossing spline to allow this object's tag.
/// The route is the start, both ends of every switch and the target, as waypoints.
/// </summary>
public class RouteFinder : MonoBehaviour
{
    [Tooltip("Only targets and switches on screen are used")]
    public bool stayOnScreen;

    [SerializeField, Tooltip("How far [px] from a spline a screen position may be to be taken as a target on it")]
    float maxScreenDistance = 100f;

    class Node
    {
        public Spline spline;
        public float parameter;
        public Intersection intersection;
        public float cost = float.PositiveInfinity;
        public Node previous;
        public bool done;
    }

    public float MaxScreenDistance
    {
        get { return maxScreenDistance; }
        set { maxScreenDistance = value; }
    }

    /// <summary>
    /// The last route searched: from the mover to the target; only the target if it can't be
    /// reached; empty if no target was found.
    /// </summary>
    public LinkedList<Waypoint> Route { get; private set; }

    /// <summary>
    /// Searches a route to the spline position closest to a screen position. Positions are taken
    /// nearest first within MaxScreenDistance, on splines this object may use that are visible
    /// and not transitional; the first one reachable wins.
    /// </summary>
    public bool SearchRoute(Vector3 screenPosition)
    {
        Route = new LinkedList<Waypoint>();
        if (Camera.main == null || (stayOnScreen && !InsideScreen(screenPosition)))
            return false;

        Intersector.Filter filter = new Intersector.Filter(MaxScreenDistance, gameObject.tag, true, false, Vector2.one);
        SortedList<float, ISplinePosition> candidates = Intersector.OrderByClosest(screenPosition, null, filter);
        LinkedList<Waypoint> unreachable = null;
        foreach (ISplinePosition candidate in candidates.Values)
        {
            Intersector intersector = candidate.Spline.GetComponent<Intersector>();
            if (intersector != null && intersector.transitional)
                continue;

            if (SearchRoute(candidate))
                return true;
            if (unreachable == null)
                unreachable = Route;
        }

        Route = unreachable ?? new LinkedList<Waypoint>();
        return false;
    }

    /// <summary>
    /// Searches a route to a spline position.
    /// </summary>
    public bool SearchRoute(ISplinePosition target)
    {
        Route = new LinkedList<Waypoint>();
        ISplinePosition start = GetStart();
        if (start == null || target == null || target.Spline == null)
            return false;

        List<Node> path = null;
        if (!stayOnScreen || OnScreen(target.Position))
            path = FindPath(start, target);

        if (path == null)
        {
            Route.AddLast(new Waypoint(target));
            return false;
        }

        Route = ToWaypoints(path);
        return true;
    }

    ISplinePosition GetStart()
    {
        MoveOnSpline mover = GetComponent<MoveOnSpline>();
        if (mover != null)
            return mover.RouteStart;

        SplineAligned aligned = GetComponent<SplineAligned>();
        return aligned == null || aligned.Spline == null ? null : new SplinePosition(aligned.Spline, aligned.Parameter);
    }

    List<Node> FindPath(ISplinePosition start, ISplinePosition target)
    {
        Dictionary<Intersection, Node> intersectionNodes = new Dictionary<Intersection, Node>();
        List<Node> open = new List<Node>();

        Node startNode = new Node { spline = start.Spline, parameter = start.Parameter, cost = 0f };
        startNode.intersection = FindIntersection(start.Spline, start.Parameter);
        Node targetNode = new Node { spline = target.Spline, parameter = target.Parameter };
        open.Add(startNode);

        while (open.Count > 0)
        {
            Node node = open[0];
            foreach (Node candidate in open)
            {
                if (candidate.cost < node.cost)
                    node = candidate;
            }
            open.Remove(node);
            node.done = true;

            if (node == targetNode)
                return Path(node);

            // Switch to the crossing spline.
            if (node.intersection != null && CanSwitch(node.intersection))
            {
                Node other = GetNode(node.intersection.other, intersectionNodes);
                Relax(node, other, node.intersection.DistanceTo(node.intersection.other), open);
            }

            // Travel along the spline.
            Intersector[] intersectors = node.spline.GetComponents<Intersector>();
            foreach (Intersector intersector in intersectors)
            {
                if (!intersector.isActiveAndEnabled)
                    continue;

                foreach (Intersection intersection in intersector.intersections.Values)
                {
                    if (intersection == node.intersection)
                        continue;

                    float cost;
                    if (CanTravel(node.spline, intersectors, node.parameter, intersection.Parameter, out cost))
                        Relax(node, GetNode(intersection, intersectionNodes), cost, open);
                }
            }

            float targetCost;
            if (target.Spline == node.spline && CanTravel(node.spline, intersectors, node.parameter, target.Parameter, out targetCost))
                Relax(node, targetNode, targetCost, open);
        }
        return null;
    }

    static Node GetNode(Intersection intersection, Dictionary<Intersection, Node> nodes)
    {
        Node node;
        if (!nodes.TryGetValue(intersection, out node))
        {
            node = new Node { spline = intersection.Spline, parameter = intersection.Parameter, intersection = intersection };
            nodes.Add(intersection, node);
        }
        return node;
    }

    static void Relax(Node from, Node to, float cost, List<Node> open)
    {
        if (to.done || from.cost + cost >= to.cost)
            return;

        to.cost = from.cost + cost;
        to.previous = from;
        if (!open.Contains(to))
            open.Add(to);
    }

    static Intersection FindIntersection(Spline spline, float parameter)
    {
        foreach (Intersector intersector in spline.GetComponents<Intersector>())
        {
            Intersection intersection = intersector.isActiveAndEnabled ? intersector.GetIntersection(parameter) : null;
            if (intersection != null)
                return intersection;
        }
        return null;
    }

    bool CanSwitch(Intersection intersection)
    {
        Intersection other = intersection.other;
        if (other == null || intersection.invisible || intersection.otherInvisible)
            return false;

        Intersector intersector = other.intersector;
        if (intersector == null || !intersector.isActiveAndEnabled || intersector.spline == null || !intersector.CanUse(gameObject.tag))
            return false;

        return !stayOnScreen || OnScreen(intersection.Position);
    }

    /// <summary>
    /// Whether the intersectors covering the way from one parameter to another allow that
    /// direction, and its cost. A spline without intersectors can be travelled either way.
    /// </summary>
    static bool CanTravel(Spline spline, Intersector[] intersectors, float from, float to, out float cost)
    {
        cost = 0f;
        int direction = System.Math.Sign(to - from);
        float distance = Mathf.Abs(spline.ConvertNormalizedParameterToDistance(to - from));
        float costFactor = -1f;
        foreach (Intersector intersector in intersectors)
        {
            if (!intersector.isActiveAndEnabled || intersector.limits[1] < Mathf.Min(from, to) || intersector.limits[0] > Mathf.Max(from, to))
                continue;
            if (direction != 0 && !intersector.AllowDirection(direction))
                return false;

            costFactor = Mathf.Max(costFactor, intersector.CostFactor / intersector.SpeedFactor);
        }

        cost = distance * (costFactor < 0f ? 1f : costFactor);
        return true;
    }

    static List<Node> Path(Node end)
    {
        List<Node> path = new List<Node>();
        for (Node node = end; node != null; node = node.previous)
            path.Insert(0, node);
        return path;
    }

    /// <summary>
    /// Keeps the start, the target and both ends of each switch; of two points at the same place on
    /// the same spline only one. The mover chains them through next when it starts the route.
    /// </summary>
    static LinkedList<Waypoint> ToWaypoints(List<Node> path)
    {
        List<Node> kept = new List<Node>();
        for (int i = 0; i < path.Count; i++)
        {
            bool end = i == 0 || i == path.Count - 1;
            bool switchEnd = (i > 0 && path[i - 1].spline != path[i].spline) || (i < path.Count - 1 && path[i + 1].spline != path[i].spline);
            if (end || switchEnd)
                kept.Add(path[i]);
        }

        for (int i = 1; i < kept.Count; i++)
        {
            if (kept[i - 1].spline != kept[i].spline || Mathf.Abs(kept[i - 1].parameter - kept[i].parameter) > 0.00001f)
                continue;

            // The start stays; otherwise the later point, which leads on, is kept.
            if (i - 1 == 0)
                kept.RemoveAt(i);
            else
                kept.RemoveAt(i - 1);
            i--;
        }

        LinkedList<Waypoint> route = new LinkedList<Waypoint>();
        foreach (Node node in kept)
            route.AddLast(node.intersection != null ? new Waypoint(node.intersection) : new Waypoint(node.spline, node.parameter));
        return route;
    }

    static bool OnScreen(Vector3 position)
    {
        Camera camera = Camera.main;
        if (camera == null)
            return false;

        Vector3 onScreen = camera.WorldToScreenPoint(position);
        return onScreen.z > 0f && InsideScreen(onScreen);
    }

    static bool InsideScreen(Vector2 screenPosition)
    {
        return screenPosition.x >= 0f && screenPosition.x <= Screen.width && screenPosition.y >= 0f && screenPosition.y <= Screen.height;
    }
}
