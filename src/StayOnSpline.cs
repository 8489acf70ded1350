/*
 * Keeps an object on its spline while letting it hold an offset from it. With a Rigidbody, the
 * offset lives in a local field and is recalculated from the actual position. Recalculation
 * happens when the spline starts reshaping and on the first collision after a spline switch.
 * Without a Rigidbody, the offset is left to the base class.
 */
using UnityEngine;
using UnityEngine.Events;

/// <seealso cref="SplineAligned"/>
public class StayOnSpline : SplineAligned
{
	bool wasKinematic;
	Vector3 velocity;
	Vector3 angularVelocity;
	Vector3 _currentOffset;
	bool isPhysicPaused;
	Rigidbody rigidBody;

	public override Vector3 CurrentOffset {
		get {
			return rigidBody == null ? base.CurrentOffset : _currentOffset;
		}
		set {
			if (rigidBody == null) {
				base.CurrentOffset = value;
			} else {
				_currentOffset = value;
			}
		}
	}

	protected override void Start ()
	{
		// rigidBody is assigned before base.Start runs, so any use of CurrentOffset during it
		// already takes the Rigidbody path.
		rigidBody = GetComponent<Rigidbody> ();
		base.Start ();
	}
	protected override void Update ()
	{
		base.Update ();
	}

	protected override void SwitchSpline(Spline s, bool force = false)
	{
		// Handlers are removed from the current splineEvents and then added to the one present
		// after the switch, so they are not registered on both.
		if (splineEvents != null) {
			splineEvents.RemoveShapingStarted(OnShapingStarted);
			splineEvents.RemoveShapingDone(WakeUpPhysics);
		}

		base.SwitchSpline(s, force);

		if (splineEvents != null) {
			splineEvents.AddShapingStarted (OnShapingStarted);
			splineEvents.AddShapingDone (WakeUpPhysics);
		}

		// Marks that the next collision should measure the offset to the new spline.
		justSwitched = true;
	}

	bool justSwitched;

	void OnCollisionEnter(Collision collision) {
		if (justSwitched) {
			CalculateOffset();

			justSwitched = false;
		}
	}
	
	void OnShapingStarted()
	{
		if (rigidBody) {
			CalculateOffset();
		}
	}

	/// <summary>
	/// Updates Parameter from the position first, then stores how far the object sits from that
	/// point on the spline; no spline leaves the offset unchanged.
	/// </summary>
	public void CalculateOffset ()
	{
		UpdateParameterFromPosition();

		if (Spline != null)
			CurrentOffset = transform.position - Spline.GetPositionOnSpline (Parameter);
	}

	protected void WakeUpPhysics ()
	{
	}
}
