/*
 * Holds one tracked pointer's state. Initialize records id, position and start time, Update stores
 * the new state and this step's movement delta, and Dispense marks the pointer inactive. Drag
 * vector, previous position and drag time are derived from these.
 */
using UnityEngine;

public struct PointerData
{
    [System.Flags]
    public enum State
    {
        None		= 0,
        Down		= (1<<0),
        Pressed		= (1<<1),
        Up			= (1<<2),
    }

    /// <summary>
    /// Combines the three booleans into flags; down and pressed together give Down|Pressed, value
    /// 3.
    /// </summary>
    public static State GetState(bool down, bool pressed, bool up)
    {
        var state = State.None;
        state |= down ? State.Down : State.None;
        state |= pressed ? State.Pressed : State.None;
        state |= up ? State.Up : State.None;
        return state;
    }

    public bool active { get; private set; }
    public int id { get; private set; }
    public State state { get; private set; }
    public Vector2 position { get; private set; }
    public Vector2 delta { get; private set; }

    // start
    public Vector2 startPosition { get; private set; }
    public Vector2 dragVector { get { return position - startPosition; } }
    public float startTime { get; private set; }

    // last
    public Vector2 lastPosition { get { return position - delta; } }

    /// <summary>
    /// Uses unscaled real time, matching startTime, so it keeps counting while the time scale is
    /// zero.
    /// </summary>
    public float dragTime { get { return Time.realtimeSinceStartup - startTime; } }

    public void Initialize(int id, State state, Vector2 position)
    {
        active = true;
        this.id = id;
        this.state = state;
        this.position = position;
        startPosition = position;
        delta = Vector2.zero;
        startTime = Time.realtimeSinceStartup;
    }

    public void Update(State state, Vector2 position)
    {
        this.state = state;
        // Delta has to be taken before position is overwritten.
        delta = position - this.position;
        this.position = position;
    }

    public void Dispense()
    {
        active = false;
    }
}
