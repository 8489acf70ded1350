/*
 * Calls Move on the object's MoveOnSplineTo at each state callback selected in onStates; the
 * component is looked up once in Initialize.
 */
using UnityEngine;

public class MoveOn : OnStateBehavior
{
	MoveOnSplineTo moveOnSplineTo;

	protected override void Initialize ()
	{
		this.moveOnSplineTo = animator.GetComponent<MoveOnSplineTo> ();
	}

	protected override void OnState ()
	{
		this.moveOnSplineTo.Move ();
	}
}
