/*
 * Fires a UnityEvent when a pointer press or release lands inside a screen rectangle given as
 * fractions of the camera's pixel size. Start turns that rectangle into pixels, redoes it on every
 * resolution change, and subscribes to InputManager down and/or up events as onDown and onUp
 * choose. OnDestroy removes these handlers. Each event must pass an active/enabled gate and then
 * the virtual ValidPointerData check, which subclasses can narrow.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class GeneralTapEvent : MonoBehaviour
{
    public bool checkActive = false;
    public bool onDown = false;
    public bool onUp = true;
    public UnityEvent tapEvent = null;
    [Tooltip("the valid rectangles in percent of screen space from bottom left corner")]
    public Rect validScreenSpace;
    /// <summary>
    /// Placeholder unit rectangle until Start computes the real pixel area.
    /// </summary>
    Rect validPixelSpace = new Rect(Vector2.zero, Vector2.one);

    void Start()
    {
        CalculateValidSpace(MainCamera.Instance.pixelWidth, MainCamera.Instance.pixelHeight);
        MainCamera.Behaviour.onResolutionChange += CalculateValidSpace;

        if (onDown)
        {
            InputManager.Instance.OnPointerDown += OnPointerEvent;
        }
        if (onUp)
        {
            InputManager.Instance.OnPointerUp += OnPointerEvent;
        }
    }

    void OnDestroy()
    {
        // These guards let teardown finish when either singleton is already gone.
        if (MainCamera.Behaviour != null)
        {
            MainCamera.Behaviour.onResolutionChange -= CalculateValidSpace;
        }
        if (InputManager.Instance != null)
        {
            // Both handlers are removed whatever onDown and onUp were; removing a handler that was
            // never added has no effect.
            InputManager.Instance.OnPointerDown -= OnPointerEvent;
            InputManager.Instance.OnPointerUp -= OnPointerEvent;
        }
    }

    void CalculateValidSpace(int camWidth, int camHeight)
    {
        validPixelSpace = new Rect(validScreenSpace.xMin * camWidth, 
            validScreenSpace.yMin * camHeight, 
            validScreenSpace.width * camWidth, 
            validScreenSpace.height * camHeight);
    }

    protected virtual bool ValidPointerData(PointerData pointerData)
    {
        return validPixelSpace.Contains(pointerData.position);
    }

    void OnPointerEvent(PointerData pointerData)
    {
        // Subscriptions stay in place until destroy, so without checkActive the event still fires
        // while the GameObject is inactive, as long as the component is enabled.
        if ((checkActive && isActiveAndEnabled)
            || (!checkActive && enabled))
        {
            var valid = ValidPointerData(pointerData);
            if (valid && tapEvent != null)
            {
                UnityDebugger.Debugger.Log("General Tap Event invoked of object " + this.GetPath());
                tapEvent.Invoke();
            }
        }
    }
}
