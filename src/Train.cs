using System;
using System.Collections;
using System.Collections.Generic;
using UnityDebugger;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Drives toward nextStop, which sits waitDistance before the upper limit of the furthest reachable
/// track. It accelerates and decelerates along curves and blocks the tracks it uses or has left.
/// </summary>
public class Train : MoveOnSpline {
    public SplineAligned initialStop;

    [Tooltip("Train will drive to (and stop at) waitDistance units before end of spline")]
    public float waitDistance = 5;
    [Tooltip("How long the train will need to reach full speed (speed property)")]
    public float accelerationTime = 5;
    public AnimationCurve accelerationCurve = AnimationCurve.Linear(0.0f,0.0f,1.0f,1.0f);
    [Tooltip("How long the train will decelerate when at full speed until stopping [m]")]
    public float fullStopDistance = 5;
    public AnimationCurve decelerationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    [Tooltip("Lock the next hill if we have an interseciton and the train is this close to it [m]")]
    public float lockNextHillDistance = 7;

    public override float MoveSpeed {
        get {
            // The factor runs from 0 to 1, and with the linear default a factor of 0 means
            // standing still.
            return base.MoveSpeed * accelerationCurve.Evaluate(currentAccelerationFactor);
        }
    }

    public float initialStopFullStopDistance = 15;

    public float smoothOffsetDuration = 1.0f;
    float offsetStartTime = -100f;

    [ButtonAttribute("CheckIntersections")]
    public ButtonCallback checkIntersections;

    float currentAccelerationFactor;
    float currentDecelerationFactor;
    float decelerateDistance;
    float lockAtDistance;

    SplinePosition nextStop;

    HashSet<Spline> blockedSplines = new HashSet<Spline>();

    bool willCheckIntersections;
    bool isBlockingNextHill;
    bool pastDeceleratePoint;
    bool nextHillSnapped;
    Vector3 currentOffsetToOld;
    Vector3 offsetToOld;

    float Acceleration {
        get {
            // The factor rises by 1/accelerationTime per second: 5 s gives 0.2 per second.
            return 1.0f / accelerationTime;
        }
    }

    public override Vector3 CurrentOffset {
        get {
            return base.CurrentOffset + currentOffsetToOld;
        }
    }

    public UnityEvent brake;

    TerraformPointSnap currentTerraform;

    void BlockSpline(Spline spline) {
        if (spline != null && !blockedSplines.Contains(spline)) {
            blockedSplines.Add(spline);
        }
    }

    // Use this for initialization
    protected override void Start() {
        base.Start();

        // set train to zero speed before reading from level settings
        currentAccelerationFactor = 0.0f;
        currentDecelerationFactor = 1.0f;

        // The next hill must lock before the train reaches its stop point.
        Debugger.Assert(lockNextHillDistance > waitDistance, "Make sure to lock the track before it has reached it's wait distance!");

        nextStop = initialStop == null ? new SplinePosition(Spline, 1.0f) : new SplinePosition(initialStop);
        // directly accelerate first time after level load
        currentAccelerationFactor = currentDecelerationFactor = 1.0f;

        if(initialStop == null) {
            GameController.Instance.shapingDone.AddListener(CheckIntersections);
            GameController.Instance.snapChanged.AddListener(OnSnapChanged);

            StartCoroutine(CheckIntersectionsDelayed());
        } else {
            // need to delay otherwise the transition will not be correct and look like we move backwards in the first frame
            Invoke("MoveToInitialStop", 0.1f);
        }
    }

    IEnumerator CheckIntersectionsDelayed(float delaySeconds = 0) {
        willCheckIntersections = true;
        // A delaySeconds of 0 waits a single frame. While waiting,
        // willCheckIntersections keeps Update from decelerating.
        if (delaySeconds > 0) {
            yield return new WaitForSeconds(delaySeconds);
        } else {
            yield return null;
        }
        CheckIntersections();
        willCheckIntersections = false;
    }

    protected override void Update() {
        if (moving) {
            float distance = Distance;

            if (nextStop.Spline == Spline) {
                // still on the same platform
                if (distance > decelerateDistance && !willCheckIntersections) {
                    // Maps distance from decelerateDistance (1) to nextStop.Distance (0), clamped.
                    // The 0.005 floor keeps the train creeping until it reaches the stop. With
                    // decelerateDistance 10, stop 15 and distance 12.5, a linear curve gives 0.5.
                    currentDecelerationFactor = Mathf.Max(0.005f, decelerationCurve.Evaluate(MapFloat.Map(
                    distance, decelerateDistance, nextStop.Distance, 1.0f, 0.0f, true)));

                    if (!pastDeceleratePoint) {
                        OnStartDecelerate();
                        pastDeceleratePoint = true;
                        // On the first frame past the point, this return skips the acceleration
                        // update and base.Update.
                        return;
                    }
                }
            } else {
                currentDecelerationFactor = 1.0f;
            }

            CheckBlockingNextHill(distance);
            // Speed can never exceed the deceleration factor, so braking takes effect at once
            // while acceleration ramps up gradually.
            currentAccelerationFactor = Math.Min(Math.Min(currentAccelerationFactor + Acceleration * Time.deltaTime, 1.0f), currentDecelerationFactor);
        }

        // smooth spline switching
        var dt = Time.time - offsetStartTime;
        // The offset from the old spline fades to zero over smoothOffsetDuration; the first frame
        // past it sets zero. The -100 start time keeps this inactive until the first switch.
        if(dt <= smoothOffsetDuration + Time.deltaTime) {
            currentOffsetToOld = Vector3.Lerp(offsetToOld, Vector3.zero, dt / smoothOffsetDuration);
        }

        base.Update();
    }

    void CheckBlockingNextHill(float distance) {
        // The next hill is locked only when it is a different spline and the train is within
        // lockNextHillDistance of the end of its current one.
        isBlockingNextHill = moving && nextStop.Spline != Spline && Distance >= lockAtDistance;
    }

    protected override void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();

        if(nextStop == null) {
            return;
        }

        Gizmos.color = Color.red;
        Gizmos.DrawCube(nextStop.Position, Vector3.one * 2);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(nextStop.Spline.GetPositionOnSpline(
            nextStop.Spline.ConvertDistanceToNormalizedParameter(decelerateDistance)), 1.0f);

        Gizmos.color = Color.green;
        Gizmos.DrawCube(Spline.GetPositionOnSpline(
            Spline.ConvertDistanceToNormalizedParameter(lockAtDistance)), Vector3.one);
    }

    protected override void SetNextSpline(Spline oldSpline, Spline newSpline) {
        // A spline the train has left stays blocked from then on.
        BlockSpline(oldSpline);

        if (newSpline.transform.parent == null) {
            currentTerraform = null;
        } else {
            currentTerraform = newSpline.transform.parent.GetComponent<TerraformPointSnap>();
        }
        
        // The world position before the switch is captured so the jump to the new spline can be
        // blended out.
        var oldPosition = transform.position;
        base.SetNextSpline(oldSpline, newSpline);
        offsetToOld = oldPosition - transform.position;
        currentOffsetToOld = offsetToOld;
        offsetStartTime = Time.time;
        UpdateTransform();

        nextHillSnapped = false;
        pastDeceleratePoint = false;
        // Per-spline state resets, and intersections are rechecked 0.1 s after the switch.
        StartCoroutine(CheckIntersectionsDelayed(0.1f));
    }

    void OnSnapChanged() {
        // Toggles on every event, so it relies on snap and unsnap alternating from an unsnapped
        // start after each switch.
        nextHillSnapped = !nextHillSnapped;
        Debugger.Log("OnSnapChagned. cDF: " + currentDecelerationFactor + " nHS: " + nextHillSnapped);
        // Reacts only once braking has begun and the train is not nearly stopped.
        if(pastDeceleratePoint && currentDecelerationFactor > 0.1f) {
            if (nextHillSnapped) {
                CheckIntersectionsAndEndDragging();
            } else {
                // ugly hack: if a track is snapped, then released by the player,
                // we need to terraform once manually (or if snapMode == Manual)
                // what would be correct: reset initalSplinePositions in terraform since spline is used multiple times
                // (eg in this class) and it's not obvious that you need to call ForceUpdateSpline when you
                // enable and disable snapping.
                var terraform = GetTerraform();
                if(terraform != null) {
                    terraform.ForceUpdateSpline();
                }

                CheckIntersections();
            }
        }
    }

    void OnStartDecelerate() {
        SplinePosition oldPos = new SplinePosition(nextStop);

        if (nextHillSnapped) {
            CheckIntersectionsAndEndDragging();
        }

        if(oldPos.Compare(nextStop)) {
            brake.Invoke();
        }
    }

    void CheckIntersectionsAndEndDragging() {
        bool done = false;
        // While the player still drags a snapped hill, the spline is forced to update and all
        // drags are released; otherwise intersections are checked directly.
        if (nextHillSnapped && GameController.Instance.IsShaping) {
            // ugly hack: if a track is snapped, then released by the player,
            // we need to terraform once manually (or if snapMode == Manual)
            // what would be correct: reset initalSplinePositions in terraform since spline is used multiple times
            // (eg in this class) and it's not obvious that you need to call ForceUpdateSpline when you
            // enable and disable snapping.
            var terraform = GetTerraform();
            if (terraform != null) {
                terraform.ForceUpdateSpline();
                SplineSelector.Instance.ReleaseAllDrags();
                nextHillSnapped = false;
                done = true;
            }
        }

        if (!done) {
            CheckIntersections();
        }
    }

    public void SubscribeToShapingAndStartRide() {
        if(initialStop != null) {
            GameController.Instance.shapingDone.AddListener(CheckIntersections);
            GameController.Instance.snapChanged.AddListener(OnSnapChanged);
        }
        CheckIntersections();
    }

    public void CheckIntersections() {
        var intersector = Spline.GetComponent<Intersector>();
        var intersections = intersector.intersections.Values;
        Intersection nextNotDeactivated = null;
        foreach(Intersection intersection in intersections) {
            // Only intersections past parameter 0.5 count, and the highest one wins.
            if (intersection.Parameter > 0.5f) {
                // find next till out on the up going track, although .Parameter of intersection is set on other spline
                if (nextNotDeactivated == null || (nextNotDeactivated != null && intersection.Parameter > nextNotDeactivated.Parameter)) {
                    nextNotDeactivated = intersection;

                    // need to reset decelerating here, since we call CheckIntersections on shaping 
                    currentDecelerationFactor = 1.0f;
                }
            }
        }

        nextStop.Spline = nextNotDeactivated == null ? Spline : nextNotDeactivated.other.Spline;
        // The stop is waitDistance before the target's upper limit: a limit at 100 units with
        // waitDistance 5 gives 95. decelerateDistance is then 90, clamped at 0.
        nextStop.Distance = nextStop.Spline.ConvertNormalizedParameterToDistance(nextStop.Spline.GetComponent<Intersector>().limits[1]) - waitDistance;

        decelerateDistance = Mathf.Max(nextStop.Distance - fullStopDistance, 0);
        // Measured on the current spline, lockNextHillDistance before its own upper limit.
        lockAtDistance = Spline.ConvertNormalizedParameterToDistance(intersector.limits[1]) - lockNextHillDistance;

        if (!nextStop.Compare(this)) {
            MoveTo(nextStop);
        }

        CheckBlockingNextHill(Distance);
    }

    public override bool IsBlocking(Spline spline, bool checkOnlyNewIfSwitching = false) {
        // stop current spline even if not checking because destination intersection is not active -
        // when the destination snapped afterwards, we would not know that this spline should be locked!
        bool lockCurrent = Spline == spline && (currentTerraform == null || currentTerraform.CanBeLocked);
        return lockCurrent || (isBlockingNextHill && nextStop.Spline == spline) || blockedSplines.Contains(spline);
    }

    void MoveToInitialStop() {
        // The first stop uses its own, longer braking distance.
        decelerateDistance = Mathf.Max(nextStop.Distance - initialStopFullStopDistance, 0);
        MoveTo(nextStop);
    }

    Terraform GetTerraform() {
        Terraform terraform = null;

        var firstTerraform = SplineSelector.Instance.GetFirstTerraform();
        // Looks for a child named "Track Spline" under the first terraform and returns null when
        // there is none.
        var trackSpline = firstTerraform == null ? null : firstTerraform.transform.Find("Track Spline");
        if(trackSpline != null) {
            terraform = trackSpline.GetComponent<Terraform>();
        }

        return terraform;
    }

    public void SetControllable() {
        // Every other Character-tagged object is untagged, moved to Default and deactivated. This
        // one goes onto the Character layer.
        var chars = GameObject.FindGameObjectsWithTag("Character");
        foreach (var c in chars) {
            if (c != this.gameObject) {
                c.layer = LayerMask.NameToLayer("Default");
                c.tag = "Untagged";
                c.SetActive(false);
            }
        }

        gameObject.layer = LayerMask.NameToLayer("Character");
        GameController.Instance.AnnounceCharacterChanged();
    }
}
