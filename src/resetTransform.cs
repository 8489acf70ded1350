/*
 * Records the local position, rotation and scale on Awake and restores them whenever the object is
 * disabled, unless bypass is set.
 */
using UnityEngine;

public class ResetTransform : PooledBypassable
{
	Vector3 initialPosiiton;
	Quaternion initialRotation;
	Vector3 initialScale;

	void Awake()
	{
		initialPosiiton = transform.localPosition;
		initialRotation = transform.localRotation;
		initialScale = transform.localScale;
	}

	protected override void OnDisable() {
		base.OnDisable();

		if(bypass) return;

		transform.localPosition = initialPosiiton;
		transform.localRotation = initialRotation;
		transform.localScale = initialScale;
	}
}
