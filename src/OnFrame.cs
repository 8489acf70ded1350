/*
 * Tracks which frame of the layer's prevailing clip is playing and writes a 1-based frame index to
 * MovementController.FrameIndex each time the clip or the frame changes. The base class supplies
 * the Animator before Initialize looks up the controller. Entering a state clears lastClip so that
 * the first frame is always announced.
 */
using UnityEngine;

public class OnFrame : InitializedBehavior
{
	/// <summary>
	/// When set, exit evaluates the last seen clip once more at the exit normalized time, so a
	/// frame reached during the exit is announced.
	/// </summary>
	public bool updateOnExit;

	AnimationClip lastClip;
	int lastFrame;
	MovementController movement;

	protected override void Initialize ()
	{
		movement = this.animator.GetComponent<MovementController> ();
	}

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateEnter (animator, stateInfo, layerIndex);
		// Forces the following check to count as a change even if the same clip and frame were
		// last seen before.
		this.lastClip = null;
		this.CheckAnimation (animator.PrevailingAnimation (layerIndex).clip, stateInfo.normalizedTime);
	}

	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		this.CheckAnimation (animator.PrevailingAnimation (layerIndex).clip, stateInfo.normalizedTime);
	}

	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateExit (animator, stateInfo, layerIndex);

		if (this.updateOnExit && this.lastClip != null) {
			this.CheckAnimation (this.lastClip, stateInfo.normalizedTime);
		}
	}

	bool CheckAnimation (AnimationClip clip, float normalizedTime)
	{
		// A null clip gives -1 from GetFrame and is ignored, leaving lastClip and lastFrame
		// unchanged.
		int frame = clip.GetFrame (normalizedTime);
		if (frame < 0) {
			return false;
		}
		var changed = this.lastClip != clip || this.lastFrame != frame;
		this.lastClip = clip;
		this.lastFrame = frame;

		if (changed) {
			this.Announce ();
		}

		return changed;
	}

	void Announce ()
	{
		int count = this.lastClip.FrameCount ();
		// Wraps looped playback back into the clip and makes the index 1-based. For example, a
		// 30-frame clip at frame 45 gives 45 % 30 + 1 = 16.
		int index = this.lastFrame % count + 1;
		
		movement.FrameIndex = index;
	}
}
