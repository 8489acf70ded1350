/*
 * Sets a float parameter to a value drawn from range by Random, or to range's x value when x and y
 * are equal.
 */
using UnityEngine;

public class SetFloat : SetParameter
{
	public Vector2 range;

	protected override void Set ()
	{
		var value = this.range [0] == this.range [1] ? this.range [0] : this.range.Random ();

		this.animator.SetFloat (this.parameterId, value);
	}
}
