using UnityEngine;
using System;

/// <summary>
/// Range of floats.
/// </summary>
[Serializable]
public class RangeFloats : Range<float>
{

    /// <summary>
    /// Returns a random value between 'Minimum' and 'Maximum'.
    /// </summary>
    public override float Random {
		get {
			// Float Random.Range includes both ends, so no adjustment is needed.
			return UnityEngine.Random.Range(Minimum, Maximum);
		}
	}
}
