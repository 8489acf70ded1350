/*
 * A Delay whose duration is taken from range.Random() each time a delay starts.
 */
using UnityEngine;

public class DelayRandom : Delay
{
	public Vector2 range = new Vector2(0, 1);

	protected override float Duration{
		get {return range.Random();}
	}
}
