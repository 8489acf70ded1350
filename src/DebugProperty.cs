/*
 * Each frame, copies the value a subclass reads through propertyValue into the public value field
 * via the overridable Value setter, so the inspector shows a live reading.
 */
using UnityEngine;

public abstract class DebugProperty<T> : MonoBehaviour {
    public T value;

    protected virtual T Value { set { this.value = value; } }
    protected T DefaultValue { get { return default(T); } }
    protected abstract T propertyValue { get; }

    void Update() {
        Value = propertyValue;
    }
}
