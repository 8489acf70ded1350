using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The intersector of a road. Its screen search looks at roads only.
/// </summary>
public class RoadIntersector : Intersector
{
    public static SortedList<float, ISplinePosition> OrderByClosest(Vector2 screenPoint, Filter filter = null)
    {
        var intersectors = PoolActive<Intersector>.GetObjects<RoadIntersector>();

        return Intersector.OrderByClosest(screenPoint, intersectors, filter);
    }
}
