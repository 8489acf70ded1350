/*
 * Polls the required Rigidbody each frame and fires wokeUp or fellAsleep only when its sleep state
 * changes, which is tracked in wasAwake.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody))]
public class SleepEvents : MonoBehaviour
{
    public UnityEvent fellAsleep;
    public UnityEvent wokeUp;
    Rigidbody body;
    bool wasAwake;

    void Start()
    {
        body = GetComponent<Rigidbody>();
        // Starting as asleep means a body that is awake fires wokeUp on the first Update.
        wasAwake = false;
    }

    void Update()
    {
        if (body.IsSleeping())
        {
            if (wasAwake)
            {
                fellAsleep.Invoke();
                wasAwake = false;
            }
        }
        else if (!wasAwake)
        {
            wokeUp.Invoke();
            wasAwake = true;
        }
    }
}
