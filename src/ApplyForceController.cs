/*
 * Drives a set of ApplyForce components together, scaling each push by a factor taken from range,
 * so touch input or wind moves them all alike.
 */
using System;
using UnityEngine;

public class ApplyForceController : PooledDeactivatable
{
	public ApplyForce[] components;

	public Vector2 range;

	public bool changeForceToImpulse;

	public float windFactor = 1f;

	public void ApplyRandomize(TouchData touchData)
	{
		if (isActiveAndEnabled)
		{
			// The factor is drawn once per call, so every component gets the same one. For
			// example, range (0.5, 2) might give 1.3 for all of them.
			float randomized = UnityEngine.Random.Range(range.x, range.y);
			for (int i = 0; i < components.Length; i++)
			{
				if (components[i] != null)
				{
					if (changeForceToImpulse)
					{
						components[i].mode = ForceMode.Impulse;
					}
					components[i].ApplyControlled(touchData.worldPoint, randomized);
				}
			}
		}
	}

	public void ApplyChangeDirection(TouchData touchData)
	{
		if (!isActiveAndEnabled)
		{
			return;
		}
		// Integer Random.Range excludes its maximum, so pick is 0 or 1. The factor is therefore
		// exactly range.x or range.y, each about half the time.
		int pick = UnityEngine.Random.Range(0, 2);
		for (int i = 0; i < components.Length; i++)
		{
			if (components[i] != null)
			{
				if (changeForceToImpulse)
				{
					components[i].mode = ForceMode.Impulse;
				}
				if (pick == 0)
				{
					components[i].ApplyControlled(touchData.worldPoint, range.x);
				}
				else
				{
					components[i].ApplyControlled(touchData.worldPoint, range.y);
				}
			}
		}
	}

	public void ApplyWind(Vector3 direction, float strength)
	{
		if (!isActiveAndEnabled)
		{
			return;
		}
		for (int i = 0; i < components.Length; i++)
		{
			if (components[i] != null)
			{
				if (changeForceToImpulse)
				{
					// Mode changes persist on the components: a later touch sets Impulse again,
					// and wind sets Force.
					components[i].mode = ForceMode.Force;
				}
				components[i].ApplyWind(direction * windFactor, strength);
			}
		}
	}
}
