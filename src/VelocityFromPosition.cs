/*
 * Derives velocity for objects without a simulated Rigidbody by differencing position or Euler
 * angles each sample and dividing by the step time. Samples go into a ring buffer of bufferSize
 * entries. When there is more than one, they are copied into a list sorted by speed, and velocity
 * and Speed report the middle entry (meanSize 1) or the mean of the meanSize entries around the
 * middle, a median-style filter against spikes. Start must run first: it clamps both sizes and
 * fills the buffer and sorter with zeros. The base class calls GetVelocity once per step.
 */
using UnityEngine;
using UnityDebugger;
using System.Collections.Generic;

public class VelocityFromPosition : Velocity 
{
    struct VelocitySpeed { public Vector3 velocity; public float speed; }

    /// <summary>
    /// Number of recent samples kept, raised to at least 1 in Start.
    /// </summary>
    public int bufferSize = 1;
    /// <summary>
    /// Clamped in Start to the range 1 to bufferSize.
    /// </summary>
    public int meanSize = 1;

    #region logic / caching
    /// <summary>
    /// Previous position or Euler angles, the start point of the next difference.
    /// </summary>
    private Vector3 lastValue;

    /// <summary>
    /// Slot holding the newest sample.
    /// </summary>
    private int velocityBufferIndex;

    private VelocitySpeed[] velocityBuffer;
    private SortedList<float, Vector3> velocitySorter;
    /// <summary>
    /// Compare never returns 0, so SortedList accepts equal speeds as separate entries instead of
    /// throwing on a duplicate key; the list is only cleared and refilled, never searched by key.
    /// </summary>
    private static DuplicateKeyComparer speedComparer = new DuplicateKeyComparer();
    
    private Vector3 cachedVelocity = new Vector3();
    private float cachedSpeed;

    private class DuplicateKeyComparer : IComparer<float>
    {
        public int Compare(float x, float y)
        {
            return (x < y) ? -1 : 1;
        }
    }

    #endregion

    protected override void Start()
    {
        base.Start();
        // Seeds the previous value so the first difference is not measured from the origin.
        lastValue = CurrentValue;
        Rigidbody body = GetComponent<Rigidbody>();
        Debugger.Assert(body == null || body.isKinematic, "Use the 'Velocity' instead of 'VelocityFromPosition' if there's a non kinamatic Rigidbody attached!");
        
        bufferSize = Mathf.Max(bufferSize, 1);
        // For example bufferSize 5 with meanSize 7 gives 5, and meanSize 0 gives 1.
        meanSize = Mathf.Max(Mathf.Min(meanSize, bufferSize), 1);
        velocityBuffer = new VelocitySpeed[bufferSize];
        velocitySorter = new SortedList<float, Vector3>(bufferSize, speedComparer);
        velocityBufferIndex = 0;

        for (int i = 0; i < bufferSize; i++)
        {
            velocityBuffer[i] = new VelocitySpeed();
            // All keys here are 0, which only works because of the duplicate-tolerant comparer.
            velocitySorter.Add(0f, Vector3.zero);
        }

        updateCaches();
    }

    void updateCaches()
    {
        IList<Vector3> velocityValues = velocitySorter.Values;
        // Centers the averaged window on the sorted list: bufferSize 5 and meanSize 3 give 2 - 1 =
        // 1, so entries 1 to 3, the middle three.
        int startIndex = (bufferSize >> 1) - (meanSize >> 1);
        Vector3 velocity = Vector3.zero;
        for (var i = 0; i < meanSize; i++)
        {
            // The velocities summed are those paired with the middle speeds, so velocity and speed
            // are filtered from the same samples.
            velocity += velocityValues[startIndex + i];
        }
        cachedVelocity.Set(velocity.x / meanSize, velocity.y / meanSize, velocity.z / meanSize);

        IList<float> speedValues = velocitySorter.Keys;
        float speed = 0f;
        for (var i = 0; i < meanSize; i++)
        {
            speed += speedValues[startIndex + i];
        }
        cachedSpeed = speed / meanSize;
    }

    Vector3 CurrentVelocity
    {
        get
        {
            if (bufferSize > 1)
            {
                if (meanSize > 1)
                {
                    return cachedVelocity;
                }
                else
                {
                    // Median by speed; for bufferSize 5 this is index 2, and for an even size such
                    // as 4 it is index 2, the upper middle.
                    return velocitySorter.Values[bufferSize / 2];
                }
            }
            else
            {
                // With a single slot there is no filtering and the newest raw sample is returned.
                return velocityBuffer[velocityBufferIndex].velocity;
            }
        }

        set
        {
            // The index advances before the write, so it always points at the newest sample.
            velocityBufferIndex = (velocityBufferIndex + 1) % bufferSize;
            velocityBuffer[velocityBufferIndex].velocity = value;
            velocityBuffer[velocityBufferIndex].speed = value.magnitude;

            if (bufferSize > 1)
            {
                // The sorter is rebuilt from the whole ring on every sample, so the cost grows
                // with bufferSize.
                velocitySorter.Clear();
                for (int i = 0; i < bufferSize; i++)
                {
                    velocitySorter.Add(velocityBuffer[i].speed, velocityBuffer[i].velocity);
                }
                updateCaches();
            }
        }
    }

    public override float Speed
    {
        get
        {
            if (bufferSize > 1)
            {
                if (meanSize > 1)
                {
                    return cachedSpeed;
                }
                else
                {
                    return velocitySorter.Keys[bufferSize / 2];
                }
            }
            else
            {
                return velocityBuffer[velocityBufferIndex].speed;
            }
        }
    }

    #region getter

    public override Vector3 velocity { get { return CurrentVelocity; } }

    protected override Vector3 GetVelocity()
    {
        Vector3 currentValue = CurrentValue;
        // Each call moves lastValue, so GetVelocity must run once per step or the displacement
        // shrinks. Angles are taken the short way round and in radians, as Rigidbody.angularVelocity.
        Vector3 velocity = trackType == Type.Angular ? new Vector3(Mathf.DeltaAngle(lastValue.x, currentValue.x), Mathf.DeltaAngle(lastValue.y, currentValue.y), Mathf.DeltaAngle(lastValue.z, currentValue.z)) * Mathf.Deg2Rad : currentValue - lastValue;
        lastValue = currentValue;

        // A zero step time, for instance with time paused, yields zero instead of an infinite
        // velocity.
        CurrentVelocity = deltaTime == 0f ? Vector3.zero : velocity / deltaTime;
        return CurrentVelocity;
    }

    private Vector3 CurrentValue
    {
        get
        {
            switch (trackType)
            {
                case Type.Linear:
                    // The body's position is preferred when a Rigidbody exists.
                    return body == null ? transform.position : body.position;
                case Type.Angular:
                    return body == null ? transform.rotation.eulerAngles : body.rotation.eulerAngles;
                default:
                    return Vector3.zero;

            }
        }
    }

    #endregion
}
