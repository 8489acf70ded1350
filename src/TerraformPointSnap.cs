/*
 * Extends TerraformPoint so that dragging its formable nodes is drawn toward a snap height. Start
 * takes snapY from the first node's limits according to the mode and builds a band of distance
 * above and below it. During a drag, CalculateNewPosition accumulates unsnapped positions from
 * pointer deltas and then either reshapes y inside the band through snapCurve or, with hard
 * snapping, flags entry into the band so terraform ends the drag. terraform reports each change of
 * snapped state with a rumble and a SnapChanged event. endTerraforming then tweens one node to
 * snapY if needed and defers the base end handling until the tween completes.
 */
using UnityEngine;

public class TerraformPointSnap : TerraformPoint {
    public enum SnapMode {
        LowerLimit,
        Center,
        UpperLimit,
        /// <summary>
        /// In Manual mode Start leaves snapY at its inspector value.
        /// </summary>
        Manual
    }
    public SnapMode snapMode = SnapMode.Center;
    public float distance = 5;
    [Tooltip("hard snapping means the spline will be taken away from player as soon as it hits the threshold and moved to its snap position")]
    public bool hardSnap = false;

    /// <summary>
    /// Lower and upper edges of the snap band, snapY minus and plus distance.
    /// </summary>
    private float startSnapY;
    private float endSnapY;

    public float snapY;
    public AnimationCurve snapCurve;

    public float hardSnapDuration = .5f;
    public GoEaseType hardSnapEasing = GoEaseType.CircOut;

    /// <summary>
    /// Unsnapped node positions, one per formable node in the same order; they are rebuilt at each
    /// drag start so snapping never feeds back into the drag.
    /// </summary>
    private Vector3[] realPositions;

    /// <summary>
    /// Y of the most recently computed or tweened node position, compared with snapY to decide
    /// whether the point counts as snapped.
    /// </summary>
    private float snappedPositionY;

    private bool hardSnapping = false;
    private bool overSnapThreshold = false;
    private bool snapped = false;

    // store these at start of snap so we can release the spline correctly after snap finished
    private Vector2 pointerPosAtSnap;
    /// <summary>
    /// The pointer id is saved with the pointer position so the base end handling can run after the
    /// tween with the values of the release that started it.
    /// </summary>
    private int pointerIdAtSnap;

    protected override void Start() {
        base.Start();
        if(formableNodes.Count > 0) {
            if (snapMode == SnapMode.LowerLimit) {
                snapY = formableNodes[0].limits.yMin;
            } else if (snapMode == SnapMode.UpperLimit) {
                snapY = formableNodes[0].limits.yMax;
            } else if (snapMode == SnapMode.Center) {
                snapY = formableNodes[0].limits.center.y;
            }

            // With snapY 10 and distance 5 the band runs from 5 to 15.
            startSnapY = snapY - distance;
            endSnapY = snapY + distance;
        }
        CanBeLocked = true;
    }

    bool currentlySnapped {
        get {
            // Mathf.Epsilon makes this almost an exact match, so the point counts as snapped only
            // when the y lands on snapY.
            var dist = Mathf.Abs(snapY - snappedPositionY);
            return dist < Mathf.Epsilon;
        }
    }

    public bool CanBeLocked { get; private set; }

    protected override void startTerraforming(Vector2 pointerPosition, int pointerId) {
        base.startTerraforming(pointerPosition, pointerId);

        // Locking stays off for the whole drag and is decided again when it ends.
        CanBeLocked = false;

        realPositions = new Vector3[formableNodes.Count];
        // store real positions that are modified by the CalculateNewPosition function
        for (int i = 0; i < formableNodes.Count; i++) {
            realPositions[i] = formableNodes[i].transform.position;
        }
    }

    protected override bool terraform(Vector3 mousePosDiff, int pointerId, Vector3 pointerPos) {
        var res = base.terraform(mousePosDiff, pointerId, pointerPos);
        // With hard snapping, the first frame inside the threshold ends the drag through
        // SplineSelector and reports false.
        if(hardSnap && overSnapThreshold) {
            SplineSelector.Instance.EndDragging(pointerPos, pointerId);
            return false;
        }

        // Compares against the previous frame so the rumble and the event fire only when the state
        // changes, a medium rumble on entering the snap and a soft one on leaving it.
        var nowSnapped = currentlySnapped;
        if (!snapped && nowSnapped) {
            Platform.Android.RumbleController.StartRumble(Platform.RumblePattern.Medium, pointerId);
            splineEvents.SnapChanged();
        }

        if (snapped && !nowSnapped) {
            Platform.Android.RumbleController.StartRumble(Platform.RumblePattern.Soft, pointerId);
            splineEvents.SnapChanged();
        }

        snapped = nowSnapped;

        return res;
    }

    protected override Vector3 CalculateNewPosition(FormableNode node, int pointerId, int index, Vector3 mousePosDiff) {
        // Each frame adds the pointer delta, scaled by this pointer's influence, to the unsnapped
        // position.
        realPositions[index] = realPositions[index] + mousePosDiff * GetInfluence(pointerId);

        var newPosition = realPositions[index];

        if(hardSnap) {
            // LowerLimit trips anywhere at or below the band top, UpperLimit at or above the band
            // bottom, and the other modes only inside the band.
            if (snapMode == SnapMode.LowerLimit) {
                if(realPositions[index].y <= endSnapY) {
                    overSnapThreshold = true;
                }
            } else if(snapMode == SnapMode.UpperLimit) {
                if(realPositions[index].y >= startSnapY) {
                    overSnapThreshold = true;
                }
            } else {
                if (realPositions[index].y >= startSnapY && realPositions[index].y <= snapY) {
                    overSnapThreshold = true;
                } else if (realPositions[index].y > snapY && realPositions[index].y <= endSnapY) {
                    overSnapThreshold = true;
                }
            }
        } else {
            // Lower half: with snapY 10, distance 5 and real y 7, fac is 2/5 = 0.4 and y becomes 5
            // + snapCurve(0.4) × 5; a linear curve leaves it at 7.
            if (realPositions[index].y >= startSnapY && realPositions[index].y <= snapY) {
                var dist = Mathf.Abs(realPositions[index].y - startSnapY);
                var fac = dist / distance;
                newPosition.y = startSnapY + snapCurve.Evaluate(fac) * distance;
                overSnapThreshold = true;
            } else if (realPositions[index].y > snapY && realPositions[index].y <= endSnapY) {
                // Upper half mirrors from the top edge: real y 12 gives fac 3/5 = 0.6 and y = 15 −
                // snapCurve(0.6) × 5.
                var dist = Mathf.Abs(realPositions[index].y - endSnapY);
                var fac = dist / distance;
                newPosition.y = endSnapY - snapCurve.Evaluate(fac) * distance;
                overSnapThreshold = true;
            } else {
                // Outside the band the node follows the pointer exactly and the threshold flag
                // clears.
                overSnapThreshold = false;
            }
        }

        // Every node writes here in turn, so with several nodes the last one processed decides the
        // snapped state.
        snappedPositionY = newPosition.y;

        return newPosition;
    }

    protected override void endTerraforming(Vector2 pointerPos, int pointerId, bool resolveFuzzy) {
        hardSnapping = false;
        FormableNode formableNodeToEase = null;
        float hardSnapDurationFactor = 0;
        foreach (var node in formableNodes) {
            // A node qualifies if the drag ended past the threshold or if it lies strictly inside
            // the band, and only the first qualifying node that is off snapY is tweened.
            if (overSnapThreshold || (node.transform.position.y > startSnapY && node.transform.position.y < endSnapY)) {
                // Tween time scales with the remaining gap, capped at 1; a node at y 12 with snapY
                // 10 and distance 5 gives 0.4 × hardSnapDuration.
                hardSnapDurationFactor = Mathf.Min(Mathf.Abs(snapY - node.transform.position.y) / distance, 1);
                if (hardSnapDurationFactor > Mathf.Epsilon) {
                    hardSnapping = true;
                    formableNodeToEase = node;
                    break;
                }
            }
        }

        // Cleared before the next drag so a stale value cannot trigger a snap or end a drag early.
        overSnapThreshold = false;

        if (hardSnapping) {
            Vector3 pos = formableNodeToEase.transform.position;
            pos.y = snapY;
            var dur = hardSnapDuration * hardSnapDurationFactor;

            Go.to(formableNodeToEase.transform, dur, new GoTweenConfig()
                .position(pos, false)
                .setEaseType(hardSnapEasing)
                .onUpdate(delegate (AbstractGoTween tween) {
                    // The tween moves the transform directly, so the node must report each step
                    // for the spline to follow, and OnSnapFinished reads where it ended.
                    formableNodeToEase.SendPositionUpdated();
                    snappedPositionY = formableNodeToEase.transform.position.y;
                })
                .onComplete(delegate (AbstractGoTween tween) {
                    OnSnapFinished();
                })
            );

            // Kept for OnSnapFinished, which ends the drag only once the tween completes.
            pointerPosAtSnap = pointerPos;
            pointerIdAtSnap = pointerId;
        } else {
            // No tween is needed, so locking is decided from the current snapped state and the
            // drag ends at once.
            CanBeLocked = currentlySnapped;
            base.endTerraforming(pointerPos, pointerId, false);
        }
    }

    /// <summary>
    /// Called when the snap tween completes; it clears the tween flag, updates locking and runs the
    /// deferred base end handling.
    /// </summary>
    void OnSnapFinished() {
        hardSnapping = false;
        CanBeLocked = currentlySnapped;
        base.endTerraforming(pointerPosAtSnap, pointerIdAtSnap, false);
    }

    public override bool CanDrag() {
        // Blocks new drags while the snap tween is running.
        return !hardSnapping && base.CanDrag();
    }
}
