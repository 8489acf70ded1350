/*
 * Keeps one static instance per component type T: the base class registers a component on enable,
 * clears it on disable, and throws if a second one enables or an unregistered one disables. The
 * lazy variant creates a new GameObject holding T the first time Instance is read. Its overrides
 * skip the base checks when the component is already registered or nothing is registered.
 */
using UnityEngine;

public class SingletonBehavior<T> : MonoBehaviour where T: SingletonBehavior<T>
{
    protected static T instance;
    public static T Instance { get { return instance; } }

    protected virtual void OnEnable()
    {
        if (instance == null)
        {
            instance = (T)this;
        }
        else
        {
            throw new System.Exception("Only one SingletonBehavior of type " + typeof(T).Name + " possible!");
        }
    }

    protected virtual void OnDisable()
    {
        // Disabling a component that is not the registered one throws rather than clearing another
        // object's registration.
        if (instance == this)
        {
            instance = null;
        }
        else
        {
            throw new System.Exception("Only one SingletonBehavior of type " + typeof(T).Name + " possible!");
        }
    }
}

public class SingletonBehaviorLazy<T> : SingletonBehavior<T>
    where T: SingletonBehaviorLazy<T>
{
    static public void Instantiate()
    {
        if (instance == null)
        {
            GameObject gameObject = new GameObject(typeof(T).Name + " Singleton");
            instance = gameObject.AddComponent<T>();
        }
    }
    /// <summary>
    /// Hides the base Instance so that reads through the lazy type create the object on demand.
    /// </summary>
    public new static T Instance
    {
        get
        {
            Instantiate();
            return instance;
        }
    }

    protected override void OnEnable()
    {
        if (instance != this)
        {
            base.OnEnable();
        }
    }

    protected override void OnDisable()
    {
        // With nothing registered, the base check would fail and throw, so the base call is
        // skipped.
        if (instance != null)
        {
            base.OnDisable();
        }
    }
}
