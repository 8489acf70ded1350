/*
 * Activates or deactivates its object depending on whether the screen's width-to-height ratio
 * meets the chosen condition.
 */
using UnityEngine;

public class ResolutionSpecific : Specific
{
	public ResolutionConditions condition;
	public enum ResolutionConditions {AspectRatioBiggerThan, AspectRatioLessThan, AspectRatioExact};
	public float value;

	protected override void CheckPlatform()
	{
		// Starts from the opposite of the action and flips only if the condition holds; 1920x1080
		// gives 1.78, which passes AspectRatioBiggerThan with value 1.5.
		negate = action == Action.Deactivate;
		gameObject.SetActive(negate);

		if (condition == ResolutionConditions.AspectRatioBiggerThan && ((float)Screen.width / (float)Screen.height) > value)
			gameObject.SetActive(!negate);
			
		if (condition == ResolutionConditions.AspectRatioLessThan && ((float)Screen.width / (float)Screen.height) < value)
			gameObject.SetActive(!negate);

		// Float equality here, so the ratio must match value exactly.
		if (condition == ResolutionConditions.AspectRatioExact && ((float)Screen.width / (float)Screen.height).Equals(value))
			gameObject.SetActive(!negate);
	}
}
