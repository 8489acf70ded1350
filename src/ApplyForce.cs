/*
 * Pushes the attached Rigidbody with direction times strength, either at its centre or at a given
 * world point. A push happens when a subscribed event fires, when a touch arrives, or when a
 * caller scales the force or replaces it with wind.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ApplyForce : PooledDeactivatable
{
	public ForceMode mode;

	public bool applyAtCenter;

	[SerializeField]
	private Vector3 direction;

	[SerializeField]
	private float strength;

	public Subscription applyeEvent;

	private Rigidbody body;

	/// <summary>
	/// This cached product is kept in step by the Direction and Strength setters, but Apply and
	/// ApplyControlled recompute it before use anyway.
	/// </summary>
	private Vector3 force;

	public Vector3 Direction
	{
		get
		{
			return direction;
		}
		set
		{
			direction = value;
			force = value * strength;
		}
	}

	public float Strength
	{
		get
		{
			return strength;
		}
		set
		{
			strength = value;
			force = direction * value;
		}
	}

	protected void Start()
	{
		body = GetComponent<Rigidbody>();
		force = direction * strength;
		applyeEvent.Action = ApplyAction;
	}

	public void ApplyAction()
	{
		Apply(transform.position);
	}

	public void Apply(Vector3 tapWorldPosition)
	{
		if (isActiveAndEnabled)
		{
			force = direction * strength;
			// With applyAtCenter off, the force lands at the given point, so a point away from the
			// centre of mass also adds torque.
			if (applyAtCenter)
			{
				body.AddForce(force, mode);
			}
			else
			{
				body.AddForceAtPosition(force, tapWorldPosition, mode);
			}
		}
	}

	public void Apply(TouchData touchData)
	{
		Apply(touchData.worldPoint);
	}

	public void ApplyControlled(Vector3 tapWorldPosition, float randomized)
	{
		if (isActiveAndEnabled && body != null)
		{
			// For direction (0,1,0), strength 5 and randomized 1.5, the force is (0,7.5,0). A
			// negative factor reverses it.
			force = direction * randomized * strength;
			if (applyAtCenter)
			{
				body.AddForce(force, mode);
			}
			else
			{
				body.AddForceAtPosition(force, tapWorldPosition, mode);
			}
		}
	}

	public void ApplyWind(Vector3 windDirection, float windStrength)
	{
		if (isActiveAndEnabled)
		{
			// Dropping z keeps wind in the XY plane. A local force is used here, so the cached
			// field is left unchanged.
			windDirection.z = 0f;
			Vector3 force = windDirection * windStrength;
			if (body)
			{
				body.AddForce(force, mode);
			}
		}
	}
}
