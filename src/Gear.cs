using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Turns this object's rotation around z into a transmission: one full turn (360 degrees)
/// counter-clockwise adds ratio, clockwise subtracts it. The transmission stays within limits: a
/// turn past a limit is turned back (the body's spin stopped) and atLimit fires; leavingLimit fires
/// once it turns away again. Measured every fixed step, after the physics of the previous step.
/// </summary>
public class Gear : MonoBehaviour
{
    public float ratio = 1f;

    [Tooltip("lowest and highest transmission")]
    public Vector2 limits = new Vector2(float.NegativeInfinity, float.PositiveInfinity);

    public UnityEvent atLimit = new UnityEvent();
    public UnityEvent leavingLimit = new UnityEvent();

    /// <summary>
    /// Whether the gear turned during the last fixed step.
    /// </summary>
    public bool moving { get; private set; }

    public float transmission { get; private set; }

    private float lastAngle;
    private bool isAtLimit;
    private Rigidbody body;

    void Start()
    {
        body = GetComponent<Rigidbody>();
        lastAngle = transform.eulerAngles.z;
    }

    void FixedUpdate()
    {
        float angle = transform.eulerAngles.z;
        float turned = Mathf.DeltaAngle(lastAngle, angle);
        float newTransmission = transmission + turned / 360f * ratio;

        float clamped = Mathf.Clamp(newTransmission, limits.x, limits.y);
        if (clamped != newTransmission && ratio != 0f)
        {
            // Turn back by the part beyond the limit.
            float back = (newTransmission - clamped) / ratio * 360f;
            angle -= back;
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, angle);
            if (body != null)
            {
                body.angularVelocity = Vector3.zero;
            }
            turned -= back;
        }

        moving = Mathf.Abs(turned) > 0.001f;
        transmission = clamped;
        lastAngle = angle;

        bool limited = transmission <= limits.x || transmission >= limits.y;
        if (limited && !isAtLimit)
        {
            isAtLimit = true;
            atLimit.Invoke();
        }
        else if (!limited && isAtLimit)
        {
            isAtLimit = false;
            leavingLimit.Invoke();
        }
    }
}
