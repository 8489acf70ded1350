/*
 * Sets the bool parameter named in syncParameter to true on entering this sub-state machine and to
 * false on leaving it, so transitions can test whether it is active.
 */
using UnityEngine;

public class StateMachineActive : StateMachineBehaviour
{
	public string syncParameter;

	public override void OnStateMachineEnter (Animator animator, int stateMachinePathHash)
	{
		animator.SetBool (this.syncParameter, true);
	}

	public override void OnStateMachineExit (Animator animator, int stateMachinePathHash)
	{
		animator.SetBool (this.syncParameter, false);
	}
}
