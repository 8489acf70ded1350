/*
 * A Character whose speed is scaled by an acceleration curve. Each frame while moving, an
 * acceleration factor rises by deltaTime divided by accelerationTime, up to 1. It is capped by a
 * deceleration factor that falls during the last fullStopDistance before a target on the current
 * spline. The braking distance is recalculated when movement starts and on each spline switch, and
 * -1 turns braking off. The car also replaces smooth spline switching with a two-part tween that
 * arcs up and down. SetControllable turns this car into the player's character and parents the
 * other characters under its Visuals.
 */
using UnityEngine;

public class Car : Character
{
    [Tooltip("How long this object will need to reach full speed (speed property)")]
    public float accelerationTime = 1;
    public AnimationCurve accelerationCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [Tooltip("How long this object will decelerate when at full speed until stopping [m]")]
    public float fullStopDistance = 1;
    public AnimationCurve decelerationCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [Range(0, 0.5f)]
    public float accelerationMinFactor = 0.01f;
    public float turnAroundXDistance = 1f;
    public bool playerControlled;

    private float currentAccelerationFactor;
    private float currentDecelerationFactor;
    private GoTweenChain turnAroundTween;
    private bool turnAroundTweenPlaying;
    private float turnAroundDuration = 1;
    private GameObject linearSpline;
    private float targetDistance = -1;

    /// <summary>
    /// With the default linear curve, a factor of 0 gives speed 0, so the car starts from
    /// standstill until Update raises the factor.
    /// </summary>
    public override float MoveSpeed
    {
        get
        {
            return base.MoveSpeed * accelerationCurve.Evaluate(currentAccelerationFactor);
        }
    }

    private float Acceleration
    {
        // An accelerationTime of 1 reaches full speed after one second and 0.5 after half a
        // second; the Min in Update keeps the factor at or below 1.
        get { return 1 / accelerationTime; }
    }

    protected override void Start()
    {
        base.Start();
        targetDistance = -1;
        currentAccelerationFactor = 0;
        currentDecelerationFactor = 1;
        startedMoving.AddListener(OnMovingStarted);
        var t = transform.Find("Linear Spline");
        if (t != null)
            linearSpline = t.gameObject;
    }

    protected override void OnPointerUp(PointerData pointerData)
    {
        if (playerControlled)
            base.OnPointerUp(pointerData);
    }

    public virtual void StartTurnAroundTween()
    {
    }

    protected override void DecideSmoothSwitch(bool skipSmooth)
    {
        var currentSpline = Spline;
        var nextSpline = pathNode.Next.Value.Spline;

        // The smooth switch is skipped while jumping, for transitional waypoints, when the
        // duration at this depth is 0, or when the next waypoint already faces the current
        // orientation.
        if (jumping || pathNode.Next.Value.transitional || SmoothSwitchDuration(currentDepth) == 0 || pathNode.Next.Value.MoveDirection == orientation)
        {
            skipSmooth = true;
        }

        // It is also skipped when the current waypoint reports SwitchQuickly for the first
        // threshold.
        if (!skipSmooth && !pathNode.Value.SwitchQuickly(smoothSwitchThresholds[0]))
        {
            StartCoroutine(SmoothSwitch(currentSpline, nextSpline));
        }
        else
        {
            SetNextSpline(currentSpline, nextSpline);
        }
    }

    public override void StartSwitchTween()
    {
        if (!SmoothSwitchInProgress) return;
        var nextWaypoint = pathNode.Next.Value;

        var nextSplineOffset = nextWaypoint.Spline.GetComponent<MoveOnSplineOffsetOverwrite>();
        // An offset override on the next spline replaces the car's own offset.
        var targetOffset = nextSplineOffset == null ? offset : nextSplineOffset.offset;
        var targetPosition = nextWaypoint.Spline.GetPositionOnSpline(nextWaypoint.Parameter) + targetOffset;
        var targetMovement = targetPosition - transform.position;
        var middlePosition = transform.position + targetMovement / 2f;
        // The midpoint is raised by a jump height that depends on the depth (z) distance, which
        // gives the arc.
        middlePosition.y += SmoothSwitchJumpHeight(targetMovement.z);

        var middleTweenPosition = new GoTweenConfig().position(middlePosition);
        var positionTween = new GoTweenConfig().position(targetPosition);
        if (rotateWithSpline)
        {
            var targetRotation = Quaternion.Euler(CalculateRotation(nextWaypoint.Rotation));
            var middleRotation = Quaternion.Lerp(transform.rotation, targetRotation, .5f);
            middleTweenPosition = middleTweenPosition.rotation(middleRotation);
            positionTween = positionTween.rotation(targetRotation);
        }
        if (orientation != nextWaypoint.MoveDirection)
        {
            // The car flips at the top of the arc when the next waypoint faces the other way.
            middleTweenPosition.onComplete(c => Flip());
        }

        // Each half of the chain gets half of the depth-based duration.
        var singleDuration = SmoothSwitchDuration(targetMovement.z) / 2f;
        var t1 = Go.to(transform, singleDuration, middleTweenPosition.setEaseType(smoothSwitchEaseIn));
        var t2 = Go.to(transform, singleDuration, positionTween.setEaseType(smoothSwitchEaseOut));
        smoothSwitchTween = new GoTweenChain();
        smoothSwitchTween.append(t1);
        smoothSwitchTween.append(t2);
        lastStepTime = Time.time;
    }

    private void Flip()
    {
        var s = transform.localScale;
        s.x *= -1;
        transform.localScale = s;
    }

    protected override void Update()
    {
        if (moving)
        {
            var distance = Distance;
            if (targetDistance >= 0)
            {
                // Braking starts fullStopDistance before the target in the direction of travel.
                // With target 10 and fullStopDistance 1, that is 9 when moving forward and 11 when
                // moving backward.
                var decelDistance = targetDistance - direction * fullStopDistance;
                // Use 1 as threshold instead of accelerationMinFactor, so it feels more like "you are braking" and not "you are super close".
                if ((direction == 1 && distance > decelDistance) || (direction == -1 && distance < decelDistance))
                {
                    // Distances from decelDistance up to the target are mapped onto the range 1 to
                    // accelerationMinFactor before the curve is evaluated.
                    currentDecelerationFactor = decelerationCurve.Evaluate(MapFloat.Map(distance, decelDistance, Target.Distance, 1, accelerationMinFactor));
                }
            }
            // Use easings
            currentAccelerationFactor = Mathf.Min(Mathf.Min(currentAccelerationFactor + Acceleration * Time.deltaTime, 1), currentDecelerationFactor);
        }
        base.Update();
    }

    /// <summary>
    /// Step = move object according to speed.
    /// Turn around tween does not affect x position (otherwise the blocked x distance calculations - which depend
    /// on the current position - would be broken).
    /// Therefore we must skip the regular Step method here and just set lastStepTime.
    /// </summary>
    protected override void Step(bool internalCall)
    {
        if (turnAroundTweenPlaying)
        {
            lastStepTime = Time.time;
        }
        else
        {
            base.Step(internalCall);
        }
    }

    protected override void endMoving()
    {
        base.endMoving();
        // The acceleration is reset only when the car stopped almost fully braked, below twice the
        // minimum (0.02 with the default 0.01). Otherwise a resumed move keeps its speed.
        if (currentDecelerationFactor < 2 * accelerationMinFactor)
        {
            currentAccelerationFactor = 0;
        }
    }

    private void OnTurnAroundFinished()
    {
        turnAroundTweenPlaying = false;
    }

    protected override void SwitchSpline(Spline s, bool force = false)
    {
        base.SwitchSpline(s, force);
        SetDecelerateDistance();
    }

    void OnMovingStarted()
    {
        SetDecelerateDistance();
        // Only a fresh start resets acceleration to 0; continuing moves keep it, and braking is
        // always reset.
        if (!wasMoving && !startedMoveFromEndMoving && proceedToTarget == null)
        {
            currentAccelerationFactor = 0;
        }
        currentDecelerationFactor = 1;
    }

    void SetDecelerateDistance()
    {
        // Braking applies only when the target lies on the current spline; otherwise -1 turns it
        // off.
        if (Target != null && Spline != null && Spline == Target.Spline)
        {
            targetDistance = Target.Distance;
        }
        else
        {
            targetDistance = -1;
        }
    }

    public void SetControllable()
    {
        playerControlled = true;
        GetComponent<RouteFinder>().stayOnScreen = true; // So the target is fine

        var characters = GameObject.FindGameObjectsWithTag("Character");
        foreach (var c in characters)
        {
            if (c != gameObject)
            {
                // Each other tagged character is set to rest, disabled, shown as a target marker,
                // untagged, moved to the Default layer and parented under this car's Visuals.
                c.GetComponent<Animator>().SetTrigger("rest");
                var character = c.GetComponent<Character>();
                character.enabled = false;
                character.ActivateTargetMarker();
                c.layer = LayerMask.NameToLayer("Default");
                c.tag = "Untagged";
                c.transform.SetParent(transform.Find("Visuals"));
            }
        }
        if (linearSpline != null)
        {
            linearSpline.SetActive(false);
        }
        gameObject.layer = LayerMask.NameToLayer("Character");

        // Controlled cars get a fixed speed of 20.
        speed = 20;

        // Awake and Start are called by hand to reinitialise the car, and the announcement then
        // lets listeners such as CameraTarget find the new mover.
        Awake();
        Start();
        GameController.Instance.AnnounceCharacterChanged();
    }
}
