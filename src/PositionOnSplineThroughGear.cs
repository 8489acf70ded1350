using UnityEngine;

/// <summary>
/// Moves a SplineAligner along a spline through a Gear.
/// </summary>
public class PositionOnSplineThroughGear : MonoBehaviour
{
    /// <summary>
    /// The refence to a SplineAligner.
    /// </summary>
    public SplineAligned splineAligned;

    /// <summary>
    /// The refence to a Gear, that drives transformation of the Transform.
    /// </summary>
    public Gear gear;

    /// <summary>
    /// The magnitude of translation.
    /// </summary>
    public float factor = 1;

    float initialParameter;

    float parameterOffset;

    bool wasMoving;

    void Start()
    {
        if(splineAligned != null)
        {
            // The parameter at start is the base that gear transmission is measured from.
            initialParameter = splineAligned.Parameter;
        }
    }

    void Update()
    {
        if(splineAligned == null || gear == null)
        {
            return;
        }

        if(!wasMoving && gear.moving)
        {
            // Captured on the first moving frame, so the spline continues from where it is instead
            // of jumping.
            parameterOffset = splineAligned.Parameter - (initialParameter + gear.transmission * factor);
        }

        // Stored before the moving check so a stop is seen and the next start re-captures the
        // offset.
        wasMoving = gear.moving;
        if(splineAligned == null || gear == null || !gear.moving)
        {
            return;
        }

        var newParameter = initialParameter + parameterOffset + gear.transmission * factor; 
        splineAligned.Parameter = newParameter;
    }
}
