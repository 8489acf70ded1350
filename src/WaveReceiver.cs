/*
 * Sways a Rigidbody about z along a sine wave, acting as a damped spring toward a moving target
 * angle. Each frame the target is targetAngle times sin(time × frequency + phase), and the torque
 * is the angle error minus the current z spin. A new amplitude is drawn from randomAngleRange each
 * time the sine crosses zero upward. The subscriptions enable and disable the component.
 */
using UnityEngine;

public class WaveReceiver : MonoBehaviour 
{
	public float frequency = 0.1f;
	public Vector2 randomAngleRange = new Vector2(2f, 5f);
	public float torqueFactor = 1f;
	public Subscription startEvent;
	public Subscription stopEvent;
	
	private Rigidbody body;
	private float targetAngle;
	private float sin = 0f;
	private float randomOffset;


	// Use this for initialization
	void Start () 
	{
		body = GetComponent<Rigidbody>();
		targetAngle = Random.Range(randomAngleRange[0], randomAngleRange[1]);
		// A random phase keeps several receivers from swaying in step.
		randomOffset = Random.Range(0f, 2 * Mathf.PI);

		startEvent.Action = StartReceiving;
		stopEvent.Action = PauseReceiving;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (body == null)
		{
			return;
		}
		float oldSin = sin;
		sin = Mathf.Sin(Time.time * frequency + randomOffset);
		// Changing the amplitude at an upward zero crossing, where the target is 0, avoids a jump
		// in the target.
		if (oldSin < 0f && sin > 0f)
		{
			targetAngle = Random.Range(randomAngleRange[0], randomAngleRange[1]);
		}

		float targetAngleNow = targetAngle * sin;
		float angleDiff = Mathf.DeltaAngle(transform.eulerAngles.z, targetAngleNow);
		// Subtracting spin damps the swing: an error of 4 with spin 1 gives torque 3 before
		// torqueFactor.
		float torque = angleDiff - body.angularVelocity.z;

		body.AddTorque(0f, 0f, torque * torqueFactor, ForceMode.Force);
	}

	public void PauseReceiving()
	{
		enabled = false;
	}

	public void StartReceiving()
	{
		enabled = true;
	}

}
