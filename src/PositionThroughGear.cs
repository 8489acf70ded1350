using UnityEngine;

/// <summary>
/// Attach this to a Transform that should be moved according to a Gear.
/// </summary>
public class PositionThroughGear : TransformThroughGear
{
	Vector3 initialPosition;

	protected override void Initialize()
	{
		initialPosition = transform.position;
	}

	protected override void UpdateTransform(Vector3 transmission)
	{
		// Absolute, not incremental: position is always the initial one plus the full
		// transmission.
		transform.position = initialPosition + transmission;
	}
}
