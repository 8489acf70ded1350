/*
 * Keeps a cart on the spline network of the SplineAligned it follows. A trailing Waggon starts and
 * updates its leader first, so a chain is processed front to back. Each frame the bumper's
 * displacement from its resting offset is projected to the screen, and if that point moved, the
 * cart snaps to the closest position among the candidate splines: its own plus any the leader has
 * moved onto. Switching spline drops the old one and fires switched.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityDebugger;
using System.Collections.Generic;

public class Waggon : SplineAligned 
{
	#region public properties
	public SplineAligned follow;
	public Transform bumper;
	public UnityEvent switched;
	#endregion
	#region private properties
	private Vector3 originalLocalOffset;
	/// <summary>
	/// Keyed by spline so each candidate is added at most once.
	/// </summary>
	private Dictionary<Spline, Intersector> possibleTracks = new Dictionary<Spline, Intersector>(3);
	/// <summary>
	/// Frame of the last Start or Update; -1 means not started yet.
	/// </summary>
	private int updateFrame = -1;
	private Vector2 lastScreenPos = new Vector2();
    #endregion

	protected override void Start () 
	{
		// Runs once: a trailing Waggon calls its leader first so a chain initialises front to back,
		// and the leader's own Start, or a later cart's call, then finds updateFrame already set.
		if (updateFrame != -1)
		{
			return;
		}
		updateFrame = Time.frameCount;

		if (follow is Waggon)
		{
			((Waggon)follow).Start();
		}
		this.Spline = follow.Spline;

		base.Start();
		possibleTracks.Add(Spline, Spline.GetComponent<Intersector>());
		// Bumper offset in local space at rest, the baseline for later displacement.
		originalLocalOffset = transform.InverseTransformPoint(bumper.position);
	}

	protected override void Update () 
	{
		// A leader already updated by its follower this frame skips Unity's own Update call.
		if (updateFrame == Time.frameCount)
		{
			return;
		}
		updateFrame = Time.frameCount;

		if (follow is Waggon)
		{
			((Waggon)follow).Update();
		}

		Vector3 localPosition = transform.InverseTransformPoint(bumper.position);
		Vector3 localDiff = localPosition - originalLocalOffset;

		Vector3 worldPosition = transform.TransformPoint(localDiff);
		Vector2 screenPos = MainCamera.Instance.WorldToScreenPoint(worldPosition);
		// An unchanged screen point means the bumper has not moved, so the closest-position search
		// is skipped.
		if (screenPos == lastScreenPos)
		{
			return;
		}
		lastScreenPos = screenPos;

		if (!possibleTracks.ContainsKey(follow.Spline))
		{
			// Adding the leader's spline lets the cart follow it across a switch.
			possibleTracks.Add(follow.Spline, follow.Spline.GetComponent<Intersector>());
		}

		ISplinePosition position = Intersector.FindClosest(screenPos, possibleTracks.Values);
		if (position == null)
		{
			return;
		}
		
		Set(position);
        if (rotateWithSpline)
        {
            transform.localEulerAngles = CalculateRotation();
        }
    }

    protected override void SwitchSpline(Spline s, bool force = false)
	{
		Spline old = Spline;
		base.SwitchSpline(s, force);
		if (s != old)
		{
			// The old spline is removed before switched fires, so listeners see the updated
			// candidate set.
			possibleTracks.Remove(old);
			switched.Invoke();
		}
	}
}
