using System;
using UnityEngine;

/// <summary>
/// Range of integers.
/// </summary>
[Serializable]
public class RangeIntegers : Range<int>
{

    /// <summary>
    /// Returns a random value between 'Minimum' and 'Maximum'.
    /// </summary>
    public override int Random {
		get {
            // Integer Random.Range excludes the maximum, so +1 makes Maximum reachable.
            return UnityEngine.Random.Range(Minimum, Maximum + 1);
		}
	}
}
