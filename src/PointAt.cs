/*
 * Each frame, turns this object about the z axis so its initial direction faces the target, using
 * the unsigned angle between them and a sign taken from their vertical positions.
 */
using UnityEngine;

public class PointAt : MonoBehaviour {

	[Tooltip("works best if target is on the same z-position!")]
	public Transform target;
	public Vector3 initialDirection = Vector3.right;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 toTarget = target.position - transform.position;
		float angle = Vector3.Angle(toTarget, initialDirection);

		// Vector3.Angle gives only 0 to 180; only right and left directions get a negative sign,
		// so any other direction only ever turns counterclockwise.
		if (initialDirection == Vector3.right) {
			if (target.position.y < transform.position.y) {
				angle *= -1;
			}
		} else if (initialDirection == Vector3.left) {
			if (target.position.y > transform.position.y) {
				angle *= -1;
			}
		}

		transform.rotation = Quaternion.Euler (0.0f, 0.0f, angle);
	}
}
