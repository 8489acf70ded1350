/*
 * Forwards Unity's renderer visibility callbacks as UnityEvents; Unity only sends these messages
 * to objects with a Renderer, hence the requirement.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Renderer))]
public class VisibleEvent : MonoBehaviour {

    public UnityEvent becameVisible;
    public UnityEvent becameInvisible;

    void OnBecameVisible()
    {
        becameVisible.Invoke();
    }

    void OnBecameInvisible()
    {
        becameInvisible.Invoke();
    }
}
