/*
 * Holds a spline and a normalized parameter on it, and computes position, rotation and distance
 * from the spline on every read instead of storing them.
 */
using System;
using UnityEngine;

/// <summary>High-level class providing splines with certainty of whereabouts to users</summary>
public class SplinePosition : ISplinePosition
{
    public SplinePosition()
    { 
    }

    public SplinePosition(ISplinePosition splinePosition)
    {
        Parameter = splinePosition.Parameter;
        Spline = splinePosition.Spline;
    }

    /// <summary>
    /// Indirectly sets Distance
    /// </summary>
    public SplinePosition(Spline spline, float parameter)
    {
        Parameter = parameter;
        Spline = spline;
    }

    /// <summary>
    /// The parameter is found by the spline's closest-point search over the 0 to 1 range, run with
    /// the given iteration count.
    /// </summary>
    public SplinePosition(Spline spline, Vector3 worldPoint, int iterations = 3)
    {
        Parameter = spline.GetClosestPointParam(worldPoint, iterations, 0f, 1f, 0.01f);
        Spline = spline;
    }

    public virtual Spline Spline { get; set; }

    public virtual float Parameter { get; set; }
    public virtual Vector3 Position { get { return Spline.GetPositionOnSpline(Parameter); } }
    public Quaternion Rotation { get { return Spline.GetOrientationOnSpline(Parameter); } }

    public float Distance
    {
        get { return Spline.ConvertNormalizedParameterToDistance(Parameter); }
        // The converted parameter is clamped to 0..1, so distances beyond either end pin the
        // position to that end.
        set { Parameter = Mathf.Clamp01(Spline.ConvertDistanceToNormalizedParameter(value)); }
    }

    public virtual bool IsContained(SplineReference splineRef) { return splineRef.Contains(Spline); }

    public override string ToString()
    {
        return ISplinePositionExtension.ToString(this);
    }
}
