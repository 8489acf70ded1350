/*
 * Extension helpers for Animator parameters and clips. They look parameters up by name or hash,
 * format a parameter's value as text, find which clip has the highest weight on a layer, and turn
 * a clip's normalized time into frame numbers.
 */
using UnityEngine;

public static class StateMachineExtensions
{
	/// <summary>
	/// A linear scan over all parameters; null when no parameter has that hash.
	/// </summary>
	public static AnimatorControllerParameter FindParameter (this Animator animator, int nameHash)
	{
		for (int i = 0; i < animator.parameterCount; i++) {
			var parameter = animator.GetParameter (i);
			if (parameter.nameHash == nameHash) {
				return parameter;
			}
		}
		return null;
	}
	
	public static AnimatorControllerParameter FindParameter (this Animator animator, string name)
	{
		return animator.FindParameter (Animator.StringToHash (name));
	}
	
	public static bool HasParameter (this Animator animator, int nameHash, AnimatorControllerParameterType parameterType)
	{
		var parameter = animator.FindParameter (nameHash);

		// False both for a missing parameter and for one of a different type.
		return parameter == null ? false : parameter.type == parameterType;
	}
	
	public static bool HasParameter (this Animator animator, string name, AnimatorControllerParameterType parameterType)
	{
		return animator.HasParameter (Animator.StringToHash (name), parameterType);
	}
	
	public static string GetAsString (this Animator animator, int parameterId)
	{
		// Reads the value with the getter matching the parameter's type. Missing parameters give
		// <NULL>, and triggers give () because their state is not read.
		var parameter = animator.FindParameter (parameterId);

		if (parameter == null) {
			return "<NULL>";
		}

		switch (parameter.type) {
		case AnimatorControllerParameterType.Bool:
			return animator.GetBool (parameterId).ToString();
		case AnimatorControllerParameterType.Int:
			return animator.GetInteger (parameterId).ToString();
		case AnimatorControllerParameterType.Float:
			return animator.GetFloat (parameterId).ToString();
		case AnimatorControllerParameterType.Trigger:
			return "()";
		default:
			return "unknown type " + parameter.type;
		}
	}

	public static string GetAsString (this Animator animator, string parameterName)
	{
		return animator.GetAsString (Animator.StringToHash (parameterName));
	}

	public static AnimatorClipInfo PrevailingAnimation (this Animator animator, int layerIndex)
	{
		// Starts from a default entry with weight 0, so only a clip with positive weight can win.
		// Ties keep the earlier clip because the comparison is strict. With no playing clips the
		// default entry is returned.
		AnimatorClipInfo prevailing = new AnimatorClipInfo ();

		var animationList = animator.GetCurrentAnimatorClipInfo (layerIndex);
		foreach (var clipInfo in animationList) {
			if (clipInfo.weight > prevailing.weight) {
				prevailing = clipInfo;
			}
		}

		return prevailing;
	}

	/// <summary>
	/// Tells whether the event's clip would be the one PrevailingAnimation picks on the event's
	/// layer, including its rule that ties go to the earlier clip.
	/// </summary>
	public static bool IsPrevailingAnimation (this AnimationEvent animationEvent, Animator animator)
	{
		// shortcut
		if (animationEvent.animatorClipInfo.weight > 0.5f) {
			return true;
		}
		
		// search all layers
		for (int layerIndex = 0; layerIndex < animator.layerCount; layerIndex++) {
			
			// skip all layers without same path
			if (animationEvent.animatorStateInfo.fullPathHash != animator.GetCurrentAnimatorStateInfo (layerIndex).fullPathHash) {
				// Only the first layer whose current state matches the event's state is examined;
				// its result is returned without looking at later layers.
				continue;
			}
			
			bool hasOtherClipEqualWeight = false;
			var animatorClipInfo = animator.GetCurrentAnimatorClipInfo (layerIndex);
			
			foreach (var aniClipInfo in animatorClipInfo) {
				if (aniClipInfo.clip == animationEvent.animatorClipInfo.clip) {
					// remember if we have seen this clip with the same weight
					if (aniClipInfo.weight == animationEvent.animatorClipInfo.weight) {
						hasOtherClipEqualWeight = true;
						continue;
					}
				}

				// Any heavier clip loses the event outright. An equal-weight clip loses it only if
				// it comes before the event's clip. For example, with A 0.4, B 0.4 and C 0.2, an
				// event for B fails at A, while an event for A passes.
				if (aniClipInfo.weight >= animationEvent.animatorClipInfo.weight) {
					if (aniClipInfo.weight > animationEvent.animatorClipInfo.weight) {
						return false;
					}

					if (!hasOtherClipEqualWeight) {
						return false;
					}
				}
			}
			
			// False when the event's clip, at its weight, was not found in this layer's current
			// clips.
			return hasOtherClipEqualWeight;
		}
		
		return false;
	}

	/// <summary>
	/// Total frames, rounded: a 1.0-second clip at 30 fps gives 30. A null clip gives 0.
	/// </summary>
	public static int FrameCount (this AnimationClip animationClip)
	{
		if (animationClip == null) {
			return 0;
		}

		return (int)System.Math.Round (animationClip.length * animationClip.frameRate);
	}

	/// <summary>
	/// Truncates to the frame being played, so 0.5 of a 30-frame clip gives frame 15. Normalized
	/// times above 1 from looping give frames past the end, and a null clip gives -1.
	/// </summary>
	public static int GetFrame (this AnimationClip animationClip, float normalizedTime)
	{
		if (animationClip == null) {
			return -1;
		}

		return (int)(animationClip.length * animationClip.frameRate * normalizedTime);
	}
}
