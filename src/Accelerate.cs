/*
 * Amplifies a rigidbody's spin around z. Each physics step, while the body is awake, not kinematic
 * and not shaping, it stores that step's change in z angular velocity in a ring buffer. If the
 * buffer average exceeds 0.001 in size, it adds z torque equal to that average times
 * accelerationFactor times a factor that speedFactor maps from the average absolute z speed.
 * GameController's shaping events pause it, and the start of shaping clears the speed history and
 * the stored last velocity.
 */
using UnityDebugger;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Rigidbody))]
public class Accelerate : MonoBehaviour {

	[FormerlySerializedAs("factor")]
	public float accelerationFactor = 1f;
	[FormerlySerializedAs("bufferSize")]
	public int accelerationBufferSize = 5;
	public float accelerationBufferThreshold = 0.5f;
	public int speedBufferSize = 5;
	public MapFloat speedFactor = new MapFloat(0.0f, 2f, 0.5f, 1f);

	private Rigidbody body;
	private float lastAngularVelocityZ;
	/// <summary>
	/// Ring buffer of per-step z velocity changes; accelBufferIndex is the slot written next.
	/// </summary>
	float[] accelBuffer;
	int accelBufferIndex;
	float accelerationDiff;
	private int currentAccelBufferSize;

	float[] speedBuffer;
	int speedBufferIndex;
	float speedBufferedDiff;
	private bool shaping;

	// Use this for initialization
	void Start () {
		body = GetComponent<Rigidbody>();
		currentAccelBufferSize = 1;

		SingletonBehavior<GameController>.Instance.shapingStarted.AddListener(OnShapingStarted);
		SingletonBehavior<GameController>.Instance.shapingDone.AddListener(OnShapingDone);

		speedBuffer = new float[speedBufferSize];
		for (var i = 0; i < speedBufferSize; i++)
		{
			speedBuffer[i] = 0;
		}

		accelBuffer = new float[accelerationBufferSize];
		for (var i = 0; i < accelerationBufferSize; i++)
		{
			accelBuffer[i] = 0;
		}
	}

	private void FixedUpdate()
	{
		if (!body.IsSleeping() && !shaping && !body.isKinematic)
		{
			// 1. calculate acceleration
			accelBuffer[accelBufferIndex] = body.angularVelocity.z - lastAngularVelocityZ;

			float sum = 0;
			for (int i = 0; i < accelerationBufferSize; i++)
			{
				sum += accelBuffer[i];
			}
			// Averages over every slot, zeros included: with five slots and a single change of
			// 0.5, the average is 0.1.
			accelerationDiff = sum / accelerationBufferSize;

			accelBufferIndex = (accelBufferIndex + 1) % accelerationBufferSize;

			var absSpeed = Mathf.Abs(body.angularVelocity.z);

			// 2. handle speed

			speedBuffer[speedBufferIndex] = absSpeed;
			speedBufferIndex = (speedBufferIndex + 1) % speedBufferSize;

			float averageSpeed = 0;
			for (var i = 0; i < speedBufferSize; i++)
			{
				averageSpeed += speedBuffer[i];
			}
			averageSpeed /= speedBufferSize;


			// True once per full pass over the acceleration buffer, right after the index wraps to
			// zero.
			if (accelBufferIndex == 0)
			{
				if (absSpeed > accelerationBufferThreshold)
				{
					currentAccelBufferSize = accelerationBufferSize;
				}
				else
				{
					currentAccelBufferSize = 1;
				}
			}

			if (Mathf.Abs(accelerationDiff) > 0.001)
			{
				var sF = speedFactor.Map(averageSpeed);
				Debugger.Log($"diff: {accelerationDiff} speed: {body.angularVelocity.z} sF: {sF}", null);
				body.AddTorque(0, 0, accelerationDiff * accelerationFactor * sF);
			}

			// OnShapingStarted zeroes this, so the first sample after shaping is the whole current
			// z velocity.
			lastAngularVelocityZ = body.angularVelocity.z;
		}
	}

	void OnShapingStarted()
	{
		shaping = true;
		lastAngularVelocityZ = 0;
		for (int i = 0; i < speedBufferSize; i++)
		{
			speedBuffer[i] = 0;
		}
		speedBufferIndex = 0;
	}

	void OnShapingDone()
	{
		shaping = false;
	}

	private void ResetAccelerationBuffer()
	{
		for (int i = 0; i < accelerationBufferSize; i++)
		{
			accelBuffer[i] = 0;
		}

		accelBufferIndex = 0;
		currentAccelBufferSize = accelerationBufferSize;
	}
}
