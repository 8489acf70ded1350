using System;
using UnityEngine;

/// <summary>
/// Moves the camera to a target.
/// Use MoveTo to move and Snap to immediately arrive.
/// </summary>

[RequireComponent(typeof(Camera))]
public class MoveCameraTo : MoveTo {

    /// <summary>
    /// Optional. When present, the camera can also travel along a spline and reports its arrival
    /// through OnMoveFinished.
    /// </summary>
    private MoveOnSpline moveOnSpline;

    /// <summary>
    /// How long the rotaion should take.
    /// </summary>
    [SerializeField]
    private float rotationDuration = 1f;
    /// <summary>
    /// How long the rotaion should take.
    /// </summary>
    public float RotationDuration {
        get {
            return Math.Min(rotationDuration, Duration);
        }
    }
    /// <summary>
    /// How long rotation should be delayed.
    /// (so it can be calculated to reach a certain rotation exactly when the move duration is done)
    /// </summary>
    public float RotationDelay {
        get {
            // Starts the rotation so it ends together with the move. For example, a duration of 3
            // and a rotationDuration of 1 give a delay of 2; when rotationDuration is longer than
            // the duration the delay is 0.
            return Math.Max(Duration - rotationDuration, 0);
        }
    }

    public GoEaseType rotationEaseType = GoEaseType.CubicIn;


    /// <summary>
    /// The current rotation to use.
    /// </summary>
    private CameraTarget CurrentCameraTarget {
        get {
            return LevelStats.Instance == null ? null : LevelStats.Instance.CameraTarget;
        }
        set {
            if (LevelStats.Instance != null) {
                LevelStats.Instance.CameraTarget = value;
            }
        }
    }


    protected override void Start() {
        base.Start();

        // Only targets within 1 unit of the camera (squared distance below 1) count; if none is
        // that close, the current target is set to null.
        float currentDistanceSquared = 1f;
        CameraTarget currentClosestCameraTarget = null;

        CameraTarget[] targets = FindObjectsOfType<CameraTarget>();
        foreach (CameraTarget t in targets) {
            float targetDistanceSquared = (t.transform.position - transform.position).sqrMagnitude;

            if (targetDistanceSquared < currentDistanceSquared) {
                currentDistanceSquared = targetDistanceSquared;
                currentClosestCameraTarget = t;
            }
        }

        moveOnSpline = GetComponent<MoveOnSpline>();
        if (moveOnSpline != null) {
            moveOnSpline.targetReached.AddListener(OnMoveFinished);
        }
        CurrentCameraTarget = currentClosestCameraTarget;
    }

    /// <summary>
    /// Whether the target is moving or not.
    /// </summary>
    public override bool isMoving {
        protected set {
            // Puzzle input stays locked for the whole move and is restored whenever isMoving is
            // set to false.
            base.isMoving = value;

            if (value == true) {
                SingletonBehavior<GameController>.Instance.DisablePuzzleInput();
                SingletonBehavior<GameController>.Instance.cameraMoveStarted.Invoke();
            }
            else {
                SingletonBehavior<GameController>.Instance.EnablePuzzleInput();
                SingletonBehavior<GameController>.Instance.AnnouceCameraChanged();
            }
        }
    }

    /// <summary>
    /// Immediatly moves the camera to the CameraTarget.
    /// </summary>
    /// <param name="cameraTarget"></param>
    /// <returns></returns>
    public void Set(CameraTarget cameraTarget) {
        if (cameraTarget == null || this == null) return;
        CurrentCameraTarget = cameraTarget;

        // isMoving is set to true just before OnMoveFinished so both sides of the isMoving setter
        // run, disabling and then enabling input, and the camera change is announced.
        isMoving = true;
        Camera.main.transform.position = cameraTarget.transform.position;
        OnMoveFinished();
    }

    /// <summary>
    /// Starts moving the camera to the CameraTarget.
    /// </summary>
    /// <param name="cameraTarget"></param>
    /// <returns></returns>
    public void MoveTo(CameraTarget cameraTarget) {
        if (cameraTarget == null) return;
        SplineAligned splineAligned = cameraTarget.GetComponent<SplineAligned>();
        // Without moveOnSpline, or when the spline move does not start, the camera moves straight.
        if (cameraTarget != null && splineAligned != null && moveOnSpline != null && moveOnSpline.startMoving(splineAligned)) {
            isMoving = true;
        }
        else {
            // The base transform move runs only when no spline move started.
            isMoving = base.StartMove(cameraTarget.transform);
        }
    }

    /// <summary>
    /// Starts moving the camera AND REMEMBERS the CameraTarget for after the move finished.
    /// </summary>
    /// <param name="cameraTarget"></param>
    /// <returns></returns>
    public bool StartMove(CameraTarget cameraTarget) {
        if (cameraTarget != null) {
            // Stored before the move starts, as GetTween turns the camera to its rotation; a null
            // target is refused and leaves the previous target in place.
            CurrentCameraTarget = cameraTarget;
        }
        MoveTo(cameraTarget);
        return isMoving;
    }

    /// <summary>
    /// Starts moving the camera.
    /// </summary>
    /// <param name="target"></param>
    /// <returns></returns>
    public override bool StartMove(Transform target) {
        return StartMove(target.GetComponent<CameraTarget>());
    }

    /// <summary>
    /// Gets the tween to move to the target.
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    protected override AbstractGoTween GetTween(Vector3 position) {
        GoTweenFlow tweenFlow = new GoTweenFlow();

        // Position and rotation run in parallel inside one flow; the rotation starts at
        // RotationDelay. With no current target, only the position moves.
        tweenFlow.insert(0f, base.GetTween(position));

        if (CurrentCameraTarget != null) {
            GoTween rotationTween = new GoTween(this.transform, RotationDuration, new GoTweenConfig().rotation(CurrentCameraTarget.transform.rotation, false).setEaseType(rotationEaseType));
            tweenFlow.insert(RotationDelay, rotationTween);
        }

        return tweenFlow;
    }
}
