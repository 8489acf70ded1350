/*
 * Finds the box colliders on the Left Intersection and Right Intersection children at start. When
 * told the intersections were updated, it re-enables whichever of them exist. A child that is
 * missing, or that has no BoxCollider, leaves its trigger null, and that side is then skipped.
 */
using UnityEngine;

public class Twosided : MonoBehaviour {
    public BoxCollider leftTrigger {get; private set;}
    public BoxCollider rightTrigger {get; private set;}
    public bool front = true;

    void Start() {
        Transform child = transform.Find("Left Intersection");
        leftTrigger = child == null ? null : child.GetComponent<BoxCollider>();
        child = transform.Find("Right Intersection");
        rightTrigger = child == null ? null : child.GetComponent<BoxCollider>();
    }

    public void IntersectionsUpdated() {
        // A disabled component leaves the triggers as they are. So do calls made before Start,
        // because both triggers are still null then.
        if (!enabled) {
            return;
        }
        if (leftTrigger != null) {
            leftTrigger.enabled = true;
        }
        if (rightTrigger != null) {
            rightTrigger.enabled = true;
        }
    }
}
