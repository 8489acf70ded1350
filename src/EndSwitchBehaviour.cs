/*
 * When the state exits, invokes switchFinished on the animated object's MovementController;
 * objects without that component are skipped.
 */
using UnityEngine;

public class EndSwitchBehaviour : StateMachineBehaviour
{
	override public void OnStateExit (Animator animator,
	                                  AnimatorStateInfo stateInfo,
	                                  int layerIndex)
	{
		var mc = animator.GetComponent<MovementController> ();
		if (mc != null)
			mc.switchFinished.Invoke ();

	}
}
