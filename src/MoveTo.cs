using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Tweens moveThisTransform (this transform unless set) to a target's position in Duration
/// seconds. startedEvent fires when a move starts, finishEvent when it has arrived.
/// </summary>
public class MoveTo : MonoBehaviour
{
    public UnityEvent finishEvent = new UnityEvent();
    public UnityEvent startedEvent = new UnityEvent();

    /// <summary>
    /// Where StartMove() goes; StartMove(Transform) sets it.
    /// </summary>
    public Transform target;
    public Transform moveThisTransform;

    [SerializeField]
    private float duration = 1f;

    public float Duration
    {
        get { return duration; }
        set { duration = value; }
    }

    public virtual bool isMoving { get; protected set; }

    private AbstractGoTween tween;

    protected virtual void Start()
    {
        if (moveThisTransform == null)
        {
            moveThisTransform = transform;
        }
    }

    public virtual bool StartMove()
    {
        return StartMove(target);
    }

    public virtual bool StartMove(Transform target)
    {
        if (target == null)
        {
            return false;
        }
        this.target = target;
        return StartMove(target.position);
    }

    /// <summary>
    /// Starts the tween to position; a move still running is dropped without finishing.
    /// </summary>
    public virtual bool StartMove(Vector3 position)
    {
        if (moveThisTransform == null)
        {
            moveThisTransform = transform;
        }
        if (tween != null)
        {
            tween.destroy();
        }

        isMoving = true;
        startedEvent.Invoke();

        tween = GetTween(position);
        tween.setOnCompleteHandler(delegate (AbstractGoTween finished) {
            tween = null;
            OnMoveFinished();
        });
        Go.addTween(tween);
        tween.play();
        return true;
    }

    /// <summary>
    /// The tween of moveThisTransform to position, not yet added to Go.
    /// </summary>
    protected virtual AbstractGoTween GetTween(Vector3 position)
    {
        return new GoTween(moveThisTransform, Duration, new GoTweenConfig().position(position, false));
    }

    protected void OnMoveFinished()
    {
        isMoving = false;
        finishEvent.Invoke();
    }
}
