/// <summary>
/// Sets the trigger parameter when Set runs, or clears it instead when reset is checked.
/// </summary>
public class SetTrigger : SetParameter
{
	public bool reset;

	protected override void Set ()
	{
		if (this.reset) {
			this.animator.ResetTrigger (this.parameterId);
		} else {
			this.animator.SetTrigger (this.parameterId);
		}
	}
}
