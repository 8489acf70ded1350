using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sends a mover to its targets one after the other: each Move sends it to the next one.
/// targetReached is raised when the mover arrives there.
/// </summary>
public class MoveOnSplineTo : MonoBehaviour
{
    public MoveOnSpline mover;
    public SplineAligned[] targets = new SplineAligned[0];

    public UnityEvent targetReached;

    /// <summary>
    /// Whether the last Move found a route.
    /// </summary>
    public bool success { get; private set; }

    int nextTarget;
    MoveOnSpline listeningTo;

    /// <summary>
    /// Sends the mover to the next target. The targets are used up only by moves that start.
    /// </summary>
    public void Move()
    {
        success = false;
        if (mover == null || nextTarget >= targets.Length)
            return;

        success = mover.MoveTo(targets[nextTarget], true);
        if (!success)
            return;

        nextTarget++;
        Listen(mover);
    }

    void OnDisable()
    {
        Listen(null);
    }

    void Listen(MoveOnSpline newMover)
    {
        if (listeningTo != null)
        {
            listeningTo.targetReached.RemoveListener(OnTargetReached);
            listeningTo.stoppedMoving.RemoveListener(OnStoppedMoving);
        }

        listeningTo = newMover;
        if (listeningTo != null)
        {
            listeningTo.targetReached.AddListener(OnTargetReached);
            listeningTo.stoppedMoving.AddListener(OnStoppedMoving);
        }
    }

    void OnTargetReached()
    {
        Listen(null);
        targetReached.Invoke();
    }

    /// <summary>
    /// Stopped elsewhere: this move is over.
    /// </summary>
    void OnStoppedMoving()
    {
        Listen(null);
    }
}
