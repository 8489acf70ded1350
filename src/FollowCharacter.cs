/*
 * Makes this object trail a Character along the Character's spline, holding
 * stopDistanceToCharacter behind it. OnEnable subscribes to the Character's and the
 * GameController's events, and OnDisable unsubscribes from them. While the Character moves, a
 * coroutine re-targets the mover about three times a second. When movement stops, or when shaping
 * is done, the mover is sent once to the spot behind the Character. When the Character starts
 * moving, following resumes after startDelay.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MoveOnSpline))]
public class FollowCharacter : MonoBehaviour
{
    public float startDelay = 2f;
    public float stopDistanceToCharacter = 2f;
    public bool disableOnStart = true;

    private RouteFinder navigator;
    private MoveOnSpline mover;
    private Character character;
    private GameController controller;
    private Coroutine keepBehindCharacterRoutine;

    void Start()
    {
        mover = GetComponent<MoveOnSpline>();
        navigator = GetComponent<RouteFinder>();
        character = FindObjectOfType<Character>();
        controller = FindObjectOfType<GameController>();

        if (disableOnStart)
        {
            enabled = false;
        }
        else
        {
            // OnEnable runs before Start, while character is still null, so it returns without
            // subscribing; it is called again here once the references are cached. Disabling in
            // the other branch triggers OnDisable, whose RemoveListener calls find nothing to
            // remove.
            OnEnable();
        }
    }

    void Update()
    {
    }

    void OnEnable()
    {
        if (character == null)
        {
            return;
        }

        controller.shapingStarted.AddListener(mover.stop);
        controller.shapingDone.AddListener(MoveBehindCharacter);
        character.startedMoving.AddListener(OnCharacterMoveStarted);
        character.stoppedMoving.AddListener(OnCharacterMoveStopped);
        character.targetReached.AddListener(OnCharacterTargetReached);

        keepBehindCharacterRoutine = StartCoroutine(KeepBehindCharacter());
    }

    void OnDisable()
    {
        // The coroutine handle is stopped before the character check, so the loop also ends when
        // no Character was found.
        if (keepBehindCharacterRoutine != null)
        {
            StopCoroutine(keepBehindCharacterRoutine);
        }

        if (character == null)
        {
            return;
        }

        controller.shapingStarted.RemoveListener(mover.stop);
        controller.shapingDone.RemoveListener(MoveBehindCharacter);
        character.startedMoving.RemoveListener(OnCharacterMoveStarted);
        character.stoppedMoving.RemoveListener(OnCharacterMoveStopped);
        character.targetReached.RemoveListener(OnCharacterTargetReached);
    }

    void OnCharacterMoveStarted()
    {
        // The delay goes through Invoke by method name, so renaming StartFollowing silently breaks
        // this call.
        Invoke("StartFollowing", startDelay);
    }

    void StartFollowing()
    {
        // Moving or enabled may have changed during the delay, so both are checked again before
        // the loop restarts.
        if (!character.moving || !enabled)
        {
            return;
        }

        keepBehindCharacterRoutine = StartCoroutine(KeepBehindCharacter());
    }

    void MoveBehindCharacter()
    {
        // The offset is applied in distance along the spline rather than in the normalized
        // parameter, so the gap stays the same length on uneven splines. For example, with the
        // Character at distance 10, a positive orientation and a stop distance of 2, the target is
        // distance 8.
        float charDist = character.Spline.ConvertNormalizedParameterToDistance(character.Parameter);

        if (character.orientation > 0)
            charDist -= stopDistanceToCharacter;
        else
            charDist += stopDistanceToCharacter;

        float normCharDist = character.Spline.ConvertDistanceToNormalizedParameter(charDist);

        mover.MoveTo(new SplinePosition(character.Spline, normCharDist), true);
    }

    void OnCharacterMoveStopped()
    {
        if (keepBehindCharacterRoutine != null)
        {
            StopCoroutine(keepBehindCharacterRoutine);
        }

        MoveBehindCharacter();
    }

    void OnCharacterTargetReached()
    {
    }

    IEnumerator KeepBehindCharacter()
    {
        while (character.moving)
        {
            MoveBehindCharacter();

            yield return new WaitForSeconds(0.33f);
        }

        // One last move after the loop ends puts the follower at the Character's final resting
        // spot.
        MoveBehindCharacter();
    }
}
