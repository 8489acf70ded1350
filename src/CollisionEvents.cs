/*
 * Turns physics contact callbacks into UnityEvents, raised only when the other object passes the
 * tag filter and this component is active. Enter, stay and exit events are forwarded, but when
 * noCollisionDuration is positive the exit is held back by a coroutine, and a new contact during
 * that wait cancels it so neither enter nor exit is raised again. A separate collision event
 * reports contact strength, at most once per collisionTimeout and only at or above
 * collisionThreshold.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityDebugger;

[RequireComponent(typeof(Collider))]
public class CollisionEvents : MonoBehaviour
{
    [Tooltip("Send 'collision' event when colliding with at least this magnitude")]
    public float collisionThreshold;
    [Tooltip("The 'collision' event can only be sent at this maximal interval")]
    public float collisionTimeout;
    [Tooltip("only call OnExit if we keep without collision for specified duration. If collision happens during that time we won' call OnEnter or OnExit")]
    public float noCollisionDuration;
    [Tooltip("Whether or not to use the relavtive velocitied of the colliding objects, instead of the momentary impulse")]
    public bool useCollisionVelocity;

    [Tooltip("Sent when over 'collisionThreshold' and 'collisionTimeout' elapsed, sending magnitude")]
    public UnityEventFloat collision;

    [Tooltip("when this collider/rigidbody has begun touching another rigidbody/collider")]
    public UnityEventCollision onCollisionEnter;
    [Tooltip("when this collider/rigidbody is still touching another rigidbody/collider")]
    public UnityEventCollision onCollisionStay;
    [Tooltip("when this collider/rigidbody has stopped touching another rigidbody/collider")]
    public UnityEventCollision onCollisionExit;

    public float lastMagnitude
    {
        get;
        private set;
    }

    public string filterTag = string.Empty;
    Coroutine waitForExitRoutine;
    /// <summary>
    /// Fixed-time stamp before which no new strength report is sent; starts at zero, so the first
    /// qualifying contact reports at once.
    /// </summary>
    float nextCollisionTime;

    void Start ()
    {
        bool found = false;
        Collider[] foundColliders = GetComponents<Collider>();
        foreach(Collider c in foundColliders)
        {
            if (!c.isTrigger)
            {
                found = true;
                break;
            }
        }
        Debugger.Assert(found, "Can't find a non trigger collider");
        waitForExitRoutine = null;
	}
	
	void OnCollisionEnter(Collision collisionData)
    {
        if (Filter(collisionData.gameObject))
        {
            // A contact during the exit wait means the objects never really separated, so the
            // pending exit is dropped and no enter is raised.
            if (noCollisionDuration > 0f && waitForExitRoutine != null)
            {
                StopCoroutine(waitForExitRoutine);
                waitForExitRoutine = null;
                return;
            }

            onCollisionEnter.Invoke(collisionData);

            // While the timeout runs, lastMagnitude keeps its previous value; below the threshold
            // it is reset to zero.
            if (Time.fixedTime >= nextCollisionTime)
            {
                // E.g. threshold 2 and impulse magnitude 3 at fixedTime 1.0 with timeout 0.5: the
                // event fires with 3 and the next report is possible from 1.5.
                float magnitude = (useCollisionVelocity ? collisionData.relativeVelocity : collisionData.impulse).magnitude;
                if (magnitude >= collisionThreshold)
                {
                    lastMagnitude = magnitude;
                    nextCollisionTime = Time.fixedTime + collisionTimeout;
                    collision.Invoke(magnitude);
                }
                else
                {
                    lastMagnitude = 0f;
                }
            }
        }
    }

    void OnCollisionStay(Collision collisionData)
    {
        // Stay events are held back while an exit is pending.
        if (Filter(collisionData.gameObject) && waitForExitRoutine == null)
            onCollisionStay.Invoke(collisionData);
    }

    void OnCollisionExit(Collision collisionData)
    {
        if (Filter(collisionData.gameObject))
        {
            if(noCollisionDuration > 0f)
            {
                // A later exit replaces a pending one, so one exit follows the last contact.
                if (waitForExitRoutine != null) StopCoroutine(waitForExitRoutine);
                waitForExitRoutine = StartCoroutine(WaitForExit(collisionData));
            } else
            {
                ReallyExit(collisionData);
            }
        }
    }

    IEnumerator WaitForExit(Collision collisionData)
    {
        // E.g. duration 0.5 after an exit at 2.0 ends at 2.5; the do-while always waits at least
        // one fixed step.
        float endTime = Time.fixedTime + noCollisionDuration;
        do
        {
            yield return new WaitForFixedUpdate();
        }
        while (endTime > Time.fixedTime);

        ReallyExit(collisionData);
        waitForExitRoutine = null;
    }

    void ReallyExit(Collision collisionData)
    {
        onCollisionExit.Invoke(collisionData);
    }

    public bool Filter(GameObject gObject)
    {
        // An empty filterTag accepts any object.
        return isActiveAndEnabled && gameObject.activeInHierarchy &&
            (filterTag == string.Empty || gObject.CompareTag(filterTag));
    }

}
