/*
 * Reports a Rigidbody's linear or angular speed through UnityEvents, sampled in FixedUpdate or
 * Update depending on useFixedUpdate. A moving flag turns the speed into edges: crossing
 * speedThreshold upward fires startedMoving, then moveSpeed every sample, and dropping below fires
 * moveSpeed(0) and stoppedMoving once. GetVelocity and Speed are virtual so subclasses can measure
 * differently.
 */
using UnityEngine;
using UnityEngine.Events;

public class Velocity : MonoBehaviour 
{
	public enum Type { Linear, Angular }

	public Type trackType;
	public UnityEventFloat startedMoving;
	public UnityEventFloat moveSpeed;
	public UnityEvent stoppedMoving;

	private bool moving = false;
	
	[Tooltip("Don't update below this threshold")]
	public float speedThreshold = 1f;
	[SerializeField]
	private bool useFixedUpdate = true;
	
	protected Rigidbody body { get; private set; }
	
	/// <summary>
	/// Holds the raw magnitude each sample, forced to 0 only on the sample that stops movement.
	/// </summary>
	public virtual float Speed { get; private set; }
	public virtual Vector3 velocity { get { return GetVelocity(); } }

	// Use this for initialization
	protected virtual void Start () 
	{
		body = GetComponent<Rigidbody>();
		Speed = 0f;
		moving = false;
	}
	
	void Update ()
	{
		if (!useFixedUpdate)
		{
			UpdateInternal();
		}
	}
	
	void FixedUpdate()
	{
		if (useFixedUpdate)
		{
			UpdateInternal();
		}
	}

    /// <summary>
    /// Matches the loop that actually samples, so per-step differences divide by the right
    /// interval.
    /// </summary>
    protected float deltaTime { get { return useFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime; } }
	
	void UpdateInternal()
	{
		Speed = GetVelocity().magnitude;
		// With threshold 1, a speed of 0.5 fires nothing, while 1.2 fires startedMoving(1.2) and
		// then moveSpeed(1.2).
		if (Speed >= speedThreshold)
		{
			if (!moving)
			{
				StartedMoving(Speed);
				moving = true;
			}
			UpdateSpeed(Speed);
		}
		else if(moving)
		{
			Speed = 0f;
			UpdateSpeed(0f);
			StoppedMoving();
			moving = false;
		}
	}

	protected virtual Vector3 GetVelocity()
	{
		switch(trackType){
		case Velocity.Type.Linear:
			return body.velocity;
		case Velocity.Type.Angular:
			// Rigidbody.angularVelocity is in radians per second, so Speed is then too.
			return body.angularVelocity;
		default:
			return Vector3.zero;
		}
	}

	private void StartedMoving(float speed)
	{
		startedMoving.Invoke(speed);
	}

	private void UpdateSpeed(float speed)
	{
		moveSpeed.Invoke(speed);
	}

	private void StoppedMoving()
	{
		stoppedMoving.Invoke();
	}
}
