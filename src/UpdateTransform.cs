/*
 * Calls UpdateTransform on the animator's MoveOnSpline component whenever the base behaviour
 * invokes OnState.
 */
using UnityEngine;

public class UpdateTransform : OnStateBehavior {

    private SplineAligned splineAligned;

    protected override void Initialize () {
        splineAligned = animator.GetComponent<MoveOnSpline>();
    }

    protected override void OnState () {
        splineAligned.UpdateTransform();
    }
}
