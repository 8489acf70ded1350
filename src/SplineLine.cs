/// <summary>
/// For intersection detection, this contains start and end points for a single segment of a spline.
/// 
/// Contains 2 lines. The first line is the object's position, the second is offset in
/// such a way that it can represent the full empty space where the object could move, plus some space for the thickness
/// of the spline.
/// </summary>
public class SplineLine : System.IComparable<SplineLine>
{
  /// <summary>
  /// Shift between this line's flags and the other line's flags: 1 &lt;&lt; 10 = 1024.
  /// </summary>
  public const int OTHER_OFFSET = 10;
  
  [System.Flags]
  public enum IntersectionType
  {
    None = 0,
    Main = 1 << 0,      // 1: intersection on line 1 main segment
    Secondary = 1 << 1, // 2: intersection on line 1 second segment
    
    OtherMain = 1 << 10,      // 1024: intersection on line 2 main segment
    OtherSecondary = 1 << 11, // 2048: intersection on line 2 second segment
    
    Perfect = Main | OtherMain,                        // 1025: perfect intersection with both main segments
    FuzzySelf = Secondary | OtherMain,                 // 1026: self second segment with other main segment
    FuzzyOther = Main | OtherSecondary,                // 2049: self main segment with other second segment
    Fuzzy = Secondary | OtherSecondary                 // 2050: intersection with both second segments
  }
  
  private UnityEngine.Vector3[] start = new UnityEngine.Vector3[2];
  private UnityEngine.Vector3[] end = new UnityEngine.Vector3[2];
  private UnityEngine.Vector2[] length = new UnityEngine.Vector2[2];

  public SplineLine(UnityEngine.Vector3 worldStart, UnityEngine.Vector3 worldEnd, UnityEngine.Vector3 startNormal, UnityEngine.Vector3 endNormal, float offset, float thickness)
  {
    float totalOffset = offset + thickness;
    // Start always has the smaller x. Normals are swapped with their endpoints.
    if (worldStart.x > worldEnd.x)
    {
      // Switch so in correct order
      UnityEngine.Vector3 temp = worldStart;
      worldStart = worldEnd;
      worldEnd = temp;
      temp = startNormal;
      startNormal = endNormal;
      endNormal = temp;
    }
    // Main line sits offset along the negative normal. The secondary line sits offset + thickness
    // away, covering the free space plus the spline's thickness.
    start[0] = worldStart - startNormal * offset;
    end[0] = worldEnd - endNormal * offset;
    start[1] = worldStart - startNormal * totalOffset;
    end[1] = worldEnd - endNormal * totalOffset;

    // CalcBounds rebuilds Bounds from start[0], so earlier contents do not matter.
    Bounds = new UnityEngine.Rect();
    CalcBounds();
    
    // Keep world bounds for spatial partition, so it doesn't have to be updated every frame for camera movement
    WorldBounds = new UnityEngine.Rect(Bounds);
    
    // For calculating intersections with another line, transitioning into screen space from initial values is easier than the other way
    if (SingletonBehavior<GameController>.Instance.ProjectedIntersections) {
      start[0] = MainCamera.Instance.WorldToScreenPoint(start[0]);
      end[0] = MainCamera.Instance.WorldToScreenPoint(end[0]);
      start[1] = MainCamera.Instance.WorldToScreenPoint(start[1]);
      end[1] = MainCamera.Instance.WorldToScreenPoint(end[1]);
      CalcBounds();
    }
    
    // Cache length as Vector2 for intersection calculations
    for (int i = 0; i < length.Length; i++)
    {
      // z is dropped: crossings are found in x,y only.
      length[i] = (UnityEngine.Vector2)(end[i] - start[i]);
    }
  }

  /// <summary>
  /// Gets the bounds of the full line segment.
  /// These are in pixels when using projected intersections, otherwise in world space.
  /// </summary>
  public UnityEngine.Rect Bounds
  {
    get; private set;
  }
  public UnityEngine.Rect WorldBounds
  {
    get; private set;
  }
  private void CalcBounds()
  {
    Bounds = Bounds.Set(start[0]);
    for (int i = 1; i < start.Length; i++)
    {
      Bounds = Bounds.Expand(start[i]);
    }
    for (int i = 0; i < end.Length; i++)
    {
      Bounds = Bounds.Expand(end[i]);
    }
  }

  public UnityEngine.Vector3 Start
  {
    get
    {
      return start[0];
    }
  }

  public UnityEngine.Vector3 End
  {
    get
    {
      return end[0];
    }
  }

  public UnityEngine.Vector2 Length
  {
    get
    {
      return length[0];
    }
  }

  /// <summary>
  /// Gets an intersection between this and another line segment, assuming they are on different splines.
  /// </summary>
  /// <returns>The type of the intersection.</returns>
  /// <param name="other">The other line segment.</param>
  /// <param name="intersection">Reference to the intersection value.</param>
  public IntersectionType Intersect(SplineLine other, out UnityEngine.Vector3 intersection)
  {
    // Order (0,0), (0,1), (1,0), (1,1) means the first hit wins. Perfect beats FuzzyOther, which
    // beats FuzzySelf, which beats Fuzzy.
    for (int i = 0; i < start.Length; i++)
    {
      for (int j = 0; j < other.start.Length; j++)
      {
        UnityEngine.Vector2 intersect;
        if (Intersect(start[i], end[i], length[i], other.start[j], other.end[j], other.length[j], out intersect))
        {
          intersection = intersect;
          intersection.z = Start.z; // All x,y values are correct, but we use the self z position for better depth representation
          // Example: i = 1, j = 0 gives 2 | 1024 = 1026, FuzzySelf.
          return (IntersectionType)((1 << i) | (1 << (OTHER_OFFSET + j)));
        }
      }
    }
    intersection = UnityEngine.Vector3.zero;
    return IntersectionType.None;
  }

  /// <summary>
  /// Finds the determinant intersection point.
  /// See http://stackoverflow.com/questions/563198/how-do-you-detect-where-two-line-segments-intersect
  /// </summary>
  /// <returns><c>true</c>, if there is a perfect intersection, <c>false</c> otherwise.</returns>
  /// <param name="start">Line 1 start</param>
  /// <param name="end">Line 1 end</param>
  /// <param name="otherStart">Line 2 start</param>
  /// <param name="otherEnd">Line 2 end</param>
  /// <param name="intersection">The intersection point, if there is one.</param>
  private static bool Intersect(UnityEngine.Vector2 start, UnityEngine.Vector2 end, UnityEngine.Vector2 length, UnityEngine.Vector2 otherStart, UnityEngine.Vector2 otherEnd, UnityEngine.Vector2 otherLength, out UnityEngine.Vector2 intersection)
  {
    // Cross product of the two directions. At or below 0.0001 the lines count as parallel, so
    // overlapping collinear segments report no hit. The threshold is absolute, and the determinant
    // grows with segment length and with pixel versus world scale.
    float determinant = ((-otherLength.x * length.y) + (length.x * otherLength.y));
    if (UnityEngine.Mathf.Abs(determinant) > 0.0001)
    {
      // NOTE: line 1 is this and line 2 is other
      float s = (-length.y * (start.x - otherStart.x) + length.x * (start.y - otherStart.y)) / determinant;
      float t = (otherLength.x * (start.y - otherStart.y) - otherLength.y * (start.x - otherStart.x)) / determinant;

      // Inclusive bounds: touching endpoints count as a hit.
      if (s >= 0 && t >= 0 && s <= 1 && t <= 1)
      {
        // Collision detected
        intersection.x = start.x + t * length.x;
        intersection.y = start.y + t * length.y;
        return true;
      }
    }

    // No collision
    intersection = UnityEngine.Vector2.zero;
    return false;
  }

  /// <summary>
  /// Sort lines by bounds to speed up intersect calculation.
  /// </summary>
  /// <param name="other">The other to compare.</param>
  public int CompareTo(SplineLine other)
  {
    // Orders by left edge only. Equal xMin compares equal.
    return other == null ? 1 : Bounds.xMin.CompareTo(other.Bounds.xMin);
  }

  /// <summary>
  /// Draws this line as gizmos.
  /// </summary>
  public void OnDrawGizmos()
  {
    for (int i = 0; i < start.Length; i++)
    {
      UnityEngine.Vector3 start = this.start[i], end = this.end[i];
      if (SingletonBehavior<GameController>.Instance.ProjectedIntersections)
      {
        // Projected lines are stored in screen space, so they are converted back before drawing.
        start = MainCamera.Instance.ScreenToWorldPoint(start);
        end = MainCamera.Instance.ScreenToWorldPoint(end);
      }
      UnityEngine.Gizmos.DrawLine(start, end);
    }

    bool projected = SingletonBehavior<GameController>.Instance.ProjectedIntersections;
    DebugDraw.DrawRect(projected ? Bounds : WorldBounds, Start.z, !projected);
  }
}
