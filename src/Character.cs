using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityDebugger;
using UnityEngine.Events;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class Character : MoveOnSpline
{
    public Platform.PlatformThresholds thresholds;
    [NonSerialized] public bool sentByPlayer;    // wether or not the player sent the character to its destination

    protected bool startedMoveFromEndMoving;

    SplineAligned targetMarker;
    LinkedList<Waypoint> routeAfterSwitch = null;
    BoxCollider collider;

    SplineAligned switchCollider;

    protected override bool SmoothSwitchInProgress { set { base.SmoothSwitchInProgress = value; collider.enabled = !value; if(!collider.enabled) colliderDisabled.Invoke(); switchCollider.gameObject.SetActive(value);
                                                     if(value) switchCollider.Set(pathNode.Next.Value); } }
    BlockSplines currentBlockSplines;
    public UnityEvent colliderDisabled;
    protected override void Start()
    {
        base.Start();

        GameObject targetMarkerObject = GameObject.FindGameObjectWithTag("TargetPos");
        if (targetMarkerObject != null)
        {
            targetMarker = targetMarkerObject.GetComponent<SplineAligned>();
        }
        MarkTarget(null);

        collider = GetComponent<BoxCollider>();
        CreateSwitchCollider();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (InputManager.Instance != null)
        {
            SubscribeInput(false);
        }
        if (GameController.Instance != null)
        {
            GameController.Instance.pauseChanged.RemoveListener(OnPaused);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SubscribeInput(true);
        GameController.Instance.pauseChanged.AddListener(OnPaused);
        GameController.Instance.AnnounceShaping();
        GameController.Instance.AnnounceShapingDone();
    }

    private void OnPaused(bool paused)
    {
        SubscribeInput(!paused);
    }

    private void SubscribeInput(bool subscribe)
    {
        if (subscribe)
        {
            InputManager.Instance.OnPointerUp += OnPointerUp;
        }
        else
        {
            InputManager.Instance.OnPointerUp -= OnPointerUp;
        }
    }

    void CreateSwitchCollider()
    {
        GameObject switchColliderHolder = new GameObject("Character Switch Collider");
        switchColliderHolder.tag = "Character";
        switchColliderHolder.layer = LayerMask.NameToLayer("Character Switch");
        Component newCollider = switchColliderHolder.AddComponent(collider.GetType());
        newCollider.CloneValues<Component>(collider);
        Rigidbody rigidbody = switchColliderHolder.AddComponent<Rigidbody>();
        rigidbody.useGravity = false;
        rigidbody.isKinematic = true;

        switchCollider = switchColliderHolder.AddComponent<SplineAligned>().CloneValues(this);
        switchColliderHolder.AddComponent<ObjectStateEvent>().onStart.AddListener(DeactivateSwitchCollider);
    }

    void DeactivateSwitchCollider()
    {
        switchCollider.gameObject.SetActive(false);
    }

    // Update is called once per frame
    protected override void Update ()
    {
        sentByPlayer = false;
        base.Update();
    }
    
    protected virtual void OnPointerUp(PointerData pointerData)
    {
        Platform.InputThresholds.Values inputTresholds = thresholds.input[pointerData.id];
        if (pointerData.dragTime < inputTresholds.tapTimeout)
        {
            // Tap Mechanic (only valid if tap was short enough)
            // Factor reduces the touch range, based on the duration of the gesture (= touch, progressively for in between longer than a tap, shorter than a touch-hold)
            float timeFactor = pointerData.dragTime / inputTresholds.tapTimeout;
            float timeTapThresholdFactor = inputTresholds.timeToDistanceFactorMapping.Map(timeFactor);
            float timeTapThreshold = UnityEngine.EventSystems.EventSystem.current.pixelDragThreshold * timeTapThresholdFactor;
            // validate duration and shift, then send character
            bool validTapShift = pointerData.dragVector.sqrMagnitude < timeTapThreshold * timeTapThreshold;

            // cancel if input was on transitional spline or over some other element handling pointer up
            if (validTapShift && !Spline.GetComponent<Intersector>().transitional && !GameController.Instance.CanInteract(pointerData.position))
            {
                lastCursorPosition = pointerData.startPosition;
                if(!checkingMoveTarget)
                    StartCoroutine(CheckMoveTarget(pointerData.id));
            }
        }
    }

    Vector2 lastCursorPosition;
    bool checkingMoveTarget = false;
    /// <summary>
    /// checking movetarget must be done in a coroutine to give gamecontroller the opportunity to disbale movement
    /// therefore we can't just skip this function in case of being still in this coroutine
    /// </summary>
    IEnumerator CheckMoveTarget(int pointerId)
    {
        checkingMoveTarget = true;
        if(GameController.Instance.AllowMovement == false)
        {
            yield return null;
        }
        if (GameController.Instance.AllowMovement)
        {
            sentByPlayer = true;
            MoveTo(lastCursorPosition, true);
            Platform.Android.RumbleController.StartRumble(Platform.RumblePattern.TargetMarker, pointerId);
        }
        checkingMoveTarget = false;
    }

    public override bool startMoving(LinkedList<Waypoint> route, bool cloneRoute = true, bool showFailure = true)
    {
        Waypoint firstWaypoint;
        bool successfull = true;
        if (SmoothSwitchInProgress)
        {
            // start moving once route completed after spline switch
            successfull = ValidRoute(route);
            routeAfterSwitch = successfull ? new LinkedList<Waypoint>(route) : null;
            if (showFailure && UnreachableTarget(route))
            {
                cantReach.Invoke();
            }
            endMovingAfterSwitch = true;
        }
        else if (base.startMoving(route, cloneRoute, showFailure))
        {
            routeAfterSwitch = null;
            firstWaypoint = route.First.Value;
            // check wether we are actually blocked
            Vector3 behindOfCharacterOnSpline = firstWaypoint.Spline.GetTangentToSpline(firstWaypoint.Parameter) * (float)firstWaypoint.Direction;
            RaycastHit hit;
            if (Physics.Raycast(firstWaypoint.Position, behindOfCharacterOnSpline, out hit, 1.5f, LayerMask.GetMask("Dynamic", "Static", "Sheep")) && hit.collider.CompareTag("Immovable"))
            {
                CheckCollider(hit.collider);
                successfull = false;
                // make sure we are also removed from the spline we were moving on
                MoveOnSpline m = hit.collider.GetComponent<MoveOnSpline>();
                if(m != null)
                    m.CheckCollider(collider);
            }
        }
        else
        {
            successfull = false;
        }
        MarkTarget((sentByPlayer && route.Last != null) ? route.Last.Value : null, successfull);
        return true;
    }

    void MarkTarget(ISplinePosition splinePosition, bool success = true)
    {
        if (targetMarker == null)
            return;

        if (splinePosition != null)
        {
            // if we set a new target, deactivate the old one, so that there won't be two ongoing marker animations
            if (targetMarker.gameObject.activeSelf && !targetMarker.Compare(splinePosition))
            {
                targetMarker.gameObject.SetActive(false);
            }
            GameObject positiveMarker = targetMarker.transform.GetChild(0).gameObject;
            GameObject negativeMarker = targetMarker.transform.GetChild(1).gameObject;
            positiveMarker.SetActive(success);
            negativeMarker.SetActive(!success);

            targetMarker.Set(splinePosition);
            targetMarker.gameObject.SetActive(true);
        } else
        {
            targetMarker.gameObject.SetActive(false);
        }
    }

    public override void Proceed()
    {
        base.Proceed();
    }

    protected override void endMoving()
    {
        base.endMoving();

        // continue movement after spline switch if new target was set in between
        if(routeAfterSwitch != null)
        {
            sentByPlayer = true;
            startedMoveFromEndMoving = true;
            MoveTo(routeAfterSwitch.Last.Value);
            startedMoveFromEndMoving = false;
        }
        else if(!isInterrupting)
        {
            MarkTarget(null);
        }
    }

    public void StopInstantly()
    {
        dontInterrupt = false;
        stop();
    }

    protected override void SwitchSpline(Spline s, bool force = false)
    {
        currentBlockSplines = (s == null) ? null : s.GetComponent<BlockSplines>();

        base.SwitchSpline(s, force);
    }

    public override bool IsBlocking(Spline spline, bool checkOnlyNewIfSwitching = false)
    {
        if (base.IsBlocking(spline, checkOnlyNewIfSwitching))
            return true;

        return currentBlockSplines != null && currentBlockSplines.IsBlocked(spline);
    }

    Vector2 normalizeMousePos(Vector2 mousePos)
    {
        // Normalize mouse pos
        mousePos.x /= Screen.width;
        mousePos.y /= Screen.height;

        return mousePos;
    }

    public void ActivateTargetMarker()
    {
        if (targetMarker != null)
        {
            targetMarker.gameObject.SetActive(true);
        }
    }
}
