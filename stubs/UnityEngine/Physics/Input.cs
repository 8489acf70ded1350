// Stand-in for the engine's Input, Touch, TouchPhase and KeyCode (UnityEngine): mouse, keys and touches as the host sets them for the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Only a subset of Unity's key codes is defined here; the values that are given match Unity's,
    /// but keys such as the function keys and the keypad have no member.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308
    }

    public class Input
    {
        const int ButtonCount = 3;

        static Vector3 mouse;
        static readonly bool[] buttons = new bool[ButtonCount];
        static readonly bool[] buttonsDown = new bool[ButtonCount];
        static readonly bool[] buttonsUp = new bool[ButtonCount];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        /// <summary>
        /// This gives back whatever z the host last passed to SetMousePosition, whereas Unity's
        /// mousePosition always has z at 0.
        /// </summary>
        public static Vector3 mousePosition => mouse;
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < ButtonCount && buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < ButtonCount && buttonsDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < ButtonCount && buttonsUp[button];
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        // ---- Host-facing part (example/ and tests/): set before EngineHost.Step; state holds until
        // changed, Down/Up are true for the frame in which the state changed. ----

        public static void SetMousePosition(Vector3 position)
        {
            mouse = position;
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (button < 0 || button >= ButtonCount)
            {
                throw new ArgumentOutOfRangeException(nameof(button));
            }
            if (buttons[button] != pressed)
            {
                buttons[button] = pressed;
                (pressed ? buttonsDown : buttonsUp)[button] = true;
            }
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed ? keys.Add(key) : keys.Remove(key))
            {
                (pressed ? keysDown : keysUp).Add(key);
            }
        }

        public static void SetTouches(params Touch[] touches)
        {
            touchList = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        internal static void EndFrameInternal()
        {
            Array.Clear(buttonsDown, 0, ButtonCount);
            Array.Clear(buttonsUp, 0, ButtonCount);
            keysDown.Clear();
            keysUp.Clear();
        }

        // Called by EngineHost.Reset: clears input and puts every static setting of this part
        // (screen, quality, gravity, contacts, main camera cache) back to its default.
        internal static void ResetForHost()
        {
            mouse = Vector3.zero;
            Array.Clear(buttons, 0, ButtonCount);
            keys.Clear();
            touchList = new Touch[0];
            EndFrameInternal();
            Screen.ResetInternal();
            QualitySettings.ResetInternal();
            Physics.ResetInternal();
            Camera.ResetInternal();
        }
    }
}
