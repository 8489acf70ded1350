/*
 * Pairs a spline segment with its screen-space bounds. It also adds GetContrary for intersection
 * types, which swaps FuzzySelf and FuzzyOther, shifts the remaining paired values by OTHER_OFFSET
 * bits, and returns other values unchanged.
 */
using UnityEngine;

public class Segment
{
    public SplineSegment segment;
    public Rect boundsOnScreen;

    public Segment(SplineSegment thisSegment, Rect boundsInScreenSpace)
    {
        segment = thisSegment;
        boundsOnScreen = boundsInScreenSpace;
    }

}

public static class SplineToolExtensions
{
    /// <summary>
    /// Main and Secondary shift left, and OtherMain and OtherSecondary shift right. The result is a
    /// paired value only if each Other value equals its plain value shifted by OTHER_OFFSET bits,
    /// as the casts assume.
    /// </summary>
    public static SplineLine.IntersectionType GetContrary(this SplineLine.IntersectionType type)
    {
        switch (type)
        {
            case SplineLine.IntersectionType.None:
            case SplineLine.IntersectionType.Fuzzy:
                return type;
            case SplineLine.IntersectionType.FuzzySelf:
                return SplineLine.IntersectionType.FuzzyOther;
            case SplineLine.IntersectionType.FuzzyOther:
                return SplineLine.IntersectionType.FuzzySelf;
            case SplineLine.IntersectionType.Main:
            case SplineLine.IntersectionType.Secondary:
                return (SplineLine.IntersectionType)((int)type << SplineLine.OTHER_OFFSET);
            case SplineLine.IntersectionType.OtherMain:
            case SplineLine.IntersectionType.OtherSecondary:
                return (SplineLine.IntersectionType)((int)type >> SplineLine.OTHER_OFFSET);
            default:
                return type;
        }
    }

}
