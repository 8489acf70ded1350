using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the engine's touches, the mouse and the enabled controller cursors once per frame and
/// reports every pointer as PointerData: OnPointerDown on its first frame, OnPointer on every frame
/// it is held (the first one included) and OnPointerUp on its release. Pointer ids are the ones the
/// event system gives: the finger id for touches, -1 for the left mouse button and cursorId for
/// cursors, so they can be matched with PointerEventData.pointerId.
/// Deciding what is a tap, a drag or a hold is left to the listeners; thresholds holds the values
/// they use for it.
/// </summary>
public class InputManager : SingletonBehavior<InputManager>
{
    /// <summary>
    /// The event system's id for the left mouse button.
    /// </summary>
    private const int MOUSE_POINTER_ID = -1;

    public Platform.PlatformThresholds thresholds;

    public event Action<PointerData> OnPointerDown;
    public event Action<PointerData> OnPointer;
    public event Action<PointerData> OnPointerUp;

    /// <summary>
    /// Last data of every pointer seen; released pointers stay here, inactive, until their id is
    /// pressed again.
    /// </summary>
    private readonly Dictionary<int, PointerData> pointers = new Dictionary<int, PointerData>();

    private readonly List<int> reported = new List<int>();
    private readonly List<int> vanished = new List<int>();

    /// <summary>
    /// The latest data of the pointer, also after its release. An unknown id gives an inactive
    /// PointerData at (0, 0).
    /// </summary>
    public PointerData GetPointerData(int pointerId)
    {
        PointerData pointerData;
        pointers.TryGetValue(pointerId, out pointerData);
        return pointerData;
    }

    /// <summary>
    /// True from the pointer's down until its release has been reported.
    /// </summary>
    public bool IsPointerPressed(int pointerId)
    {
        PointerData pointerData;
        return pointers.TryGetValue(pointerId, out pointerData) && pointerData.active;
    }

    void Update()
    {
        reported.Clear();

        int touchCount = Input.touchCount;
        for (int i = 0; i < touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            bool up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            Report(touch.fingerId, touch.phase == TouchPhase.Began, !up, up, touch.position);
        }

        // On touch screens the engine also turns the first touch into mouse input; the mouse is
        // read only while there are no touches, so a finger is not reported twice.
        if (touchCount == 0)
        {
            Report(MOUSE_POINTER_ID, Input.GetMouseButtonDown(0), Input.GetMouseButton(0), Input.GetMouseButtonUp(0), Input.mousePosition);
        }

        // Each enabled cursor with a controller is one more pointer.
        for (int i = 0; i < CursorInput.enabledCursors.Count; ++i)
        {
            CursorInput cursor = CursorInput.enabledCursors[i];
            if (cursor.HasController())
            {
                Report(cursor.cursorId, cursor.GetMouseButtonDown(0), cursor.GetMouseButton(0), cursor.GetMouseButtonUp(0), cursor.mousePosition);
            }
        }

        // A pressed pointer that was not read this frame (a touch gone without an end phase, a
        // disabled cursor) is released where it was last seen.
        vanished.Clear();
        foreach (var pointer in pointers)
        {
            if (pointer.Value.active && !reported.Contains(pointer.Key))
            {
                vanished.Add(pointer.Key);
            }
        }
        foreach (int pointerId in vanished)
        {
            Report(pointerId, false, false, true, pointers[pointerId].position);
        }
    }

    /// <summary>
    /// Updates one pointer from this frame's reading and raises its events. A pointer that is held
    /// but was not known yet (pressed before this manager ran) starts with a down; a release of an
    /// unknown pointer, or a mouse that only hovers, is not reported.
    /// </summary>
    private void Report(int pointerId, bool down, bool pressed, bool up, Vector2 position)
    {
        reported.Add(pointerId);

        PointerData pointerData;
        bool known = pointers.TryGetValue(pointerId, out pointerData) && pointerData.active;
        if (!known && !down && !pressed)
        {
            return;
        }

        PointerData.State state = PointerData.GetState(down || !known, pressed, up);
        if (known)
        {
            pointerData.Update(state, position);
        }
        else
        {
            pointerData.Initialize(pointerId, state, position);
        }
        pointers[pointerId] = pointerData;

        // Listeners may subscribe or unsubscribe while they are called; each event calls the
        // listeners it had when it was raised.
        if ((state & PointerData.State.Down) != 0 && OnPointerDown != null)
        {
            OnPointerDown(pointerData);
        }
        if ((state & PointerData.State.Pressed) != 0 && OnPointer != null)
        {
            OnPointer(pointerData);
        }
        if ((state & PointerData.State.Up) != 0)
        {
            if (OnPointerUp != null)
            {
                OnPointerUp(pointerData);
            }
            pointerData.Dispense();
            pointers[pointerId] = pointerData;
        }
    }
}
