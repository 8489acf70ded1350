/*
 * Routes entering colliders by x: fromLeft when left of this object, fromRight otherwise,
 * including at equal x.
 */
using UnityEngine;

public class LeftRightTrigger : MonoBehaviour
{
	public UnityEventCollider fromLeft;
	public UnityEventCollider fromRight;

	protected void OnTriggerEnter(Collider other)
	{
		var evt = other.transform.position.x < transform.position.x ? fromLeft : fromRight;

		evt.Invoke(other);
	}
}
