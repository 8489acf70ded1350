/*
 * Animates the Amplify Color effect's BlendAmount from its current value to target over duration
 * seconds, shaped by the smoothing curve. StartBlending enables the effect and launches the
 * coroutine, which writes the exact target at the end.
 */
using System.Collections;

using UnityEngine;

// provides control of the Amplify Color effect

public class BlendAmplifyColor : MonoBehaviour
{

	public AmplifyColorEffect colorEffect;

	public float target;
	
	private float startValue;
	
	public float duration = 3.0f;
	
	public AnimationCurve smoothing = new AnimationCurve();

	void Start()
	{
		if (colorEffect == null)
		{
			colorEffect = GetComponent<AmplifyColorEffect>();
		}
	}


	public void StartBlending()
	{
		if (colorEffect == null)
		{
			return;
		}
		
		colorEffect.enabled = true;

		startValue = colorEffect.BlendAmount;

		// Stopping first means a new call restarts from the current amount instead of running two
		// blends at once.
		StopAllCoroutines();
		StartCoroutine(Blend());
	}	

	private IEnumerator Blend()
	{
		float startTime = Time.time;

		float timePassed = 0f;
		
		while (timePassed < duration)
		{
			float blendValue = startValue + smoothing.Evaluate(timePassed/duration)*(target - startValue);
			colorEffect.BlendAmount = blendValue;
						
			timePassed = Time.time - startTime;
						
			yield return null;
		}

		colorEffect.BlendAmount = target;
	}	
}
