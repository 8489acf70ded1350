/*
 * Base for behaviours that need the Animator they run on. OnStateEnter and OnStateExit store it,
 * and Initialize runs whenever a different Animator arrives. Subclasses must call these base
 * methods before reading animator.
 */
using UnityEngine;

public abstract class InitializedBehavior : StateMachineBehaviour
{
	Animator _animator;

	protected Animator animator {
		get {
			// Reading animator before any enter or exit callback has stored it throws instead of
			// returning null.
			if (this._animator == null) {
				throw new UnassignedReferenceException ("base's OnStateEnter/OnStateExit need to be called!");
			}
			return this._animator;
		}
		private set {
			// Initialize runs only when the stored Animator changes, so per-animator lookups
			// happen once and not on every state entry.
			if (this._animator != value) {
				this._animator = value;
				this.Initialize ();
			}
		}
	}

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		this.animator = animator;
	}

	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		this.animator = animator;
	}

	protected abstract void Initialize();
}
