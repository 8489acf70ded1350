using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// What an animation controller reads from something that moves along splines, and the calls it
/// makes back: the movement state, the failure and blocking handlers, and a step per animation
/// frame.
/// </summary>
public interface IMovement
{
    bool moving { get; }

    bool jumping { get; }

    bool switching { get; }

    /// <summary>
    /// While true the movement keeps its route but does not advance.
    /// </summary>
    bool pause { get; set; }

    /// <summary>
    /// Direction of travel along the spline: +1 towards higher parameters, -1 towards lower ones.
    /// </summary>
    int direction { get; }

    /// <summary>
    /// The side the mover faces on screen: +1 right, -1 left.
    /// </summary>
    int orientation { get; }

    /// <summary>
    /// Slope of the way ahead in degrees, positive uphill.
    /// </summary>
    float inclination { get; }

    float jumpDistance { get; }

    float switchDistance { get; }

    float switchFactor { get; }

    /// <summary>
    /// Called when a target can't be reached.
    /// </summary>
    UnityAction cantReachAction { set; }

    /// <summary>
    /// Called with the collider that blocks the way.
    /// </summary>
    UnityAction<Collider> blockedAction { set; }

    /// <summary>
    /// Advances the movement by the time passed since the last step.
    /// </summary>
    void Step();
}
