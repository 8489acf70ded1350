/*
 * A trigger volume that waits for an object with IMovement to enter and stop, or acts at once when
 * instantly is set. It then starts a camera move to one of two targets and, after a delay, walks
 * the character to the matching character target. The side is chosen by comparing the entry
 * position with the area's own position on x or on y. Entering any area raises a shared
 * GameController event that clears the pending intruder in every area, so only the area entered
 * last keeps one. When MoveCameraTo finishes, movedLeft or movedRight fires, but only in the area
 * that started the move.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;
using System.Reflection;

public class CameraTriggerArea : MonoBehaviour
{
    public bool horizontal = true;
    public bool mustStayInside = true;
    /// <summary>
    /// Seconds between a successful camera move start and MoveCharacterTo, which is scheduled by
    /// name with Invoke.
    /// </summary>
    public float moveCharacterDelay = 2f;
    public bool twoSided;
    public bool instantly;
    [FormerlySerializedAs("rightTarget")]
    public Transform toRightUpCameraTarget;
    [FormerlySerializedAs("leftTarget")]
    public Transform toLeftDownCameraTarget;
    [Button("DefaultCharacterTargets", "Set default character targets", BindingFlags.Instance | BindingFlags.Public)]
    public ButtonCallback defaultCharacterTargets;
    [FormerlySerializedAs("rightCharacterTarget")]
    public Transform toRightUpCharacterTarget;
    [FormerlySerializedAs("leftCharacterTarget")]
    public Transform toLeftDownCharacterTarget;

    public UnityEvent moveStarted;
    public UnityEvent movedRight;
    public UnityEvent movedLeft;

    protected MoveOnSpline characterMovement;
    protected Transform characterTarget;
    protected Transform lastTarget;
    /// <summary>
    /// The entered object waiting to be handled; null means nothing is pending.
    /// </summary>
    protected IMovement intruder;
    protected Collider intruderCollider;
    /// <summary>
    /// Captured on entry; Update uses it to choose the side.
    /// </summary>
    private Vector3 enterPosition;
    protected Camera cam;
    protected MoveCameraTo camMoveTo;
    /// <summary>
    /// Set only when this area's StartMove succeeded, so the shared finishEvent is handled only by
    /// the area that caused the move.
    /// </summary>
    protected bool hasTriggeredMove = false;


    protected virtual void Start()
    {
        intruder = null;
        GameController.Instance.cameraTriggerEntered.AddListener(OnCameraTriggerEntered);
        GameController.Instance.characterChanged.AddListener(OnCharacterChanged);

        characterMovement = GameObject.FindGameObjectWithTag("Character").GetComponent<MoveOnSpline>();
        cam = Camera.main;
        camMoveTo = cam.GetComponent<MoveCameraTo>();
        if (camMoveTo != null)
        {
            camMoveTo.finishEvent.AddListener(OnMoveFinished);
        }

        // Assigning a left/down camera target turns on two-sided mode whatever the inspector flag
        // says.
        if (toLeftDownCameraTarget != null)
        {
            twoSided = true;
        }
    }

    protected virtual void Update()
    {
        if (intruder != null && cam != null)
        {
            if (!intruder.moving || instantly)
            {
                // Right/up is the default. Left/down is picked when the entry point lies beyond
                // the area's centre on the positive side; for example, an area at x=10 entered at
                // x=12 picks the left/down targets.
                lastTarget = toRightUpCameraTarget;
                characterTarget = toRightUpCharacterTarget;
                if (twoSided)
                {
                    if ((horizontal && enterPosition.x > transform.position.x)
                        || (!horizontal && enterPosition.y > transform.position.y))
                    {
                        lastTarget = toLeftDownCameraTarget;
                        characterTarget = toLeftDownCharacterTarget;
                    }
                }
                // If the chosen target is missing, the intruder stays pending and the check
                // repeats every frame.
                if (lastTarget == null) return;
                MoveTo(lastTarget);
                // Clearing the intruder makes the move start only once per entry.
                intruder = null;
            }
            else if (!intruderCollider.enabled)
            {
                // If a paralax object is beeing destroyed, the movement is still running and the trigger is still active
                // even though the object's collider is already disabled.
                OnTriggerExit(intruderCollider);
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        // The event is raised first, which clears the intruder in all areas including this one;
        // the new intruder is recorded afterwards, so this order must stay.
        GameController.Instance.cameraTriggerEntered.Invoke();
        // The result is null when the collider has no IMovement, and Update then does nothing.
        intruder = other.GetComponent<IMovement>();
        intruderCollider = other;
        enterPosition = other.transform.position;
    }

    public void OnCameraTriggerEntered()
    {
        intruder = null;
    }

    void OnTriggerExit(Collider other)
    {
        // With mustStayInside off, leaving keeps the intruder pending, so the move still happens
        // once the object stops outside.
        if (mustStayInside && intruder == other.GetComponent<IMovement>())
        {
            intruder = null;
        }
    }

    protected virtual void MoveTo(Transform target)
    {
        if (camMoveTo != null && camMoveTo.StartMove(target))
        {
            hasTriggeredMove = true;
            moveStarted.Invoke();
            if (characterTarget != null)
            {
                // characterTarget is read when the delayed call fires, not when it is scheduled.
                Invoke("MoveCharacterTo", moveCharacterDelay);
            }
        }
    }

    protected virtual void MoveCharacterTo()
    {
        // stayOnScreen is switched off only for the MoveTo call and then restored to its previous
        // value.
        var screenStay = characterMovement.navigator.stayOnScreen;
        characterMovement.navigator.stayOnScreen = false;
        var spline = characterTarget.GetComponent<SplineAligned>();
        // A usable SplineAligned target is preferred; otherwise the target's screen point is
        // passed to MoveTo.
        if (spline != null && spline.isActiveAndEnabled && spline.Spline != null)
        {
            characterMovement.MoveTo(spline, true);
        }
        else
        {
            characterMovement.MoveTo(Camera.main.WorldToScreenPoint(characterTarget.position), true);
        }
        characterMovement.navigator.stayOnScreen = screenStay;
    }

    protected virtual void OnMoveFinished()
    {
        if (hasTriggeredMove)
        {
            // The left/down target is checked first, so if both fields hold the same transform,
            // movedLeft fires.
            if (lastTarget == toLeftDownCameraTarget)
            {
                movedLeft.Invoke();
            }
            else if (lastTarget == toRightUpCameraTarget)
            {
                movedRight.Invoke();
            }
            hasTriggeredMove = false;
        }
    }

    public void DefaultCharacterTargets()
    {
        // Looks for child objects by these exact names and leaves a field unchanged when its child
        // is missing.
        var t = transform.Find("Left Character Target");
        if (t != null)
        {
            toLeftDownCharacterTarget = t;
        }
        t = transform.Find("Right Character Target");
        if (t != null)
        {
            toRightUpCharacterTarget = t;
        }
    }

    #region Debugging

    public void OnDrawGizmosSelected()
    {
    }

    #endregion

    private void OnCharacterChanged()
    {
        characterMovement = GameObject.FindGameObjectWithTag("Character").GetComponent<MoveOnSpline>();
    }

}
