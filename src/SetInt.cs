/*
 * Sets an int parameter from range, whose two ends are kept as whole numbers.
 */
using UnityEngine;

public class SetInt : SetParameter
{	
	[SerializeField]
	Vector2 range;

	public Vector2 Range {
		get {
			return this.range;
		}
		set {
			// Both ends are truncated toward zero, so (1.7, 4.2) is stored as (1, 4).
			this.range [0] = (int)value [0];
			this.range [1] = (int)value [1];
		}
	}

	/// <summary>
	/// Unity calls this when the value changes in the inspector; passing range back through the
	/// setter strips any fractions typed there.
	/// </summary>
	void OnValidate ()
	{
		this.Range = this.range;
	}

	protected override void Set ()
	{
		// Equal ends give that value directly; otherwise the value comes from RandomInt.
		var value = this.range [0] == this.range [1] ? (int)this.range [0] : this.range.RandomInt ();
		
		this.animator.SetInteger (this.parameterId, value);
	}
}
