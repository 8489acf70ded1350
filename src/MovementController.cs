/*
 * Drives an Animator from the state of an IMovement component on the same object, copying its
 * moving, jumping, switching, turn and inclination values into animator parameters each frame. The
 * movement reports unreachable targets and blocking colliders through callbacks set in Start,
 * which fire the cant reach trigger or set the blocked parameters. Facing is kept either through
 * the sprite's flipX or through the sign of the transform's x scale. Animation events call
 * AdjustFlip to apply a turn and set FrameIndex to advance the movement in step with the clip.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityDebugger;

public class MovementController : MonoBehaviour {
    private static int movingID = Animator.StringToHash("moving");
    private static int switchID = Animator.StringToHash("switch");
    private static int switchingID = Animator.StringToHash("switching");
    private static int switchDirectionID = Animator.StringToHash("switch direction");
    private static int switchFactorID = Animator.StringToHash("switch factor");
    private static int jumpID = Animator.StringToHash("jump");
    private static int jumpingID = Animator.StringToHash("jumping");
    private static int jumpDirectionID = Animator.StringToHash("jump direction");
    private static int turnID = Animator.StringToHash("turn");
    private static int inclinationID = Animator.StringToHash("inclination");
    private static int cantReachID = Animator.StringToHash("cant reach");
    private static int blockedID = Animator.StringToHash("blocked");
    private static int blockDirectionID = Animator.StringToHash("block direction");

    public Animator animator;
    public string startState;
    public SpriteRenderer sprite;

    public bool flipViaSprite = true;
    public float switchFactorThreshold = 0.5f;
    public bool useInclination = true;
    public Vector2 downUpThresholds = new Vector2(-30, 30);

    public bool triggerCantReach;

    public UnityEvent standingUpFinished;
    public UnityEvent sitDownFinished;
    public UnityEvent switchFinished;
    public UnityEvent landFinished;

    private IMovement movement;
    /// <summary>
    /// Sign of the x scale at start, so scale-based facing is measured relative to the object's
    /// authored orientation.
    /// </summary>
    private float scaleFactorX;

    void Start() {
        if (startState.Length > 0) {
            animator.Play(startState);
        }

        movement = GetComponent<IMovement>();
        if (movement != null) {
            movement.cantReachAction = CantReach;
            movement.blockedAction = Blocked;
        }

        // Without a sprite, facing falls back to the x scale instead of failing on every flip.
        if (flipViaSprite && sprite == null) {
            Debugger.LogWarning("If you want to flipViaSprite, you have to set a sprite!", this);
            flipViaSprite = false;
        }
        //-1 if the object is flipped, otherwise 1
        scaleFactorX = Mathf.Sign(transform.localScale.x);
    }

    void Update() {
        if (movement != null) {
            // Read before the bools below are overwritten, so the trigger fires only on the frame
            // movement.jumping turns true while the animator still holds false; switching works
            // the same way.
            var jump = !animator.GetBool(jumpingID) && movement.jumping;
            var switching = !animator.GetBool(switchingID) && movement.switching;

            // True when movement has a direction but the facing shown does not yet match
            // movement.orientation.
            animator.SetBool(turnID, movement.direction != 0
                && movement.orientation != FlipDirection);

            animator.SetBool(switchingID, movement.switching);
            animator.SetBool(movingID, movement.moving);
            animator.SetBool(jumpingID, movement.jumping);

            if (jump) {
                animator.SetTrigger(jumpID);
                animator.SetFloat(jumpDirectionID, movement.jumpDistance);
            }

            if (switching) {
                animator.SetTrigger(switchID);
                animator.SetFloat(switchDirectionID, movement.switchDistance);
                // Collapses the factor to 0 or 1: with the default 0.5 threshold, 0.3 gives 0 and
                // 0.5 gives 1.
                animator.SetFloat(switchFactorID, movement.switchFactor < switchFactorThreshold ? 0 : 1);
            }

            if (useInclination) {
                var inclination = useInclination ? movement.inclination : 0f;
                // With the default thresholds (-30, 30), -45 gives -1, 10 gives 0 and 30 gives 1.
                var inclinationInt = inclination <= downUpThresholds[0]
                    ? -1 : inclination >= downUpThresholds[1] ? 1 : 0;

                animator.SetFloat(inclinationID, inclinationInt);
            }
        }
    }

    void CantReach() {
        if (triggerCantReach) {
            animator.SetTrigger(cantReachID);
        }
    }

    void Blocked(Collider collider) {
        // Side of the collider, -1 for left and 1 for right, multiplied by orientation so it is
        // relative to facing: a collider on the left with orientation -1 gives 1.
        var direction = collider.transform.position.x < transform.position.x ? -1f : 1f;
        direction *= movement.orientation;

        animator.SetFloat(blockDirectionID, direction);
        animator.SetBool(blockedID, true);
    }

    // public methods for animation events (turn)
    public int AdjustFlip() {
        int orientation = movement.orientation;
        AdjustFlip(orientation);
        return orientation;
    }

    public void AdjustFlip(int orientation) {
        FlipDirection = orientation;
    }

    #region Properties
    /// <summary>
    /// The assigned value is ignored; each assignment calls movement.Step once.
    /// </summary>
    public int FrameIndex {
        set {
            if (movement != null) {
                movement.Step();
            }
        }
    }

    int FlipDirection {
        get {
            if (flipViaSprite) {
                return sprite.flipX ? -1 : 1;
            } else {
                // Relative to the start sign: an object that began with scale x -2 and still has
                // -2 reports 1.
                return (int)Mathf.Sign(transform.localScale.x * scaleFactorX);
            }
        }
        set {
            // Zero leaves the facing unchanged.
            if (value != 0) {
                if (flipViaSprite) {
                    sprite.flipX = value < 0;
                } else {
                    var scale = transform.localScale;
                    //reset flip
                    scale.x = Mathf.Abs(scale.x) * scaleFactorX;
                    //adjust flip
                    scale.x *= Mathf.Sign(value);
                    transform.localScale = scale;
                }
            }
        }
    }
    #endregion
}
