/*
 * Re-raises Unity's joint-break message as a parameterless event and drops the break force.
 */
using UnityEngine;

public class JointBreakNotifier : MonoBehaviour
{
	public delegate void JointHandler();
	public event JointHandler onJointBreak;

	void OnJointBreak(float breakForce)
	{
		if (onJointBreak != null)
			onJointBreak();
	}
}
