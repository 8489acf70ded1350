/*
 * When the state exits, invokes standingUpFinished on the animated object's MovementController, if
 * the object has one.
 */
using UnityEngine;

public class StandUpBehaviour : StateMachineBehaviour
{
	override public void OnStateExit (Animator animator,
	                                  AnimatorStateInfo stateInfo,
	                                  int layerIndex)
	{
		var runner = animator.GetComponent<MovementController> ();
		if (runner != null) {
			runner.standingUpFinished.Invoke ();
		}
	}
}
