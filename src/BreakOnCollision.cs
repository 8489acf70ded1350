using System;

using UnityEngine;
using UnityEngine.Events;
using Platform;

public class BreakOnCollision : MonoBehaviour
{

	public bool destroyOther = true;

	/// <summary>
	/// Slower impacts with a rock that has a Rigidbody do not break this object.
	/// </summary>
	public float minSpeed = 2f;
	
	public RangeIntegers debrisCount = new RangeIntegers { Minimum = 5, Maximum = 10 };

	// the debris scale will be multiplied by this factor, anything above 1 will make debris particles bigger, anything beneath 1 and they'll be smaller
	public RangeFloats debrisScaleFactor = new RangeFloats { Minimum = 0.5f, Maximum = 1.5f };

	public RangeFloats debrisForceStrength = new RangeFloats{ Minimum = 1f, Maximum = 2f };

	public RangeFloats debrisTorqueStrength = new RangeFloats{ Minimum = 20f, Maximum = 50f };

	public Vector2 debrisStartPositionVariation = Vector2.zero;

	public GameObject debrisPrefab;

	public Transform debrisStartPosition;

	public float debrisStartPositionZOffset;
	
	public bool useCollisionDirection = true;
	
	public bool randomizeDirection = true;

	public Vector3 debrisDirectionVariation = Vector3.zero;

	// hook up event listener to UnityEngine.Object derived class, i.e. set it in the editor!

	// hint: you need to mark these methods as public
	public UnityEvent breakEvent;

	private ParticleSystem breakEffect;

	private MeshRenderer renderer;
	private BoxCollider collider;

	void Start()
	{
		// get break effect if there is one
		Transform breakEffectTransform = transform.Find("Break Effect");

		// A missing "Break Effect" child is allowed; no particles are played.
		if (breakEffectTransform)
		{
			breakEffect = breakEffectTransform.GetComponent<ParticleSystem>();
		}

		renderer = GetComponent<MeshRenderer>();
		collider = GetComponent<BoxCollider>();
	}
	
	void Update()
	{
	
	}

	void OnCollisionEnter(Collision collision)
	{
		// we trigger the break if we encounter a rock
		GameObject obstacle = collision.collider.transform.gameObject;

		// if it's a rock, break
		if (obstacle.layer == LayerMask.NameToLayer("Rock"))
		{
			// ignore force if the rock is a slow moving kinematic object
			float speed = collision.relativeVelocity.magnitude;
			// Speeds above a third of minSpeed still give a soft rumble. With minSpeed 2 that is
			// anything between about 0.67 and 2.
			if (collision.rigidbody != null && speed < minSpeed)
			{
				if (speed > minSpeed/3)
				{
					RumbleController.StartRumble(RumblePattern.Soft);
				}
				return;
			}
			
			RumbleController.StartRumble(RumblePattern.Strong);

			breakEvent.Invoke();

			if (breakEffect)
			{
				breakEffect.Play();
			}

			// optionally destroy the other object too
			if (destroyOther)
			{
				obstacle.SetActive(false);
			}

			// "destroy" ourselves
			renderer.enabled = false;
			collider.enabled = false;

			SpawnDebris(collision.relativeVelocity.normalized);
		}
	}

	private void SpawnDebris(Vector3 direction)
	{
		if (debrisPrefab == null)
		{
			return;
		}

		int count = debrisCount.Random;


		Vector3 position = debrisStartPosition != null ? debrisStartPosition.position : transform.position;

		float zOffset = 0;

		for (int i = 0; i < count; i++)
		{
			// copy position
			Vector3 newPosition = position;
			// move it around
			newPosition.x += UnityEngine.Random.Range(-debrisStartPositionVariation.x, debrisStartPositionVariation.x);
			newPosition.y += UnityEngine.Random.Range(-debrisStartPositionVariation.y, debrisStartPositionVariation.y);
			// A fixed z offset times the index replaces the running one when it is positive.
			// Otherwise each piece is stepped back by the running z offset, the depth of those before it.
			newPosition.z -= debrisStartPositionZOffset> 0 ? debrisStartPositionZOffset*i : zOffset;

			GameObject debris = Instantiate(debrisPrefab, newPosition,Quaternion.identity);

			// at random, scale it
			debris.transform.localScale *= debrisScaleFactor.Random;

			// increment zOffset to get non overlapping placements
			zOffset += debris.GetComponent<Collider>().bounds.extents.z*2;

			// try to apply the rock's spline asset to the debris
			SplineAligned aligner = GetComponent<SplineAligned>();
			if (aligner != null && aligner.Spline != null)
			{
				SplineAligned debrisAligner = debris.GetComponent<SplineAligned>();
				if (debrisAligner != null)
				{
					debrisAligner.Spline = aligner.Spline;
				}
			}

			// start with the direction the boat approached
			Vector3 newDirection = useCollisionDirection ? direction : Vector3.zero;

			// at random, modify the direction
			if (randomizeDirection)
			{
				// vary direction
				newDirection.x += UnityEngine.Random.Range(-debrisDirectionVariation.x,debrisDirectionVariation.x);
				newDirection.y += UnityEngine.Random.Range(-debrisDirectionVariation.y,debrisDirectionVariation.y);
				newDirection.z += UnityEngine.Random.Range(-debrisDirectionVariation.z,debrisDirectionVariation.z);
			}
			else
			{
				// this allows you to have a consistent direction offset from the collision
				newDirection.x += debrisDirectionVariation.x;
				newDirection.y += debrisDirectionVariation.y;
				newDirection.z += debrisDirectionVariation.z;
			}

			Rigidbody rigidBody = debris.GetComponent<Rigidbody>();
			rigidBody.AddForce(newDirection*debrisForceStrength.Random, ForceMode.Impulse);
			// Spin is around z only, so the pieces tumble in the 2D plane.
			rigidBody.AddTorque(0, 0, debrisTorqueStrength.Random);
		}

	}

}
