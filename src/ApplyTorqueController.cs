/*
 * Passes wind and spline shaping events on to a list of ApplyTorque components. Start finds the
 * SplineEvents on the spline of the nearest StayOnSpline parent.
 */
using UnityEngine;

public class ApplyTorqueController : PooledDeactivatable {

	public ApplyTorque[] components;

	SplineEvents shapeEvents;

	void Start () {
		if (gameObject.GetComponentInParent<StayOnSpline>().Spline) {
			shapeEvents = gameObject.GetComponentInParent<StayOnSpline>().Spline.GetComponent<SplineEvents>();
		}
	}

	public void ApplyWind (Vector3 direction, float strength) {
		if (!isActiveAndEnabled) return;
		for (int i = 0; i < components.Length; i++) {
			components[i].ApplyWind(direction, strength);
		}
	}

	void OnBecameVisible () {
		// The shaping-started event is subscribed only while this object is visible to a camera.
		if (shapeEvents) shapeEvents.AddShapingStarted(OnShapingStarted);
	}

	void OnBecameInvisible () {
		if (shapeEvents) shapeEvents.RemoveShapingStarted(OnShapingStarted);
	}

	void OnDestroy () {
		// Unsubscribing here stops the spline's event from calling back into a destroyed object.
		if (shapeEvents) shapeEvents.RemoveShapingStarted(OnShapingStarted);
	}

	/// <summary>
	/// Each shaping start gives every listed component its own fixed torque once.
	/// </summary>
	void OnShapingStarted () {
		if (!isActiveAndEnabled) return;
		for (int i = 0; i < components.Length; i++) {
			components[i].Apply(transform.position);
		}
	}
}
