/*
 * On request, picks one of two camera targets by whether the main camera counts as widescreen. It
 * hands that target to the MoveCameraTo on the camera, then relays the mover's finish event once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityDebugger;

public class SelectCameraTargetOnAspect : MonoBehaviour {

    public CameraTarget target16_9;
    public CameraTarget target4_3;

    public bool overrideDuration;
    public float duration = 3;


    public UnityEvent targetReached;

    MoveCameraTo mover;


    void Start() {
        mover = Camera.main.GetComponent<MoveCameraTo>();
    }
    public void SetTargetAndMove() {
        if (mover == null) return;

        Debugger.Log("selecting target for current aspect: " + Camera.main.aspect);
        Debugger.Log("difference to 16/9 is: " + Mathf.Abs(Camera.main.aspect - (16f / 9f)));

        var targetToSet = Camera.main.IsWideScreen() ? target16_9 : target4_3;

        if (overrideDuration) mover.Duration = duration;

        // The listener is added for each move and removed again in TargetReached, so each move
        // raises targetReached once.
        mover.finishEvent.AddListener(TargetReached);
        mover.StartMove(targetToSet);
    }

    void TargetReached() {
        mover.finishEvent.RemoveListener(TargetReached);
        targetReached.Invoke();
    }
}
