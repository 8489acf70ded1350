/*
 * Sets this object's tag to newTag when the set subscription fires, and back to the tag read at
 * Start when the reset one fires.
 */
using UnityEngine;

public class SetTag : MonoBehaviour {

    public string newTag;

    public Subscription setOnEvent;
    public Subscription resetOnEvent;

    string initialTag;

    void Start() {
        initialTag = tag;

        setOnEvent.Action = SetNewTag;
        resetOnEvent.Action = ResetTag;
    }

    public void SetNewTag() {
        tag = newTag;
    }
    public void ResetTag() {
        tag = initialTag;
    }

}
