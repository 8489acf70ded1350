/*
 * Moves this object to follow a target, either by setting its transform every frame or, when it
 * has a non-kinematic Rigidbody, by pushing it with forces in FixedUpdate. The goal point is the
 * target's position plus an offset and an optional velocity-based look-ahead, with an optional
 * fixed z. Assigning Target (OnEnable does this too) captures the current offset and starts the
 * move-to timer.
 */
using UnityEngine;

public class Follow : MonoBehaviour
{
    public GameObject target;

    public GameObject Target
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
            if (target != null)
            {
                if (keepOffset || moveToTarget)
                {
                    // Overwrites any inspector offset with the current distance to the target, so
                    // the object keeps its present spacing.
                    offset = transform.position - target.transform.position;
                    initialOffset = offset;
                    startTime = Time.time;
                    endTime = startTime + moveToDuration;
                }

                targetBody = target.GetComponent<Rigidbody>();
                targetVelocity = target.GetComponent<Velocity>();
            }
        }
    }

    public Vector3 offset;
    public bool useAbsoluteZTarget;
    public float absoluteZ;
    public bool followRotation;    
    public float forceStrength = 1;
    public MapFloat distanceToDamping = new MapFloat(0,3,0,1);
    public bool keepOffset = true;
    public bool moveToTarget;
    public float moveToDuration =1;
    private Rigidbody body;
    private Rigidbody targetBody;
    private Velocity targetVelocity;
    public bool lookAhead;
    public float lookAheadFactor = 1;

    public bool neverMoveBack;
    private float lastX;
    private Vector3 initialOffset;
    private float startTime;
    private float endTime;

    private bool PhysicalBody
    {
        get
        {
            return body != null && !(body.isKinematic);
        }
    }

    private Vector3 TargetVelocity
    {
        get
        {
            // A Velocity component takes priority over the target's Rigidbody velocity; with
            // neither, look-ahead adds nothing.
            if (targetVelocity != null)
            {
                return targetVelocity.velocity;
            }
            else if (targetBody != null)
            {
                return targetBody.velocity;
            }
            return Vector3.zero;
        }
    }

    private Vector3 TargetPosition
    {
        get
        {
            Vector3 targetPosition = target.transform.position;
            if (useAbsoluteZTarget)
            {
                targetPosition.z = absoluteZ;
            }
            Vector3 pos = targetPosition + offset + LookAheadOffset;
            if (neverMoveBack)
            {
                // Each read of this getter ratchets lastX upward, so the goal's x never decreases.
                pos.x = Mathf.Max(pos.x, lastX);
                lastX = pos.x;
            }
            return pos;
        }
    }

    private Vector3 LookAheadOffset
    {
        get
        {
            return lookAhead? TargetVelocity * lookAheadFactor : Vector3.zero;
        }
    }

    private void Awake()
    {
        initialOffset = offset;
    }

    private void OnEnable()
    {
        Target = target;
        body = GetComponent<Rigidbody>();
        // The ratchet starts from the object's own x when it is enabled.
        lastX = transform.position.x;
    }

    private void Update ()
    {
        if(target != null && !PhysicalBody)
        {
            if(moveToTarget && Time.time < endTime)
            {
                // The offset shrinks linearly: with moveToDuration 1, it is half of initialOffset
                // after 0.5 s. After endTime this branch stops running, and offset keeps its last
                // value.
                offset = initialOffset * (1-Mathf.InverseLerp(startTime, endTime, Time.time));
            }
            transform.position = TargetPosition;
            if (followRotation)
            {
                transform.rotation = target.transform.rotation;
            }
        }
    }

    private void FixedUpdate()
    {
        if (target != null && PhysicalBody)
        {
            Vector3 difference = TargetPosition - transform.position;
            // The push points toward the goal. Its strength scales with forceStrength, with
            // distanceToDamping applied to the distance, and with Time.deltaTime.
            body.AddForce(difference.normalized*forceStrength * distanceToDamping.Map(difference.magnitude) * Time.deltaTime);
        }
    }
}
