using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Walks along splines on a route of waypoints found by the RouteFinder beside it. Each frame it
/// moves MoveSpeed * time towards the next waypoint on its spline; at a switch point it changes to
/// the next waypoint's spline, either at once or, for a deep switch, in a two-leg tween arcing
/// over to the new spline. The route is a list of waypoints chained through Waypoint.next; pathNode
/// is the waypoint last passed, so pathNode.Next is where the mover is heading.
/// </summary>
[RequireComponent(typeof(RouteFinder))]
public class MoveOnSpline : StayOnSpline, IMovement
{
    /// <summary>
    /// Routes must start this close (in parameter) to where the mover is.
    /// </summary>
    const float routeStartTolerance = 0.001f;

    [Tooltip("World units per second")]
    public float speed = 2f;

    [Tooltip("Depth (z) of a switch: below [0] it happens at once, at [1] and more it takes longest")]
    public float[] smoothSwitchThresholds = { 0.5f, 10f };
    [Tooltip("Duration of a smooth switch at the lower and the upper threshold [s]")]
    public Vector2 smoothSwitchDurations = new Vector2(0.3f, 1f);
    [Tooltip("How high a smooth switch arcs at the upper threshold")]
    public float smoothSwitchHeight = 1f;
    public GoEaseType smoothSwitchEaseIn = GoEaseType.SineOut;
    public GoEaseType smoothSwitchEaseOut = GoEaseType.CubicIn;

    [Tooltip("Don't stop before the target is reached")]
    public bool dontInterrupt;

    public UnityEvent targetReached;
    public UnityEvent stoppedMoving;
    public UnityEvent startedMoving;
    public UnityEvent switched;
    public UnityEvent cantReach;

    [HideInInspector]
    public RouteFinder navigator;

    protected LinkedListNode<Waypoint> pathNode;

    /// <summary>
    /// Depth of the current switch, rounded.
    /// </summary>
    protected int currentDepth;
    protected float lastStepTime;
    /// <summary>
    /// Whether the mover was moving when the current movement started.
    /// </summary>
    protected bool wasMoving;
    /// <summary>
    /// True while endMoving runs because a new route replaces the current one.
    /// </summary>
    protected bool isInterrupting;
    /// <summary>
    /// Ends the movement once the switch in progress is done.
    /// </summary>
    protected bool endMovingAfterSwitch;
    protected Coroutine proceedToTarget;
    protected GoTweenChain smoothSwitchTween;

    LinkedList<Waypoint> route;
    /// <summary>
    /// A route given during a switch, started when the switch is done.
    /// </summary>
    LinkedList<Waypoint> routeAfterSwitch;
    Intersector currentIntersector;
    Vector3 ownOffset;
    int movementCount;
    bool stoppedByShaping;

    public bool moving { get; protected set; }

    public bool jumping { get; protected set; }

    public bool switching
    {
        get { return SmoothSwitchInProgress; }
    }

    public bool pause { get; set; }

    public virtual int direction { get; protected set; }

    public int orientation { get; protected set; }

    public float inclination
    {
        get
        {
            if (Spline == null)
                return 0f;

            Vector3 way = Spline.GetTangentToSpline(Parameter) * (direction < 0 ? -1f : 1f);
            return Mathf.Atan2(way.y, new Vector2(way.x, way.z).magnitude) * Mathf.Rad2Deg;
        }
    }

    public float jumpDistance { get; private set; }

    public float switchDistance { get; private set; }

    public float switchFactor { get; private set; }

    public UnityAction cantReachAction { get; set; }

    public UnityAction<Collider> blockedAction { get; set; }

    /// <summary>
    /// World units per second on the current spline.
    /// </summary>
    public virtual float MoveSpeed
    {
        get { return currentIntersector == null ? speed : speed * currentIntersector.SpeedFactor; }
    }

    protected virtual bool SmoothSwitchInProgress { get; set; }

    /// <summary>
    /// The end of the current or last route.
    /// </summary>
    public Waypoint Target
    {
        get { return route == null || route.Count == 0 ? null : route.Last.Value; }
    }

    /// <summary>
    /// Where a new route starts: the landing point while switching, else the current position.
    /// </summary>
    internal ISplinePosition RouteStart
    {
        get
        {
            if (Spline == null)
                return null;
            if (SmoothSwitchInProgress && pathNode != null && pathNode.Next != null)
                return pathNode.Next.Value;
            return new SplinePosition(Spline, Parameter);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        navigator = GetComponent<RouteFinder>();
    }

    protected override void Start()
    {
        base.Start();
        ownOffset = CurrentOffset;
        lastStepTime = Time.time;
        if (orientation == 0)
            orientation = transform.localScale.x < 0f ? -1 : 1;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (GameController.Instance != null)
        {
            GameController.Instance.shapingStarted.AddListener(OnShapingStarted);
            GameController.Instance.shapingDone.AddListener(OnShapingDone);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (GameController.Instance != null)
        {
            GameController.Instance.shapingStarted.RemoveListener(OnShapingStarted);
            GameController.Instance.shapingDone.RemoveListener(OnShapingDone);
        }

        // Coroutines end with the object, so a switch is finished at once and the movement ends.
        proceedToTarget = null;
        if (SmoothSwitchInProgress)
        {
            if (smoothSwitchTween != null)
                smoothSwitchTween.destroy();
            FinishSwitch(Spline, pathNode.Next.Value.Spline);
        }
        EndNow();
    }

    protected override void Update()
    {
        // While switching, the tween places the transform, so it isn't put back on the spline.
        if (!SmoothSwitchInProgress)
            base.Update();

        Step(true);
    }

    protected override void SwitchSpline(Spline s, bool force = false)
    {
        base.SwitchSpline(s, force);
        currentIntersector = s == null ? null : s.GetComponent<Intersector>();
    }

    void OnTriggerEnter(Collider other)
    {
        CheckCollider(other);
    }

    #region moving
    /// <summary>
    /// Searches a route to the spline position closest to a screen position and starts it.
    /// </summary>
    public bool MoveTo(Vector3 screenPosition, bool showFailure = false)
    {
        if (navigator == null)
            return false;

        navigator.SearchRoute(screenPosition);
        return StartRoute(navigator.Route, showFailure);
    }

    /// <summary>
    /// Searches a route to a spline position and starts it.
    /// </summary>
    public bool MoveTo(ISplinePosition target, bool showFailure = false)
    {
        if (navigator == null || target == null)
            return false;

        navigator.SearchRoute(target);
        return StartRoute(navigator.Route, showFailure);
    }

    /// <summary>
    /// Follows a route whose first waypoint is where the mover is. An invalid route is refused, and
    /// if its target can't be reached, cantReach is raised (with showFailure). A route given while
    /// moving replaces the current one; one given during a switch starts when the switch is done.
    /// </summary>
    public virtual bool startMoving(LinkedList<Waypoint> route, bool cloneRoute = true, bool showFailure = true)
    {
        if (!ValidRoute(route))
        {
            if (showFailure && UnreachableTarget(route))
                CantReach();
            return false;
        }

        route = Chain(route, cloneRoute);
        if (SmoothSwitchInProgress)
        {
            routeAfterSwitch = route;
            endMovingAfterSwitch = false;
            return true;
        }

        wasMoving = moving;
        if (moving)
        {
            isInterrupting = true;
            endMoving();
            isInterrupting = false;
        }

        this.route = route;
        pathNode = route.First;
        moving = true;
        movementCount++;
        if (!wasMoving)
            lastStepTime = Time.time;
        SetDirection(FirstDirection(route));

        startedMoving.Invoke();
        return true;
    }

    /// <summary>
    /// Moves to a target on the mover's spline or one reachable from it.
    /// </summary>
    public bool startMoving(SplineAligned target)
    {
        return MoveTo(target);
    }

    /// <summary>
    /// Stops, unless dontInterrupt is set. A switch in progress is finished first.
    /// </summary>
    public virtual void stop()
    {
        if (dontInterrupt)
            return;

        EndNow();
    }

    /// <summary>
    /// Moves on to the current target again, a frame later, when the splines have settled.
    /// </summary>
    public virtual void Proceed()
    {
        if (Target == null || !isActiveAndEnabled)
            return;

        if (proceedToTarget != null)
            StopCoroutine(proceedToTarget);
        proceedToTarget = StartCoroutine(ProceedToTarget());
    }

    IEnumerator ProceedToTarget()
    {
        yield return null;

        if (!moving && Target != null)
            MoveTo(Target);
        proceedToTarget = null;
    }

    /// <summary>
    /// Ends the movement and raises stoppedMoving.
    /// </summary>
    protected virtual void endMoving()
    {
        if (!moving)
            return;

        moving = false;
        jumping = false;
        stoppedMoving.Invoke();
    }

    public void Step()
    {
        Step(false);
    }

    /// <summary>
    /// Moves on by MoveSpeed times the time since the last step. Called from Update
    /// (internalCall) and by animation frames.
    /// </summary>
    protected virtual void Step(bool internalCall)
    {
        float deltaTime = Time.time - lastStepTime;
        lastStepTime = Time.time;
        if (!moving || pause || SmoothSwitchInProgress || pathNode == null || Spline == null)
            return;

        Advance(MoveSpeed * deltaTime);
    }

    void Advance(float distance)
    {
        while (moving && !SmoothSwitchInProgress && pathNode != null)
        {
            Waypoint current = pathNode.Value;
            if (current.IsTarget)
            {
                ReachTarget();
                return;
            }

            if (current.IsSwitchPoint)
            {
                StartSwitch();
                continue;
            }

            Waypoint next = pathNode.Next.Value;
            float goal = Spline.ConvertNormalizedParameterToDistance(next.Parameter);
            float way = goal - Distance;
            if (Mathf.Abs(way) > distance)
            {
                int sign = way > 0f ? 1 : -1;
                SetDirection(sign);
                Parameter = Spline.ConvertDistanceToNormalizedParameter(Distance + sign * distance);
                return;
            }

            distance -= Mathf.Abs(way);
            Parameter = next.Parameter;
            pathNode = pathNode.Next;
        }
    }

    void ReachTarget()
    {
        int count = movementCount;
        targetReached.Invoke();

        // A listener may have started the next movement already.
        if (count == movementCount)
            endMoving();
    }

    /// <summary>
    /// Ends now: at once, or once a switch in progress is done.
    /// </summary>
    void EndNow()
    {
        if (proceedToTarget != null)
        {
            StopCoroutine(proceedToTarget);
            proceedToTarget = null;
        }

        routeAfterSwitch = null;
        if (SmoothSwitchInProgress)
            endMovingAfterSwitch = true;
        else
            endMoving();
    }

    void SetDirection(int newDirection)
    {
        if (newDirection == 0)
            return;

        if (direction != newDirection)
            direction = newDirection;

        float x = Spline == null ? 0f : Spline.GetTangentToSpline(Parameter).x * newDirection;
        orientation = Mathf.Abs(x) > 0.0001f ? (x > 0f ? 1 : -1) : newDirection;
    }

    /// <summary>
    /// The direction of the first part of a route that leads somewhere on its spline.
    /// </summary>
    static int FirstDirection(LinkedList<Waypoint> route)
    {
        for (LinkedListNode<Waypoint> node = route.First; node != null && node.Next != null; node = node.Next)
        {
            if (node.Value.IsSwitchPoint)
                continue;

            int sign = System.Math.Sign(node.Next.Value.Parameter - node.Value.Parameter);
            if (sign != 0)
                return sign;
        }
        return 0;
    }

    /// <summary>
    /// The route's waypoints chained through next, copied first if clone is set.
    /// </summary>
    static LinkedList<Waypoint> Chain(LinkedList<Waypoint> route, bool clone)
    {
        LinkedList<Waypoint> result = route;
        if (clone)
        {
            result = new LinkedList<Waypoint>();
            foreach (Waypoint waypoint in route)
                result.AddLast(new Waypoint(waypoint));
        }

        for (LinkedListNode<Waypoint> node = result.First; node != null; node = node.Next)
            node.Value.next = node.Next == null ? null : node.Next.Value;
        return result;
    }

    bool StartRoute(LinkedList<Waypoint> route, bool showFailure)
    {
        bool valid = ValidRoute(route);
        bool started = startMoving(route ?? new LinkedList<Waypoint>(), false, showFailure);
        return started && valid && moving;
    }

    /// <summary>
    /// A route is valid when it starts where the mover is (where it lands, while switching).
    /// </summary>
    public bool ValidRoute(LinkedList<Waypoint> route)
    {
        ISplinePosition start = RouteStart;
        if (route == null || route.Count == 0 || start == null)
            return false;

        Waypoint first = route.First.Value;
        return first.Spline == start.Spline && Mathf.Abs(first.Parameter - start.Parameter) < routeStartTolerance;
    }

    /// <summary>
    /// True for a route that names a target but doesn't lead there from the mover (the route finder
    /// gives only the target then).
    /// </summary>
    public bool UnreachableTarget(LinkedList<Waypoint> route)
    {
        return route != null && route.Count > 0 && !ValidRoute(route);
    }

    void CantReach()
    {
        cantReach.Invoke();
        if (cantReachAction != null)
            cantReachAction();
    }
    #endregion

    #region switching
    void StartSwitch()
    {
        Waypoint current = pathNode.Value;
        Waypoint next = pathNode.Next.Value;

        float depth = current.Depth;
        currentDepth = Mathf.RoundToInt(depth);
        switchDistance = depth;
        switchFactor = SwitchFactorOf(depth);
        jumping = (current.intersection != null && current.intersection.jump) || (next.intersection != null && next.intersection.jump);
        if (jumping)
            jumpDistance = depth;

        DecideSmoothSwitch(false);
    }

    /// <summary>
    /// Switches to the next waypoint's spline: at once for a quick switch (shallow, or from or to a
    /// transitional spline), else smoothly.
    /// </summary>
    protected virtual void DecideSmoothSwitch(bool skipSmooth)
    {
        Spline currentSpline = Spline;
        Spline nextSpline = pathNode.Next.Value.Spline;

        if (!skipSmooth && SmoothSwitchDuration(currentDepth) > 0f && (jumping || !pathNode.Value.SwitchQuickly(smoothSwitchThresholds[0])))
            StartCoroutine(SmoothSwitch(currentSpline, nextSpline));
        else
            SetNextSpline(currentSpline, nextSpline);
    }

    /// <summary>
    /// Puts the mover on the next waypoint, on the new spline, with that spline's offset overwrite
    /// or its own offset.
    /// </summary>
    protected virtual void SetNextSpline(Spline oldSpline, Spline newSpline)
    {
        pathNode = pathNode.Next;
        SwitchSpline(newSpline);

        MoveOnSplineOffsetOverwrite overwrite = newSpline.GetComponent<MoveOnSplineOffsetOverwrite>();
        CurrentOffset = overwrite == null ? ownOffset : overwrite.offset;
        Parameter = pathNode.Value.Parameter;
        jumping = false;

        switched.Invoke();
    }

    /// <summary>
    /// Tweens over to the next spline, then changes to it.
    /// </summary>
    protected IEnumerator SmoothSwitch(Spline fromSpline, Spline toSpline)
    {
        SmoothSwitchInProgress = true;
        StartSwitchTween();

        while (smoothSwitchTween != null && smoothSwitchTween.state != GoTweenState.Complete && smoothSwitchTween.state != GoTweenState.Destroyed)
            yield return null;

        FinishSwitch(fromSpline, toSpline);
    }

    void FinishSwitch(Spline fromSpline, Spline toSpline)
    {
        smoothSwitchTween = null;
        SetNextSpline(fromSpline, toSpline);
        SmoothSwitchInProgress = false;
        lastStepTime = Time.time;

        if (routeAfterSwitch != null)
        {
            LinkedList<Waypoint> next = routeAfterSwitch;
            routeAfterSwitch = null;
            startMoving(next, false, false);
        }
        else if (endMovingAfterSwitch)
        {
            endMovingAfterSwitch = false;
            endMoving();
        }
    }

    /// <summary>
    /// Starts smoothSwitchTween: up to the middle, raised by the jump height, then down onto the
    /// next waypoint.
    /// </summary>
    public virtual void StartSwitchTween()
    {
        if (!SmoothSwitchInProgress)
            return;

        Waypoint nextWaypoint = pathNode.Next.Value;
        MoveOnSplineOffsetOverwrite overwrite = nextWaypoint.Spline.GetComponent<MoveOnSplineOffsetOverwrite>();
        Vector3 targetOffset = overwrite == null ? ownOffset : overwrite.offset;
        Vector3 targetPosition = nextWaypoint.Spline.GetPositionOnSpline(nextWaypoint.Parameter) + targetOffset;
        Vector3 targetMovement = targetPosition - transform.position;
        Vector3 middlePosition = transform.position + targetMovement / 2f;
        middlePosition.y += SmoothSwitchJumpHeight(targetMovement.z);

        float singleDuration = SmoothSwitchDuration(targetMovement.z) / 2f;
        smoothSwitchTween = new GoTweenChain();
        smoothSwitchTween.append(Go.to(transform, singleDuration, new GoTweenConfig().position(middlePosition).setEaseType(smoothSwitchEaseIn)));
        smoothSwitchTween.append(Go.to(transform, singleDuration, new GoTweenConfig().position(targetPosition).setEaseType(smoothSwitchEaseOut)));
        lastStepTime = Time.time;
    }

    /// <summary>
    /// 0 below the lower threshold, then from the shortest to the longest duration at the upper one.
    /// </summary>
    public float SmoothSwitchDuration(float depth)
    {
        if (Mathf.Abs(depth) < smoothSwitchThresholds[0])
            return 0f;

        return Mathf.Lerp(smoothSwitchDurations.x, smoothSwitchDurations.y, SwitchFactorOf(depth));
    }

    public float SmoothSwitchJumpHeight(float depth)
    {
        return smoothSwitchHeight * Mathf.Lerp(0.5f, 1f, SwitchFactorOf(depth));
    }

    float SwitchFactorOf(float depth)
    {
        if (smoothSwitchThresholds.Length < 2)
            return 1f;

        return Mathf.InverseLerp(smoothSwitchThresholds[0], smoothSwitchThresholds[1], Mathf.Abs(depth));
    }
    #endregion

    #region blocking
    /// <summary>
    /// Whether this mover keeps a spline from being shaped: the one it moves on and, while
    /// switching, the one it switches to (only that one with checkOnlyNewIfSwitching).
    /// </summary>
    public virtual bool IsBlocking(Spline spline, bool checkOnlyNewIfSwitching = false)
    {
        if (spline == null)
            return false;

        if (SmoothSwitchInProgress && pathNode != null && pathNode.Next != null)
            return spline == pathNode.Next.Value.Spline || (!checkOnlyNewIfSwitching && spline == Spline);

        return moving && spline == Spline;
    }

    /// <summary>
    /// Stops the movement when the collider blocks the way: something immovable, or another mover
    /// on this spline, ahead on screen in the direction of travel. blockedAction is told.
    /// </summary>
    public void CheckCollider(Collider collider)
    {
        if (collider == null || !moving || collider.gameObject == gameObject)
            return;

        MoveOnSpline other = collider.GetComponent<MoveOnSpline>();
        if (!collider.CompareTag("Immovable") && (other == null || other.Spline != Spline))
            return;

        float side = collider.transform.position.x - transform.position.x;
        if (side * orientation < 0f)
            return;

        if (blockedAction != null)
            blockedAction(collider);
        EndNow();
    }
    #endregion

    #region shaping
    void OnShapingStarted()
    {
        if (moving && !dontInterrupt)
        {
            stoppedByShaping = true;
            stop();
        }
    }

    void OnShapingDone()
    {
        if (stoppedByShaping)
        {
            stoppedByShaping = false;
            Proceed();
        }
    }
    #endregion
}
