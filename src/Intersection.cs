/// <summary>
/// Crossing point on one spline, linked through other to its partner on the crossing spline.
/// Spline, parameter and positions are fixed at construction.
/// </summary>
public class Intersection : SplinePosition
{

  private UnityEngine.Vector3 positionCached;
  
  /// <summary>
  /// Used for general path solving.
  /// </summary>
  private System.Collections.Generic.List<Intersection> neighbours;
  
  /// <summary>
  /// Parameter and Spline go through base because the overrides below throw. Both must be set
  /// before base.Position is read for the cache.
  /// </summary>
  public Intersection(float paramAtIntersection, int switchDirection, Intersector intersector)
  {
    // Use base property to ensure SplinePosition was initialized properly
    base.Parameter = paramAtIntersection;
    // Direction as a flag:
    //  none = 0 = -/-
    //  left = 1 = </-
    // right = 2 = -/>
    //  both = 3 = </>
    direction = switchDirection;
    
    this.intersector = intersector;
    base.Spline = intersector.spline;
    positionCached = base.Position;
    // Screen position is taken once here, so later camera movement does not update it.
    positionOnScreen = MainCamera.Instance.WorldToScreenPoint(Position);
    other = null;
  }

  /// <summary>
  /// Takes precomputed world and screen positions, so no camera lookup happens and other can be
  /// linked immediately.
  /// </summary>
  public Intersection(float paramAtIntersection, int switchDirection, Intersector intersector, UnityEngine.Vector3 pos, UnityEngine.Vector2 posOnScreen, Intersection intersectionOnOtherSpline)
  {
    base.Parameter = paramAtIntersection;
    direction = switchDirection;
    this.intersector = intersector;
    base.Spline = intersector.spline;
    positionCached = pos;
    positionOnScreen = posOnScreen;
    other = intersectionOnOtherSpline;
  }
  
  /// <summary>
  /// Setting either value later would leave positionCached and positionOnScreen describing the old
  /// point.
  /// </summary>
  public override Spline Spline
  {
    set
    {
      throw new System.NotSupportedException("Don't set spline after initialization!");
    }
  }
  public override float Parameter
  {
    set
    {
      throw new System.NotSupportedException("Don't set parameter after initialization!");
    }
  }

  public int direction
  {
    get;
    private set;
  }

  public override UnityEngine.Vector3 Position
  {
    get { return positionCached; }
  }

  public UnityEngine.Vector2 positionOnScreen
  {
    get;
    private set;
  }

  public Intersection other
  {
    get;
    set;
  }

  public Intersector intersector
  {
    get;
    private set;
  }

  public bool transitional
  {
    get
    {
      return intersector.transitional;
    }
  }

  public bool jump
  {
    get
    {
      return intersector.jump;
    }
  }

  /// <summary>
  /// Requires other to be non-null.
  /// </summary>
  public bool otherTransitional
  {
    get
    {
      return other.intersector.transitional;
    }
  }

  public float depth
  {
    // Zero without a partner. Example: other at z 5, this at z 2 gives 3.
    get{ return other == null ? 0f : other.Position.z - Position.z; }
  }

  /// <summary>
  /// Flag for ignoring this intersection in path finding.
  /// </summary>
  public bool invisible
  {
    get { return intersector.invisble; }
  }

  /// <summary>
  /// The actual visibility of the other intersection.
  /// </summary>
  /// <value><c>true</c> if other intersection is visible; otherwise, <c>false</c>.</value>
  public bool otherInvisible
  {
    // Requires other to be non-null.
    get { return other.intersector.invisble; }
  }

  /// <summary>
  /// Type used when aggregating path cost.
  /// </summary>
  /// <value>The type.</value>
  public int type
  {
    get;
    set;
  }

  /// <summary>
  /// Returns the associated neighbours in the entire intersection map.
  /// Currently this can be up to: other intersection, and intersections before and after in parameter.
  /// </summary>
  /// <param name="cached"><c>true</c> to return a previously generated and cached result; <c>false</c> to generate result and return it.</param>
  /// <param name="checkVisibility">
  /// <c>true</c> to only add the other intersection if it's visible,
  /// adding it as a neighbour if the depth is &lt; 0.01 no matter what since the physical visibility can't be determined.
  /// Does not affect neighbours on the same spline; <c>false</c> to always return the other intersection.
  /// </param>
  public System.Collections.Generic.List<Intersection> GetNeighbours(bool cached = false, bool checkVisibility = false)
  {
    // With cached false (the default) a new list replaces the old one each call. Lists handed out
    // earlier keep their contents.
    if (neighbours == null || !cached)
    {
      // Capacity 3: the partner plus at most one neighbour on each side along this spline.
      neighbours = new System.Collections.Generic.List<Intersection>(3);

      // Add the other intersection if there is one
      // We add it to the beginning of the list because it is probably one of the two best paths.
      if (other != null && (!checkVisibility ||
                            System.Math.Abs(depth) < 0.01f ||
                            IsVisible()))
      {
        neighbours.Add(other);
      }
      
      // -1 means this instance is not in its intersector's list.
      int index = intersector.intersections.IndexOfValue(this);
      if (index == -1)
      {
        // Weird -- we might have lost track of this intersection because of floating point error.
        intersector.GetAdjacentIntersections(Parameter, neighbours, 0);
      }
      else
      {
        // Add prev and next intersection on the same spline if they exist and we're going the right way
        if (index > 0 && intersector.AllowDirection(-1) && AllowDirection(-1))
        {
          // Only the adjacent entries are added, so a search walks along a spline one crossing at
          // a time.
          neighbours.Add(intersector.intersections.Values[index - 1]);
        }
        if (index < intersector.intersections.Count - 1 && intersector.AllowDirection( +1 ) && AllowDirection( +1 ))
        {
          neighbours.Add(intersector.intersections.Values[index + 1]);
        }
      }
    }
    return neighbours;
  }
  
  /// <summary>
  /// Indicates whether this intersection should be considered as the next point along its spline
  /// in the specified direction (given the current spline direction).
  /// 
  /// Currently always returns true.
  /// </summary>
  /// <returns><c>true</c>, if direction was allowed, <c>false</c> otherwise.</returns>
  /// <param name="checkDirection">If set to <c>0</c>, checks if we can start out in any direction</param>
  public bool AllowDirection(int checkDirection)
  {
    if (other == null || checkDirection == 0)
    {
      return true;
    }
    UnityEngine.Vector3 forward = MainCamera.Instance.transform.forward;
    // Same direction, either go straight or this is a transition
    bool sameDirection = (other.Position.z - Position.z) * forward.z >= 0;
    bool leaveEnded = false;
    bool ignoreReverse = true;
    return ignoreReverse || ((sameDirection || other.transitional) && !leaveEnded);
  }

  /// <summary>
  /// Gets the distance to another intersection, approximating if they are on different splines.
  /// </summary>
  /// <param name="other">The other intersection.</param>
  /// <returns>The path cost</returns>
  public float DistanceTo(Intersection other)
  {
    // If part of the same spline, distance is easy:
    if (this.Spline == other.Spline)
    {
      // Example: distances 10 and 4, SpeedFactor 2, CostFactor 1.5 give 6 / 2 * 1.5 = 4.5. The
      // cross-spline estimate below is not scaled by either factor.
      return System.Math.Abs(Distance - other.Distance) / intersector.SpeedFactor * intersector.CostFactor;
    }
    // Otherwise there's no real way to find the length of the spline path.
    // We approximate by using the straight distance as cost.
    return UnityEngine.Vector3.Distance(Position, other.Position);
  }

  /// <summary>
  /// Compares to another intersection by parameter.
  /// </summary>
  /// <param name="other">Other intersection.</param>
  public int CompareTo(Intersection other)
  {
    // Orders by parameter only. Null sorts first, and two crossings at the same parameter compare
    // equal.
    return other == null ? 1 : Parameter.CompareTo(other.Parameter);
  }

  public override bool IsContained(SplineReference splineRef)
  {
    // Matches when either spline of the crossing is referenced.
    return splineRef.Contains(this.Spline) ||
      (other != null && splineRef.Contains(other.Spline));
  }

  public override string ToString()
  {
    return base.ToString() + " -> " + (other == null ? "x" : other.Spline.GetPath());
  }

  public bool IsVisible()
  {
    UnityEngine.Camera cam = MainCamera.Instance;
    Intersection worldPoint = this;
    // Tests whichever point of the pair has the larger z. On a tie this one is kept.
    if (other != null && other.Position.z > Position.z)
    {
      worldPoint = other;
    }

    return cam.IsVisible(worldPoint);
  }
}
