/*
 * Pushes the body along direction at applyAt on each physics step, with the force scaled by a sine
 * wave remapped from -1..1 to 0..1.
 */
using UnityEngine;

public class ApplySinusForce : MonoBehaviour
{
	public Vector3 direction;

	public float strength = 1.0f;
	public float frequency = 1.0f;
	public Transform applyAt;

	Rigidbody body;

	void Start ()
	{
		body = GetComponent<Rigidbody>();
	}

	void FixedUpdate ()
	{
		body.AddForceAtPosition(direction * strength * ((Mathf.Sin(Time.time * frequency) + 1.0f) * 0.5f), applyAt.position);
	}
}
