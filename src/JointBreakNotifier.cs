using UnityEngine;

public class JointBreakNotifier : MonoBehaviour
{
	public delegate void JointHandler();
	public event JointHandler onJointBreak;

	void OnJointBreak(float breakForce)
	{
		// Throws when no handler is subscribed, since the event is invoked without a null check.
		onJointBreak();
	}
}
