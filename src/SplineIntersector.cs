/*
 * Approximates the spline on the same GameObject with a chain of straight SplineLine segments,
 * then finds where that chain crosses the chains of other active SplineIntersectors.
 * UpdateGeometry rebuilds the segment list and UpdateBounds unions the segment rectangles.
 * FindIntersections sweeps this list and each neighbour's list in step by x, collects the hits
 * keyed by x, and reports every Perfect hit plus one pair for each run of connected hits. The
 * segment list is shared state: the bounds, the sweep, the gizmos and the neighbours' own sweeps
 * all read it, so it must be current before any of them run.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityDebugger;
using System;

[RequireComponent(typeof(Spline))]
public class SplineIntersector : Intersector
{
    /// <summary>
    /// Passed to every SplineLine as its fuzzy thickness, and reused as the gizmo sphere radius for
    /// Perfect intersections.
    /// </summary>
    const float fuzzyThickness = 0.2f;
    [Range(0.1f, 5f), Tooltip("Make a new line every x units to approximate the spline for intersecting")]
    public float lineStepLength = 2f;
    public float verticalOffset = 0.1f;// A small nudge of lines away from the spline for prioritization of click-targeting by the track editor.

    /// <summary>
    /// Kept in ascending x order, which the neighbour sweep relies on. Lines built left to right
    /// are already in order; if any line runs right to left, UpdateGeometry sorts the list with
    /// SplineLine's own ordering.
    /// </summary>
    List<SplineLine> polygon = new List<SplineLine>();

    protected override void OnDrawGizmosSelected()
    {
        base.OnDrawGizmosSelected();

        Gizmos.color = new Color(0, 0, 1, 0.5f);
        foreach (var line in polygon)
            line.OnDrawGizmos();
    }

    /// <summary>
    /// Draws each intersection by its SplineLine type: a sphere for Perfect, a 0.15 cube for
    /// FuzzySelf or FuzzyOther, a 0.07 cube for Fuzzy, and nothing for any other type.
    /// </summary>
    protected override void OnDrawIntersection(Intersection intersection)
    {
        SplineLine.IntersectionType type = (SplineLine.IntersectionType)intersection.type;
        switch (type)
        {
            case SplineLine.IntersectionType.Perfect:
                Gizmos.DrawSphere(intersection.Position, fuzzyThickness);
                break;
            case SplineLine.IntersectionType.FuzzySelf:
            case SplineLine.IntersectionType.FuzzyOther:
                Gizmos.DrawCube(intersection.Position, Vector3.one * 0.15f);
                break;
            case SplineLine.IntersectionType.Fuzzy:
                Gizmos.DrawCube(intersection.Position, Vector3.one * 0.07f);
                break;
        }
    }

    /// <summary>
    /// Fills neighbours only while the list is empty, so the list is gathered once and is not
    /// refreshed on later calls.
    /// </summary>
    public override void Initialize()
    {
        if (neighbours.Count == 0)
        {
            // The pool query also returns this intersector; the same-spline test below excludes it
            // along with any other intersector on the same spline.
            var list = PoolActive<Intersector>.GetObjects<SplineIntersector>();

            // Find intersection neighbours
            foreach (Intersector otherIntersector in list)
            {
                if (otherIntersector.spline == spline)
                {
                    // Ignore intersections within spline node pairs
                    continue;
                }
                if (otherIntersector == null)
                    continue;

                neighbours.Add(otherIntersector);
            }
        }

        base.Initialize();
    }

    /// <summary>
    /// The list is cleared first, so a spline that is missing or has no segments leaves no lines,
    /// and UpdateBounds then yields empty bounds.
    /// </summary>
    protected override void UpdateGeometry()
    {
        polygon.Clear();

        if (spline == null || spline.SegmentCount < 1)
            return;

        // Build polygon
        bool inverted = false;
        if (spline.interpolationMode == Spline.InterpolationMode.Linear)
        {
            // A linear spline is straight between its nodes, so one line per consecutive node pair
            // is exact: n nodes give n-1 lines, built over the full parameter range only.
            Debugger.Assert(limits[0] == 0f && limits[1] == 1f, "Split linear Splines not yet supported!");
            SplineNode[] nodes = spline.splineNodesArray.ToArray();

            for (int i = 0; i < nodes.Length - 1; i++)
            {
                SplineNode start = nodes[i];
                SplineNode end = nodes[i + 1];

                polygon.Add(new SplineLine(start.Position, end.Position, start.normal, end.normal, verticalOffset, fuzzyThickness));

                // Note this event if a pair of segments go in the wrong direction
                if (start.Position.x > end.Position.x)
                    inverted = true;
            }
        }
        else
        {
            // Sample count for curved splines, e.g. Length 9 with lineStepLength 2 gives
            // CeilToInt(4.5) = 5 lines. Each of these lines spans at most the step length along
            // the curve.
            int pointCount = Mathf.CeilToInt(Length / lineStepLength);
            // Parameter step across the limits range, e.g. limits 0 to 1 with 5 lines gives 0.2.
            float step = limits.Difference() / pointCount;

            Vector3 lastPoint = Vector3.zero;
            Vector3 lastNormal = Vector3.zero;

            // Uses <= so there are pointCount+1 samples, both ends of the limits included. The
            // first sample only seeds lastPoint and lastNormal.
            for (int i = 0; i <= pointCount; i++)
            {
                float param = limits[0] + step * i;
                Vector3 point = spline.GetPositionOnSpline(param);
                Vector3 normal = spline.GetNormalToSpline(param);

                if (i > 0)
                {
                    var line = new SplineLine(lastPoint, point, lastNormal, normal, verticalOffset, fuzzyThickness);
                    polygon.Add(line);

                    // Note this event if a pair of segments go in the wrong direction
                    if (lastPoint.x > point.x)
                        inverted = true;
                }

                lastPoint = point;
                lastNormal = normal;
            }
        }

        // Update the order of the segments
        if (inverted)
            polygon.Sort();
    }

    /// <summary>
    /// The result is a 2D union of the line rectangles, lifted to 3D at this transform's z depth.
    /// An empty polygon gives a default Bounds.
    /// </summary>
    protected override void UpdateBounds()
    {
        if (polygon.Count == 0)
        {
            worldBounds = new Bounds();
            return;
        }

        Rect bounds = polygon[0].WorldBounds;
        for (int i = 1; i < polygon.Count; i++)
            bounds = bounds.Expand(polygon[i].WorldBounds);

        worldBounds = bounds.ToBounds(transform.position.z);
    }

    /// <summary>
    /// Null neighbours are skipped with a warning rather than stopping the loop, so the remaining
    /// neighbours are still checked.
    /// </summary>
    protected override void FindIntersections()
    {
        foreach (var neighbour in neighbours)
        {
            if (neighbour == null)
            {
                Debugger.LogWarning(this.GetPath() + " has a neighbour set to null. FIND OUT WHY! continuing for now...");
                continue;
            }

            FindIntersections(neighbour);
        }
    }

    /// <summary>
    /// Runs a merge-style sweep over two x-sorted line lists, then reduces the hits to reported
    /// intersection pairs.
    /// </summary>
    void FindIntersections(Intersector neighbourIntersector)
    {
        SplineIntersector neighbour = (SplineIntersector)neighbourIntersector;

        Debugger.AssertNotNull(neighbour, nameof(neighbour), this);
        // Cheap rejection on the unioned bounds before any per-line work.
        if (!Overlaps(neighbour))
            return;

        if (transitional && neighbour.direction == Direction.Block)
            return;

        // Keyed by screen x, so entries that sit next to each other along x are also next to each
        // other in Values. The grouping pass below depends on that.
        SortedList<float, IntersectionStats> found = new SortedList<float, IntersectionStats>();
        bool doneWithNeighbour = false;
        // j is declared outside the outer loop and never reset. Neighbour lines that end left of
        // the current line are passed once and never revisited, so each list is walked roughly
        // once.
        int j = 0;
        for (int i = 0; i < polygon.Count; i++)
        {
            SplineLine line = polygon[i];

            for (; ; j++)
            {
                if (j >= neighbour.polygon.Count)
                {
                    doneWithNeighbour = true;
                    break;
                }

                SplineLine other = neighbour.polygon[j];

                if (other.Bounds.xMax < line.Bounds.xMin)
                {
                    // No intersection :)
                    continue;
                }
                else if (other.Bounds.xMin > line.Bounds.xMax)
                {
                    // No intersection :)
                    // Skip the rest of the neighbour's lines (since the neigbour is a sorted ascending polygon) 
                    break;
                }

                // The two rectangles must also overlap in y before the exact line test runs.
                if (other.Bounds.yMax >= line.Bounds.yMin)
                {
                    if (line.Bounds.yMax >= other.Bounds.yMin)
                    {
                        // Broad float intersection
                        Vector3 screenIntersection;
                        SplineLine.IntersectionType type = line.Intersect(other, out screenIntersection);

                        // direction is +1 when the neighbour line's normalized vector has a larger
                        // y than this line's, otherwise -1. Connected needs it to match.
                        if (type != SplineLine.IntersectionType.None)
                        {
                            // Found intersection!
                            int otherDirection = other.Length.normalized.y > line.Length.normalized.y ? 1 : -1;
                            // Keeps the hit's screen x and y but takes the neighbour line's start
                            // z, so the neighbour gets its own depth.
                            Vector3 otherScreenPosition = new Vector3(screenIntersection.x, screenIntersection.y, other.Start.z);
                            var stats = new IntersectionStats
                            {
                                neighbour = neighbour,
                                direction = otherDirection,
                                screenPosition = screenIntersection,
                                otherScreenPosition = otherScreenPosition,
                                type = type,
                                lineIndex = i,
                                otherLineIndex = j
                            };

                            float key = screenIntersection.x;
                            int count = 0;
                            // Keys are unique in a SortedList, so a duplicate x is nudged right by
                            // 0.0001, or by at least one float step at a large x, up to 100 times;
                            // ordering by x is what lets adjacent entries be tested for connection
                            // below.
                            while (found.ContainsKey(key) && count++ < 100)
                            {
                                // Adjust position
                                key += Mathf.Max(0.0001f, Mathf.Abs(key) * 1.2e-7f);

                                Debugger.LogWarning("Had to adjust intersections position of intersector " + gameObject.GetPath() + ", because we already had an intersection at position.x " + screenIntersection.x + " adjusted position.x is " + key);
                            }

                            Debugger.Assert(count < 100, "Too many intersections at the same x position");

                            found.Add(key, stats);
                        }
                    }
                }

                // Still intersections - but these are found only when increasing i instead of j:
                if (other.Bounds.xMax >= line.Bounds.xMax)
                {
                    // j is not advanced here, so the same neighbour line is tested again against
                    // this intersector's next line.
                    break;
                }
            }

            // Once the neighbour's lines run out, no later line of this intersector can find
            // anything.
            if (doneWithNeighbour)
                break;
        }

        // Now find the appropriate "split" to insert, depending on wether the split
        // is connected to the next

        //  |---A0~---B0--~C0|
        //      |--D1--|          ==>     The intersection here might have 2-3 points - A1,B1,C1
        //                                  Which one is the correct to report for intersection?
        //                               Let's check whether they are connected:      
        //                                  A0 is connected to A1, so is B0 to B1 etc. 
        //                                  So we don't create intersection on B1, but instead on A1, simply because it has a better Precision,

        var bestType = SplineLine.IntersectionType.None;
        int bestPositionIndex = 0;
        for (int i = 0; i < found.Count; i++)
        {
            SplineLine.IntersectionType type = found.Values[i].type;

            // Perfect intersections need no meditation. Report them all
            if (type == SplineLine.IntersectionType.Perfect)
            {
                AddIntersectionPair(found.Values[i]);
                bestType = SplineLine.IntersectionType.Perfect;
            }

            // Lower enum values count as better. The first entry after a reset always becomes the
            // group's best.
            if (bestType == SplineLine.IntersectionType.None || type < bestType)
            {
                bestPositionIndex = i;
                bestType = type;
            }

            // If the next entry is connected, this group is not finished yet.
            if (i < found.Count - 1 &&
                found.Values[i].Connected(found.Values[i + 1]))
            {
                continue;
            }

            // A group whose best is Perfect was already reported entry by entry. Otherwise only
            // the single best entry is added. The reset starts the next group.
            if (bestType > SplineLine.IntersectionType.Perfect)
                AddIntersectionPair(found.Values[bestPositionIndex]);
            bestType = SplineLine.IntersectionType.None;
        }
    }

    /// <summary>
    /// Creates the pair through the base overload, then tags this side with the found type and the
    /// neighbour's side with its contrary.
    /// </summary>
    Intersection AddIntersectionPair(IntersectionStats stats)
    {
        Intersection newIntersection = AddIntersectionPair(spline, stats.neighbour, stats.direction, stats.screenPosition, stats.otherScreenPosition);

        newIntersection.type = (int)stats.type;
        newIntersection.other.type = (int)stats.type.GetContrary();

        return newIntersection;
    }

    public override ISplinePosition FindClosestTo(Vector2 screenPoint, Filter filter = null)
    {
        return FindClosest(screenPoint, filter);
    }

    public override SortedList<float, ISplinePosition> OrderByClosestTo(Vector2 screenPoint, Filter filter = null)
    {
        return OrderByClosest(screenPoint, filter);
    }

    /// <summary>
    /// Searches every active SplineIntersector in the pool, not only this one's neighbours.
    /// </summary>
    public static ISplinePosition FindClosest(Vector2 screenPoint, Filter filter = null)
    {
        var intersectors = PoolActive<Intersector>.GetObjects<SplineIntersector>();

        return Intersector.FindClosest(screenPoint, intersectors, filter);
    }

    public static SortedList<float, ISplinePosition> OrderByClosest(Vector2 screenPoint, Filter filter = null)
    {
        var intersectors = PoolActive<Intersector>.GetObjects<SplineIntersector>();

        return Intersector.OrderByClosest(screenPoint, intersectors, filter);
    }

    /// <summary>
    /// Holds one candidate hit until the grouping pass decides whether to report it. The line
    /// indices refer to positions in each polygon after any sorting.
    /// </summary>
    struct IntersectionStats
    {
        public Intersector neighbour;
        public int direction;
        public Vector3 screenPosition;
        public Vector3 otherScreenPosition;
        public SplineLine.IntersectionType type;
        public int lineIndex;
        public int otherLineIndex;

        public bool Connected(IntersectionStats other)
        {
            return
                Math.Abs(other.lineIndex - lineIndex) <= 1 &&
                Math.Abs(other.otherLineIndex - otherLineIndex) <= 1 &&
                direction == other.direction;
        }
    }
}
