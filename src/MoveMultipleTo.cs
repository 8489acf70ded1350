using UnityEngine;
using UnityDebugger;

// Moves all items in an array to the specified targets
public class MoveMultipleTo : MoveTo {

    public Transform[] objects;
    public Transform[] targets;

    protected AbstractGoTween[] tweens;

    protected override void Start() {
        // Different array lengths only log a warning here; StartMove refuses to run in that case.
        if (objects.Length != targets.Length) {
            Debugger.LogWarning(this.GetPath() + " needs a target for each object you want to move!");
        }

        tweens = new AbstractGoTween[objects.Length];

        base.Start();
    }
    // Moves all items in the arrays to the target all at once. See MoveTo.cs for single objects.
    public override bool StartMove() {
        if (objects.Length != targets.Length) {
            Debugger.LogWarning(this.GetPath() + " needs a target for each object you want to move! ABORTING move");
            return false;
        }

        // objectIndex is a field, not a local, because the overridden StartMove(Vector3) uses it to
        // pick the tween slot for the current object.
        for (objectIndex = 0; objectIndex < objects.Length; objectIndex++) {
            moveThisTransform = objects[objectIndex];
            if (!StartMove(targets[objectIndex].position)) {
                Debugger.LogWarning("couldn't move object " + objectIndex + " " + objects[objectIndex].GetPath() + " to its target " + targets[objectIndex].GetPath());
            }
        }

        // Finish is reported after a fixed Duration even when every object was skipped because it
        // was already at its target.
        Invoke("OnMoveFinished", Duration);
        return true;
    }

    int objectIndex;

    public override bool StartMove(Vector3 position) {
        // Objects within 0.1 units of their target are skipped, so their previous tween is left
        // running.
        if (Vector3.Distance(moveThisTransform.position, position) < .1) {
            return false;
        }
        isMoving = true;

        // Stops and removes an earlier tween for the same slot, so a restarted move does not fight
        // the old one.
        if (tweens[objectIndex] != null) {
            tweens[objectIndex].destroy();
            Go.removeTween(tweens[objectIndex]);
        }

        tweens[objectIndex] = GetTween(position);

        Go.addTween(tweens[objectIndex]);
        tweens[objectIndex].play();
        return true;
    }
}
