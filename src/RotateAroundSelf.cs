/*
 * Spins the object about its local z axis at speed degrees per second.
 */
using UnityEngine;

public class RotateAroundSelf : MonoBehaviour
{
	public float speed = 10;

	private void Start ()
	{
		
	}

	private void Update ()
	{
		transform.Rotate(Vector3.forward * speed * Time.deltaTime);
	}
}
