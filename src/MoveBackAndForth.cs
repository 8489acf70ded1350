using System.Collections.Generic;
using UnityEngine;
using Debugger = UnityDebugger.Debugger;

/// <summary>
/// Moves a transform continuously back and forth across the given map between target points.
/// </summary>
public class MoveBackAndForth : MoveOnSpline {
    public Transform minPosition;
    public Transform maxPosition;
    private Rect limits;
    public int pixelOffset = 50;

    [SerializeField]
    private int _direction = 1;
    /// <summary>
    /// A negative direction mirrors the sprite along X, so it faces the way it travels.
    /// </summary>
    public override int direction {
        get {
            return _direction;
        }
        protected set {
            _direction = value;
            transform.ScaleX(Mathf.Abs(transform.localScale.x) * value);
        }
    }

    protected override void Start() {
        base.Start();

        NewTarget();
    }

    public override bool startMoving(LinkedList<Waypoint> route, bool cloneRoute = true, bool showFailure = true) {
        // A listener is added on every call and removed once in stop, so calling this twice before
        // stop chains two NewTarget calls for each arrival.
        targetReached.AddListener(OnTargetReached);

        return base.startMoving(route, cloneRoute);
    }

    public override void Proceed() {
        NewTarget();
    }

    /// <summary>
    /// Stops the object from being moved.
    /// </summary>
    public override void stop() {
        targetReached.RemoveListener(OnTargetReached);
        base.stop();
    }

    protected virtual void NewTarget() {
        NewTarget(Parameter);
    }


    private void NewTarget(float parameter, bool turned = false) {
        // At either end of the spline, within 0.0001, the direction flips and the search runs
        // again from the clamped parameter.
        if (direction < 0 && parameter <= 0.0001f || direction > 0 && parameter >= 1f - 0.0001f) {
            direction *= -1;
            NewTarget(Mathf.Clamp01(parameter), turned);
            return;
        }

        Intersector intersector = Spline.GetComponent<Intersector>();
        List<Intersection> intersections = new List<Intersection>(1);
        int numberOfIntersections = intersector.GetAdjacentIntersections(parameter, intersections, direction);
        // GetAdjacentIntersections is given a list with room for one entry, and only the first
        // intersection is used.
        if (numberOfIntersections == 0) { // no more intersections => simply move to the end
            float destinationParameter = direction < 0 ? 0f : 1f;
            bool routeAvailable = MoveTo(new SplinePosition(Spline, destinationParameter));
            if (!routeAvailable && !turned) {
                // If the end is unreachable, the search retries once with the direction flipped.
                // If neither way works the object stays where it is.
                direction *= -1;
                NewTarget(parameter, true);
            }
        }
        else {// are intersections => choose correct one and travel there
            var intersection = intersections[0];
            if (intersection.Parameter == parameter) {
                /// In some circumstances it is possible that the parameter has just arrived at an intersection 
                /// and the next intersection is the one we are currently at.
                /// In such cases we follow the other intersection, if there is one leading in the same direction as we already want to go.
                if (intersection.other != null && intersection.direction == direction) {
                    intersection = intersection.other;
                }
                else {
                    // Nudges past the current intersection by 0.0001 along the direction so the
                    // next search finds the one after it.
                    NewTarget(parameter + 0.0001f * direction, turned);
                    return;
                }
            }

            bool routeAvailable = MoveTo(intersection);
            if (!routeAvailable && !turned) {
                direction *= -1;
                NewTarget(parameter, true);
            }
        }
    }

    void OnTargetReached() {
        NewTarget();
    }
}
