/*
 * Animator state behaviour that calls the subclass's Set once per state entry, after a delay taken
 * from delayRange, with the parameter name hashed once at initialization. Entering resets the
 * trigger flag and sets the timeout, then checks it at once, so a zero delay fires on entry. Each
 * update polls the timeout, and exit can fire a pending Set.
 */
using UnityEngine;

public abstract class SetParameter : InitializedBehavior {

    public string name = string.Empty;
    public bool setOnExit = false;

    [SerializeField]
    private Vector2 delayRange = Vector2.zero;

    float timeout;
    bool hasTriggered;

    protected int parameterId { get; private set; }

    protected override void Initialize () {
        parameterId = Animator.StringToHash(name);
    }

    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        hasTriggered = false;
        // Equal endpoints give that fixed delay; otherwise a range such as (0.5, 2) yields a
        // random delay between them.
        float delay = delayRange[0] == delayRange[1] ? delayRange[0] : Random.Range(delayRange[0], delayRange[1]);
        timeout = Time.time + delay;
        CheckTimeout();
    }

    public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        CheckTimeout();
    }

    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        base.OnStateExit(animator, stateInfo, layerIndex);
        // With setOnExit, leaving before the timeout still runs Set, but never a second time.
        if(setOnExit && !hasTriggered) {
            Set();
        }
    }

    private void CheckTimeout () {
        if(!hasTriggered && Time.time >= timeout) {
            Set();
            hasTriggered = true;
        }
    }

    protected abstract void Set ();
}
