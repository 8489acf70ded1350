/*
 * When the state exits, invokes sitDownFinished on the animated object's MovementController, if
 * the object has one.
 */
using UnityEngine;

public class SitDownBehaviour : StateMachineBehaviour
{
	override public void OnStateExit (Animator animator,
	                                  AnimatorStateInfo stateInfo,
	                                  int layerIndex)
	{
		var runner = animator.GetComponent<MovementController> ();
		if (runner != null) {
			runner.sitDownFinished.Invoke ();
		}
	}
}
