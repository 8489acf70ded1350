/*
 * Adjusts the MovementController's facing at the state callbacks selected in onStates, either from
 * the movement itself or toward a fixed side.
 */
using UnityEngine;

public class FlipFromMovement : OnStateBehavior
{
	public Mode mode;
	
	/// <summary>
	/// Left and Right are passed to AdjustFlip as -1 and 1; Auto calls the parameterless overload
	/// instead.
	/// </summary>
	public enum Mode { Auto = 0, Left = -1, Right = 1 }
	
	MovementController movement;

	protected override void Initialize ()
	{
		movement = animator.GetComponent<MovementController> ();
		UnityDebugger.Debugger.AssertNotNull (movement, "No MovementController found", animator);
	}
	
	protected override void OnState ()
	{
		if (mode == Mode.Auto) {
			movement.AdjustFlip ();
		} else {
			movement.AdjustFlip ((int)mode);
		}
	}
}
