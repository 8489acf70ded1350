/*
 * Sends the Character to a transform, a world point or a spline position through Character.MoveTo,
 * relaxing the navigator's screen limits for that call only. If the move is accepted it can block
 * walking and terraforming in the GameController until the character stops. After that it can
 * re-enable puzzle input and raise targetReached. The character is cached at Start and looked up
 * again by tag on each character change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityDebugger;

public class SendCharacterTo : MonoBehaviour {

    public Transform target;

    public bool disableMovement = true;
    public bool disableShaping = true;
    public bool enablePuzzleInputOnTargetReached = true;

    [Tooltip("Allow start or target points that are slightly out of screen")]
    public bool ignoreScreenLimit = true;

    [Tooltip("never stop until target reached")]
    public bool dontInterrupt;
    public bool showTargetMarker;

    [Tooltip("If the start or target point is far away from current camera view, set this to true as well")]
    public bool infiniteMaxScreenDistance;

    [Tooltip("if true dragging wont work if walking is disabled in gameController")]
    public bool heedGameControllerInput;

    public UnityEvent targetReached;

    Vector3 currentTargetPosition;
    Character character;


    void Start() {
        character = FindObjectOfType<Character>();

        SingletonBehavior<GameController>.Instance.characterChanged.AddListener(OnCharacterChanged);
    }

    public void Send() {
        SendTo(target.position);
    }
    public void SendTo(Transform altTarget) {
        SendTo(altTarget.position);
    }
    public void SendTo(SplineAligned position) {
        if (character == null) return;
        if (heedGameControllerInput && !SingletonBehavior<GameController>.Instance.AllowMovement) return;

        // Saved here and restored after MoveTo, so the relaxed limit applies to this call only.
        var stayOnScreen = character.navigator.stayOnScreen;

        if (ignoreScreenLimit) character.navigator.stayOnScreen = false;

        character.sentByPlayer = showTargetMarker;

        // Locks are taken only when MoveTo returns true; a refused move leaves the GameController
        // flags as they were.
        if (character.MoveTo(position, true)) {
            if (disableMovement) {
                character.stoppedMoving.AddListener(CharacterReachedTarget);
                SingletonBehavior<GameController>.Instance.AllowMovement = false;
            }

            if (disableShaping) {
                // This guard registers the listener once when both flags are set. With both flags
                // off nothing listens, so targetReached is not raised.
                if (!disableMovement) character.stoppedMoving.AddListener(CharacterReachedTarget);
                SingletonBehavior<GameController>.Instance.AllowTerraforming = false;
            }
        }

        character.dontInterrupt = dontInterrupt;
        if (ignoreScreenLimit) character.navigator.stayOnScreen = stayOnScreen;
    }
    void SendTo(Vector3 worldPoint) {
        if (character == null) return;
        if (heedGameControllerInput && !SingletonBehavior<GameController>.Instance.AllowMovement) return;
        if (Camera.main == null) {
            Debugger.LogWarning("Had to abort SendTo of " + this.GetPath() + " because there is no camera aroudn anymore.");
            return;
        }

        // This path projects the world point through the main camera and moves by screen position;
        // both Transform overloads end here.
        Vector2 screenPos = Camera.main.WorldToScreenPoint(worldPoint);

        var stayOnScreen = character.navigator.stayOnScreen;
        var maxScreenDistance = character.navigator.MaxScreenDistance;

        if (ignoreScreenLimit) character.navigator.stayOnScreen = false;
        // This also lifts the screen-distance cap. Both saved settings are put back below whether
        // or not they were changed.
        if (infiniteMaxScreenDistance) character.navigator.MaxScreenDistance = float.PositiveInfinity;

        character.sentByPlayer = showTargetMarker;

        if (character.MoveTo(screenPos, true)) {
            if (disableMovement) {
                character.stoppedMoving.AddListener(CharacterReachedTarget);
                SingletonBehavior<GameController>.Instance.AllowMovement = false;
            }

            if (disableShaping) {
                if (!disableMovement) character.stoppedMoving.AddListener(CharacterReachedTarget);
                SingletonBehavior<GameController>.Instance.AllowTerraforming = false;
            }
        }

        character.dontInterrupt = dontInterrupt;
        character.navigator.stayOnScreen = stayOnScreen;
        character.navigator.MaxScreenDistance = maxScreenDistance;
    }

    void CharacterReachedTarget() {
        // The null check lets this run after the GameController singleton is gone.
        if (SingletonBehavior<GameController>.Instance != null &&
            enablePuzzleInputOnTargetReached) {
            SingletonBehavior<GameController>.Instance.EnablePuzzleInput();
        }

        // Removing the listener makes each accepted send one-shot, so later stops do not raise
        // targetReached again.
        character.stoppedMoving.RemoveListener(CharacterReachedTarget);

        targetReached.Invoke();
    }
    void OnCharacterChanged() {
        character = GameObject.FindGameObjectWithTag("Character").GetComponent<Character>();
    }

}
