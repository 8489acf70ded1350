using System.Globalization;
using UnityEngine;

/// <summary>
/// A place on a spline: the spline and a normalized parameter on it.
/// </summary>
public interface ISplinePosition
{
    Spline Spline { get; }

    float Parameter { get; }

    Vector3 Position { get; }

    float Distance { get; }

    Quaternion Rotation { get; }

    bool IsContained(SplineReference splineRef);
}

public static class ISplinePositionExtension
{
    /// <summary>
    /// The spline's path and the parameter, e.g. "Level/Hill 1 @ 0.250".
    /// </summary>
    public static string ToString(this ISplinePosition position)
    {
        string spline = position.Spline == null ? "null" : position.Spline.GetPath();
        return spline + " @ " + position.Parameter.ToString("0.000", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// True when both are on the same spline at the same parameter (within float precision).
    /// </summary>
    public static bool Compare(this ISplinePosition position, ISplinePosition other)
    {
        if (other == null)
            return false;

        return position.Spline == other.Spline && Mathf.Abs(position.Parameter - other.Parameter) < 0.00001f;
    }
}
