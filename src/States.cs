/// <summary>
/// The state callbacks of a StateMachineBehaviour, as flags so a field can pick several.
/// </summary>
[System.Flags]
public enum States
{
	Enter   = (1<<0),
	Update  = (1<<1),
	Exit    = (1<<2),
}
