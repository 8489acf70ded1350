/*
 * Logs an Animator's state enter, update and exit callbacks, and its sub-state machine enter and
 * exit callbacks, through Debugger. Each callback is filtered by a flag mask and, optionally, by
 * whether the animated GameObject is selected. OnStateEnter and OnStateUpdate record the layer's
 * prevailing clip in currentClip, and the state log lines then use that clip's name. Subclasses
 * can override either Log overload to add output.
 */
using UnityEngine;
using UnityDebugger;

public class DebugBehavior : StateMachineBehaviour
{
	/// <summary>
	/// When false, IsSelected always passes and every animator logs; when true, only animators
	/// whose GameObject reports IsSelected are logged.
	/// </summary>
	public bool onlySelected;
	[FlagField]
	public States logStates;
	[FlagField]
	public StateMachineStates logSubStateMachine;

	/// <summary>
	/// Refreshed on enter and on every update, but not on exit, so an exit line names the clip
	/// recorded at the last enter or update.
	/// </summary>
	AnimationClip currentClip;

	public override void OnStateMachineEnter (Animator animator, int stateMachinePathHash)
	{
		// A callback logs only when its flag is set in the mask; for example, with only Enter set,
		// sub-state machine exits stay silent.
		if ((logSubStateMachine & StateMachineStates.Enter) != 0 && this.IsSelected (animator)) {
			Log (animator, stateMachinePathHash, StateMachineStates.Enter);
		}
	}

	public override void OnStateMachineExit (Animator animator, int stateMachinePathHash)
	{
		if ((logSubStateMachine & StateMachineStates.Exit) != 0 && this.IsSelected (animator)) {
			Log (animator, stateMachinePathHash, StateMachineStates.Exit);
		}
	}

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		this.currentClip = animator.PrevailingAnimation (layerIndex).clip;

		if ((logStates & States.Enter) != 0 && this.IsSelected(animator)) {
			Log(animator, stateInfo, layerIndex, States.Enter);
		}
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		this.currentClip = animator.PrevailingAnimation (layerIndex).clip;

		if ((logStates & States.Update) != 0 && this.IsSelected(animator)) {
			Log(animator, stateInfo, layerIndex, States.Update);
		}
	}
		
	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if ((logStates & States.Exit) != 0 && this.IsSelected(animator)) {
			Log(animator, stateInfo, layerIndex, States.Exit);
		}
	}

	/// <summary>
	/// A null clip is written as NONE. Each line ends with Time.frameCount so that entries from the
	/// same frame can be matched up.
	/// </summary>
	protected virtual void Log (Animator animator, AnimatorStateInfo stateInfo, int layerIndex, States state)
	{
		var clipName = this.currentClip == null ? "NONE" : this.currentClip.name;
		Debugger.Log ("DebugBehavior state: " + state.ToString () + " (" + animator.gameObject.GetPath () + " '" + clipName + "') | " + Time.frameCount);
	}
	
	protected virtual void Log (Animator animator, int stateMachinePathHash, StateMachineStates state)
	{
		Debugger.Log ("DebugBehavior sub state machine: " + state.ToString () + " (" + animator.gameObject.GetPath () + " '" + stateMachinePathHash + "') | " + Time.frameCount);
	}

	/// <summary>
	/// Checked after the flag test, so the selection lookup only runs for callbacks that would log.
	/// </summary>
	bool IsSelected (Animator animator)
	{
		return !this.onlySelected || animator.gameObject.IsSelected ();
	}
}
