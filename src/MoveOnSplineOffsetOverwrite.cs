using UnityEngine;

/// <summary>
/// Put on a spline: whatever moves onto this spline uses this offset from it instead of its own.
/// </summary>
public class MoveOnSplineOffsetOverwrite : MonoBehaviour
{
    public Vector3 offset;
}
