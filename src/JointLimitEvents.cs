/*
 * Raises UnityEvents when a body on a ConfigurableJoint reaches or leaves either end of its Y-axis
 * linear limit. Start works out world-space lower and upper Y bounds once from the joint settings.
 * FixedUpdate then compares the transform's Y against those bounds each physics step, and the
 * atLowerLimit and atUpperLimit flags make each hit or leave fire only once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityDebugger;

public class JointLimitEvents : MonoBehaviour
{

	[Tooltip("First event after start will not be send out.")]
	public bool ignoreFirstEvent;
	public bool atUpperLimit;
	public bool atLowerLimit;

	public UnityEvent hitLimit;
	public UnityEvent hitUpperLimit;
	public UnityEvent hitLowerLimit;
	public UnityEvent leftLimit;

	private Joint joint;
	private Vector3 lowerLimit;
	private Vector3 upperLimit;
	/// <summary>
	/// Stays false when Start rejects the joint, so FixedUpdate does nothing.
	/// </summary>
	private bool initialized;
	private bool firstEventSent;

	[Tooltip("how far the object must be away from limit to not be at limit anymore")]
	public float leaveLimitThreshold = .01f;
	[Tooltip("I couldn't really figure out why but somehow the object stops at a sligthly different position than my calculations using anchors and limit set in joint. maybe ask sam")]
	public float fuzziness = .023f;

	void Start()
	{
		joint = GetComponent<ConfigurableJoint>();
		if (joint == null)
		{
			Debugger.LogError("currently only implemented for ConfigureableJoint. sorry! please implement! thanks!");
			return;
		}

		var cJoint = (ConfigurableJoint)joint;

		if (cJoint.xMotion == ConfigurableJointMotion.Locked &&
			cJoint.yMotion == ConfigurableJointMotion.Limited &&
			cJoint.zMotion == ConfigurableJointMotion.Locked) // hardcoded for now
		{
			// Distance from the center to each bound, for example limit 0.5 minus fuzziness 0.023
			// gives 0.477, so a center at y 2 yields bounds 1.523 and 2.477.
			Vector3 fromAnchorToLimitCenter = new Vector3(0, cJoint.linearLimit.limit - fuzziness, 0);


			Vector3 limitCenter = (joint.connectedAnchor - joint.anchor);
			// Without a connected body the center stays in the joint's anchor space.
			if (joint.connectedBody != null)
				limitCenter += joint.connectedBody.transform.position;
			this.lowerLimit = limitCenter - fromAnchorToLimitCenter;
			this.upperLimit = limitCenter + fromAnchorToLimitCenter;
			this.initialized = true;
		}
		else
		{
			Debugger.LogError("currently only implemented for limited Y Motion. sorry! please implement! thanks!");
			return;
		}
	}

	void FixedUpdate()
	{
		if (!initialized) return;
		// Lower checks come first in an else-if chain, so at most one transition is handled per
		// physics step.
		if (!atLowerLimit && transform.position.y <= lowerLimit.y + Mathf.Epsilon)
		{
			atLowerLimit = true;
			// With ignoreFirstEvent set, the first hit of either limit only marks firstEventSent;
			// leftLimit is never suppressed.
			if (!ignoreFirstEvent || ignoreFirstEvent && firstEventSent)
			{
				hitLimit.Invoke();
				hitLowerLimit.Invoke();
			}
			firstEventSent = true;
		}
		else if (atLowerLimit && transform.position.y > lowerLimit.y + leaveLimitThreshold)
		{
			// Leaving needs Y above the bound by leaveLimitThreshold, for example above 1.533 for
			// a 1.523 bound and threshold 0.01, so jitter at the limit does not refire events.
			atLowerLimit = false;
			leftLimit.Invoke();
		}
		else
			if (!atUpperLimit && transform.position.y >= upperLimit.y - Mathf.Epsilon)
			{
				atUpperLimit = true;
				if (!ignoreFirstEvent || ignoreFirstEvent && firstEventSent)
				{
					hitLimit.Invoke();
					hitUpperLimit.Invoke();
				}
				firstEventSent = true;
			}
			else if (atUpperLimit && transform.position.y < upperLimit.y - leaveLimitThreshold)
			{
				atUpperLimit = false;
				leftLimit.Invoke();
			}

	}
}
