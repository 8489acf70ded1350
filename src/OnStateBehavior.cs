/*
 * Base for behaviours that run one action, OnState, at the state callbacks chosen in the onStates
 * flag mask. Enter and exit first call the base class, which stores the animator and may run
 * Initialize. The update callback does not, so it relies on an earlier enter having done so.
 */
using UnityEngine;

public abstract class OnStateBehavior : InitializedBehavior
{
	[FlagField]
	public States onStates;

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateEnter (animator, stateInfo, layerIndex);

		if ((this.onStates & States.Enter) != 0) {
			this.OnState ();
		}
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if ((this.onStates & States.Update) != 0) {
			this.OnState ();
		}
	}

	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit (animator, stateInfo, layerIndex);

		if ((this.onStates & States.Exit) != 0) {
			this.OnState ();
		}
	}

	protected abstract void OnState ();
}
