/*
 * Animator state behaviour that runs on entering or on leaving its state, as chosen by state. It
 * multiplies the displace-distance float on the material of a Character-tagged animator's child
 * Visuals renderer by displaceDistanceFactor.
 */
using UnityEngine;

public class AdaptDisplaceDistance : StateMachineBehaviour {

	public State state;
	public float displaceDistanceFactor = 1;
	public enum State
	{
		OnEnter,
		OnExit
	}

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (state == State.OnEnter)
		{
			Adapt(animator);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (state == State.OnExit)
		{
			Adapt(animator);
		}
	}

	private void Adapt(Animator animator)
	{
		if (animator.CompareTag("Character"))
		{
			var visuals = animator.transform.Find("Visuals");
			if (visuals != null)
			{
				var renderer = visuals.GetComponent<Renderer>();
				if (renderer != null)
				{
					var displaceDistance = renderer.material.GetFloat(ShaderProperyIDs._DrawnAnimationDisplaceDistance);
					// The factor compounds: with a factor of 2, three entries leave the distance
					// eight times its starting value.
					displaceDistance *= displaceDistanceFactor;
					renderer.material.SetFloat(ShaderProperyIDs._DrawnAnimationDisplaceDistance, displaceDistance);
				}
			}
		}
	}
}
