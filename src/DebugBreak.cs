using UnityEngine;

/// <summary>
/// A component for adding breakpoints
/// </summary>
public class DebugBreak : MonoBehaviour
{
	void Start()
	{
	}

	/// <summary>
	/// Set a breakpoint from code.
	/// </summary>
    public static void BreakPoint() {
        // The unused local exists only so a debugger breakpoint can be placed on this line.
        bool breakpoint = true; // set breakpoint here
    }
	/// <summary>
	/// Set a breakpoint with an optional condition.
	/// </summary>
	/// <remarks>
	/// The breakpoint will only be set if the condition is true.
	/// </remarks>
	/// <param name="condition">The breakpoints condition.</param>
	public static void BreakPoint(bool condition) {
		if (condition) {
			BreakPoint();
		}
    }

	/// <summary>
	/// Set a break point from an event.
	/// </summary>
	/// <remarks>
	/// This is useful as an Action or CallbackVoid only accepts void return types.
	/// Note that a method can be called from different events, so the break point will fire from all of them.
	/// </remarks>
	public void Break()
	{
		// A disabled component does not break, which lets the breakpoint be switched off in the
		// inspector.
		if (this.enabled)
		{
			BreakPoint();
		}
	}
}
