/*
 * Base for properties whose value is a UnityEvent, keeping one listener attached to whichever
 * event is currently stored. Assigning the field removes the listener from the old event, stores
 * the value, then adds the listener to the new event. Derived classes supply the add and remove
 * logic and HasAction. SubscribedEvent remembers the event that was actually subscribed, so
 * removal targets it.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public abstract class SubscriptionBase<T> : Property<T> where T : UnityEventBase
{
    protected abstract bool HasAction { get; }
    protected abstract void RemoveListener();
    protected abstract void AddListener();

    public Type SubsciptionType
    {
        // Reads the generic argument of the runtime event's base class. For example, a class
        // FloatEvent deriving from UnityEvent<float> yields float.
        get { return GetEventType(SubscribedEvent.GetType().BaseType); }
    }

    protected SubscriptionBase()
    { }

    public static Type GetEventType()
    {
        return GetEventType(typeof(T));
    }
    /// <summary>
    /// Returns null if it's not a typed event, else returns its single type argument
    /// </summary>
    public static Type GetEventType(Type typedEvent)
    {
        var types = typedEvent.GetGenericArguments();

        // UnityEvent<int> yields int, while a non-generic or two-argument event yields null.
        return types.Length == 1 ? types[0] : null;
    }

    protected virtual UnityEventBase SubscribedEvent { get; private set; }

    bool CanSubscribe
    {
        get { return SubscribedEvent != null && HasAction; }
    }

    protected override Property.Field field
    {
        set
        {
            // The order matters: unsubscribing after the assignment would remove the listener from
            // the new event instead of the old one.
            Unsubscribe();
            base.field = value;
            Subscribe();
        }
    }

    protected void Unsubscribe()
    {
        if (CanSubscribe)
            RemoveListener();
        // This is cleared even when no listener was removed, so Subscribe always starts from the
        // current Value.
        SubscribedEvent = null;
    }

    protected void Subscribe()
    {
        SubscribedEvent = Value;

        if (CanSubscribe)
            AddListener();
    }
}
