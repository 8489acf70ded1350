/*
 * Once StartApplying runs, from the start event or the inspector button, this applies the
 * inherited force at the object's position on each physics step for duration seconds.
 */
using UnityEngine;

public class ApplyForceDuration : ApplyForce
{
	public Subscription startEvent;

	[Tooltip("for how long the force should be applied")]
    public float duration;
	
	[ButtonAttribute("StartApplying")]
	public ButtonCallback startApplying;

	float appliedDuration = -1.0f;

	new void Start()
	{
		base.Start();
		startEvent.Action = StartApplying;
	}

	public void StartApplying()
    {
		appliedDuration = 0.0f;
	}

	void FixedUpdate ()
    {
		if(appliedDuration >= 0)
			if(appliedDuration < duration)
            {
				Apply (transform.position);
				// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so this counts
				// physics time.
				appliedDuration += Time.deltaTime;
			}
			else
				appliedDuration = -1.0f;
	}
}
