/*
 * Sets pause on the object's IMovement while the state is active: true on enter and false on exit.
 * Objects whose tag matches any entry in excludeTags are left alone. Whether an object is excluded
 * is decided in Initialize, so it is computed again only when the Animator changes.
 */
using UnityEngine;

public class PauseMovement : InitializedBehavior
{
	public string[] excludeTags;

	IMovement movement;
	bool active;

	protected override void Initialize ()
	{
		this.movement = this.animator.GetComponent<IMovement>();

		this.active = true;

		// The first matching tag disables the behaviour, and the search stops there; an empty list
		// keeps it active.
		foreach (var tag in this.excludeTags) {
			if (this.animator.gameObject.CompareTag(tag)) {
				this.active = false;
				break;
			}
		}
	}

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateEnter (animator, stateInfo, layerIndex);

		if (this.active) {
			this.movement.pause = true;
		}
	}
	
	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit (animator, stateInfo, layerIndex);

		if (this.active) {
			this.movement.pause = false;
		}
	}
}
