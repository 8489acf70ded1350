/*
 * Holds at most one MoveOnSpline that entered this trigger. When that object reaches its target,
 * the trigger asks the camera's LookAtOtherSide to transition to the other road.
 */
using UnityEngine;
using UnityDebugger;

public class TwosidedTrigger : MonoBehaviour {
    public Twosided other;

    LookAtOtherSide lookAtOtherSide;

    MoveOnSpline _triggerer;

    MoveOnSpline Triggerer {
        get { return _triggerer; }
        // The setter moves the targetReached subscription, so assigning null is how the listener
        // is removed.
        set {
            if(_triggerer != null)
                _triggerer.targetReached.RemoveListener(StartTransition);
            if(value != null)
                value.targetReached.AddListener(StartTransition);
            _triggerer = value;
        }
    }

    void Start() {
        lookAtOtherSide = Camera.main.GetComponent<LookAtOtherSide>();
    }
    void OnDisable() {
        if(Triggerer != null)
            Triggerer = null;
    }

    void OnTriggerEnter(Collider collider) {
        // Unity sends trigger messages to disabled components too, hence the enabled check.
        if(!enabled || other == null)
            return;
        if(Triggerer == null)
            Triggerer = collider.GetComponent<MoveOnSpline>();
        else
            UnityDebugger.Debugger.LogWarning("Can't handle more than one object at a time!", this);
    }

    void OnTriggerExit(Collider other) {
        if(Triggerer != null && Triggerer.gameObject == other.gameObject)
            Triggerer = null;
    }

    void StartTransition() {
        // With this object's collider disabled, the triggerer is dropped without a transition.
        if(!GetComponent<Collider>().enabled) {
            Triggerer = null;
            return;
        }
        if(lookAtOtherSide != null) {
            Triggerer = null;
            lookAtOtherSide.StartTransition(other);
        }
    }
}
