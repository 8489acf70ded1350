/*
 * Writes a bool parameter when Set runs: either the fixed value or the inverse of the parameter's
 * current value.
 */
using UnityEngine;

public class SetBool : SetParameter
{
	public bool toggle;
	public bool value = true;

	protected override void Set ()
	{
		if (this.toggle) {
			// In toggle mode the written value is also stored back in the field, so the field
			// shows what was last set.
			this.value = !this.animator.GetBool (this.parameterId);
		}

		this.animator.SetBool (this.parameterId, this.value);
	}
}
