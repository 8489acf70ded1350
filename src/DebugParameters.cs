/*
 * Extends DebugBehavior so that each state or sub-state machine log line is followed by the
 * current values of the named Animator parameters. The base line is written first, then the
 * parameter lines.
 */
using UnityEngine;
using UnityDebugger;

public class DebugParameters : DebugBehavior
{
	public string[] parameters;

	protected override void Log (Animator animator, AnimatorStateInfo stateInfo, int layerIndex, States state)
	{
		base.Log (animator, stateInfo, layerIndex, state);
		this.Log (animator);
	}

	protected override void Log (Animator animator, int stateMachinePathHash, StateMachineStates state)
	{
		base.Log (animator, stateMachinePathHash, state);
		this.Log (animator);
	}

	/// <summary>
	/// Writes one tab-indented line per name in parameters. GetAsString writes &lt;NULL&gt; for a
	/// name the Animator lacks and () for a trigger.
	/// </summary>
	void Log (Animator animator)
	{
		foreach (var parameter in this.parameters) {
			Debugger.Log ("\t" + parameter + " = " + animator.GetAsString (parameter));
		}
	}
}
