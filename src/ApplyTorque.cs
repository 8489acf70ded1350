/*
 * Applies a torque of direction times strength to this object's rigidbody, either once on request
 * or as wind scaled by frame time. The property setters keep the cached torque in step with both
 * factors. Start must run first, since it fetches the body that both apply methods use.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ApplyTorque : PooledDeactivatable {
	public ForceMode mode;

	[SerializeField]
	Vector3 direction;
	[SerializeField]
	float strength;
	Rigidbody body;
	Vector3 torque;

	public Vector3 Direction {
		get { return direction; }
		set {
			direction = value;
			torque = value * strength;
		}
	}
	public float Strength {
		get { return strength; }
		set {
			strength = value;
			torque = direction * value;
		}
	}

	void Start () {
		body = GetComponent<Rigidbody>();
		torque = direction * strength;
	}

	public void Apply (Vector3 tapWorldPosition) {
		if (!isActiveAndEnabled) return;

		torque = direction * strength;
		body.AddTorque(torque, mode);
	}

	public void ApplyWind (Vector3 windDirection, float windStrength) {
		if (!isActiveAndEnabled) return;
		// When the configured direction points along negative z, the wind is reversed, so wind
		// torque follows that sign.
		if (direction.z < 0f) windDirection = -windDirection;
		Vector3 windForce = windDirection * windStrength;
		// Scaling by the frame time keeps the total wind torque per second about the same at any
		// frame rate when this is called each frame.
		body.AddTorque(windForce * Time.deltaTime, mode);
	}
}
