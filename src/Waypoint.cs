/// <summary>
/// Nodes can be points along a spline, or intersections on a spline.
/// </summary>
public class Waypoint : SplinePosition
{
  public Waypoint next;
  
  /// <summary>
  /// next is not copied, so the copy starts as a target.
  /// </summary>
  public Waypoint(Waypoint wayPoint)
  {
    base.Spline = wayPoint.Spline;
    Parameter = wayPoint.Parameter;
    intersector = wayPoint.intersector;
    intersection = wayPoint.intersection;
  }

  public Waypoint(ISplinePosition splinePosition) : this(splinePosition.Spline, splinePosition.Parameter)
  {
  }

  public Waypoint(Spline spline, float parameter)
  {
    base.Spline = spline;
    Parameter = parameter;
    // Unity's GetComponent returns null when the spline has no Intersector. intersection is then
    // null too.
    intersector = spline.GetComponent<Intersector>();
    intersection = (intersector == null ? null : intersector.GetIntersection(parameter));
  }

  public Waypoint(Intersection intersection)
  {
    base.Spline = intersection.Spline;
    Parameter = intersection.Parameter;
    // The intersector comes from this spline's component rather than from
    // intersection.intersector.
    intersector = this.Spline.GetComponent<Intersector>();
    this.intersection = intersection;
  }

  public override Spline Spline
  {
    set
    {
      throw new System.NotSupportedException("Don't set spline after initialization!");
    }
  }

  /// <summary>
  /// Gets the intersector the point is passing along.
  /// </summary>
  /// <value>The intersector.</value>
  public Intersector intersector
  {
    get;
    private set;
  }

  public Intersection intersection
  {
    get;
    private set;
  }

  /// <summary>
  /// Gets a value indicating whether the spline this point lies along is transitional.
  /// </summary>
  /// <value><c>true</c> if transitional; otherwise, <c>false</c>.</value>
  public bool transitional
  {
    get
    {
      return intersector.transitional;
    }
  }

	/// <summary>
	/// The parameter at which to consider the path as being complete on this spline.
	/// </summary>
	/// <value>The spline parameter</value>
  public float targetParameter
  {
    get
    {
      return next == null ? Parameter : next.Parameter;
    }
  }

  /// <summary>
  /// Gets a value indicating whether this node point is a target.
  /// </summary>
  public bool IsTarget
  {
    // Chains end at the node whose next is null.
    get { return next == null; }
  }

  /// <summary>
  /// Gets a value indicating whether this node point represents a switch from one spline to another.
  /// This is less about what this point IS (eg. an intersection) and more about the nature of the NEXT point.
  /// </summary>
  public bool IsSwitchPoint
  {
    get
    {
      // Even if this is the start point, they are on the same spline - no switching occurs yet
      return IsTarget ? false : next.Spline != Spline;
    }
  }

  /// <summary>
  /// Gets the direction from this point to the next node.
  /// If this is a switch point we ignore that and get the direction after the switch (ie, just defer to next.Direction).
  /// This means that we can use the straightforward: for(Waypoint next = Start; next != null; next = next.next)
  /// -> because "next" always gets the next in the chain, and IsSwitchPoint check inside if needed within it,
  /// which occurs fairly rarely, but let's us get the simple iterator &amp; simple first &amp; last checks here.
  /// </summary>
  public int Direction
  {
    // Example: Parameter 0.2, next at 0.7 gives +1. Consecutive switch points recurse until a
    // same-spline step or the target.
    get
    {
      // Last node has no direction
      return IsTarget ? 0 : IsSwitchPoint ? next.Direction : System.Math.Sign(next.Parameter - Parameter);
    }
  }

  public float Depth
  {
    get
    {
      // Example: this at z 2, next at z 5 gives 3. Zero when there is no switch.
      return IsSwitchPoint ? next.Position.z - Position.z : 0;
    }
  }

  public int DepthDirection
  {
    get { return System.Math.Sign(Depth); }
  }

  public bool SwitchQuickly(float depthThreshold)
  {
    // Any transitional end, or a depth under the threshold, counts as a quick switch.
    return IsSwitchPoint ? transitional || next.transitional || UnityEngine.Mathf.Abs(Depth) < depthThreshold : false;
  }

  /// <summary>
  /// Gets the distance to the next node point (maintained spline only).
  /// </summary>
  public float DistanceToNext
  {
    get
    {
      // Signed: negative when the next point lies at a smaller distance.
      return IsTarget ? 0f : next.Distance - Distance;
    }
  }

  /// <summary>
  /// Gets the end target of this particular spline.
  /// </summary>
  public UnityEngine.Vector3 TargetPosition
  {
    get { return Spline.GetPositionOnSpline(targetParameter); }
  }

  /// <summary>
  /// Gets the direction to the next node point. For switch points, gets the direction to the spline switch point.
  /// </summary>
  public int MoveDirection
  {
    get
    {
      // Moves toward the crossing on this spline, not toward the next point on the other spline.
      if (IsSwitchPoint && intersection != null)
        return System.Math.Sign(intersection.Parameter - Parameter);
      return Direction;
    }
  }

  /// <summary>
  /// Gets the last target point in the chain.
  /// </summary>
  public Waypoint GetLast()
  {
    Waypoint end = this;
    while (end.next != null)
    {
      end = end.next;
    }
    return end;
  }

  public override string ToString()
  {
    return base.ToString() + (IsTarget ? " *" : (IsSwitchPoint ? " ^ " : (Direction < 0 ? " <- " : " -> ")));
  }
}
