/// <summary>
/// The sub-state-machine callbacks of a StateMachineBehaviour, as flags so a field can pick both.
/// </summary>
[System.Flags]
public enum StateMachineStates
{
	Enter   = (1<<0),
	Exit    = (1<<1),
}
