/*
 * Forwards animator parameter writes to one AnimatorParameter object, so event subscriptions and
 * inspector callbacks can set a float, int, bool or trigger without touching the Animator
 * directly. The hidden obsolete fields are kept only so old serialized data still loads. None of
 * the methods shown here read them.
 */
using System;
using UnityEngine;

public class AnimatorParameterController : MonoBehaviour
{
	public enum ParameterType
	{
		Float = 0,
		Int = 1,
		Bool = 2,
		Trigger = 3
	}

	[HideInInspector]
	[Obsolete("Use 'AnimatorParameter' instead")]
	public Animator animator;

	[HideInInspector]
	[Obsolete("Use 'AnimatorParameter' instead")]
	public float value;

	[HideInInspector]
	[Obsolete("Use 'AnimatorParameter' instead")]
	public string parameterName;

	[HideInInspector]
	[Obsolete("Use 'OnEvent' instead")]
	public TriggerEvents trigger;

	[HideInInspector]
	[Obsolete("Use 'AnimatorParameter' instead")]
	public ParameterType type = ParameterType.Trigger;

	public AnimatorParameter animatorParameter;

	public Subscription onEvent;

	public string AnimatorParameter
	{
		get
		{
			return animatorParameter.Parameter;
		}
		set
		{
			animatorParameter.Parameter = value;
		}
	}

	private void OnValidate()
	{
	}

	private void Start()
	{
		// This runs before the subscription is wired, so the parameter is prepared before any
		// event can fire SetParameter.
		animatorParameter.OnValidate();
		onEvent.Action = SetParameter;
	}

	public void SetParameter()
	{
		animatorParameter.SetParameter();
	}

	public void Set(bool value)
	{
		animatorParameter.Set(value);
	}

	public void Set(int value)
	{
		animatorParameter.Set(value);
	}

	public void Set(float value)
	{
		animatorParameter.Set(value);
	}

	public void SetBoolTrue()
	{
		Set(true);
	}

	public void SetBoolFalse()
	{
		Set(false);
	}
}
