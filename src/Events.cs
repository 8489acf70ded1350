/*
 * Adapts UnityEvents to listeners that take a fixed callback shape. The generic Subscription<T>
 * forwards a UnityAction<T> directly to a UnityEvent<T>, and the four small serializable
 * subclasses fix T to float, int, Vector2 or Vector3. The non-generic Subscription takes a
 * parameterless UnityAction and can attach it to a plain UnityEvent or to a UnityEvent<T> of a few
 * known argument types, discarding the argument. In both, assigning Action removes the old
 * listener before storing the new one and adding it again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityDebugger;

[System.Serializable]
public class SubscriptionFloat : Subscription<float>
{

}

[System.Serializable]
public class SubscriptionInt : Subscription<int>
{

}

[System.Serializable]
public class SubscriptionVec2 : Subscription<Vector2>
{

}

[System.Serializable]
public class SubscriptionVec3 : Subscription<Vector3>
{

}

/// <summary>
/// Accepts any UnityEventBase subclass. The typed SubscribedEvent property casts the stored event
/// to a parameterless UnityEvent, so that cast throws InvalidCastException when the event takes an
/// argument. AddListener and RemoveListener use that exception to switch to the typed path.
/// </summary>
[System.Serializable]
public class Subscription : SubscriptionBase<UnityEngine.Events.UnityEventBase>
{
	UnityEvent SubscribedEvent { get { return (UnityEvent)base.SubscribedEvent; } }
	UnityAction action;

	protected override bool HasAction { get { return action != null; } }

	/// <summary>
	/// The old delegate must be removed while action still holds it, so Unsubscribe runs before the
	/// new value is stored and Subscribe runs after.
	/// </summary>
	public UnityAction Action { set { CheckDirty(); Unsubscribe(); action = value; Subscribe(); } }

	public override bool IsCompatible(System.Type checkType)
	{
		return checkType.IsSubclassOf(typeof(UnityEventBase));
	}

	protected override void RemoveListener()
	{
		try
		{
			SubscribedEvent.RemoveListener(action);
		}
		catch (System.InvalidCastException e)
		{
			// Reached when the event takes an argument. The argument type reported by the base
			// class picks which UnityEvent<T> cast to use, and the matching Convert overload is
			// then removed.
			System.Type type = SubsciptionType;
			type.AssertNotNull("eventType", Subscribed);

			if (type == typeof(float))
			{
				((UnityEvent<float>)base.SubscribedEvent).RemoveListener(Convert);
			}

			else if (type == typeof(int))
			{
				((UnityEvent<int>)base.SubscribedEvent).RemoveListener(Convert);
			}

			else if (type == typeof(Vector2))
			{
				((UnityEvent<Vector2>)base.SubscribedEvent).RemoveListener(Convert);
			}

			else if (type == typeof(Vector3))
			{
				((UnityEvent<Vector3>)base.SubscribedEvent).RemoveListener(Convert);
			}

			else if (type == typeof(Collision))
			{
				((UnityEvent<Collision>)base.SubscribedEvent).RemoveListener(Convert);
			}

			else if (type == typeof(Collider))
			{
				((UnityEvent<Collider>)base.SubscribedEvent).RemoveListener(Convert);
			}

			else if (type == typeof(TouchData))
			{
				((UnityEvent<TouchData>)base.SubscribedEvent).RemoveListener(Convert);
			}
		}
	}

	protected override void AddListener()
	{
		try
		{
			SubscribedEvent.AddListener(action);
		}
		catch (System.InvalidCastException e)
		{
			// Collision and Collider have no Convert overload of their own, so they bind to
			// Convert(object). Any argument type not listed here is logged as an error, and no
			// listener is added.
			System.Type type = SubsciptionType;
			type.AssertNotNull("eventType", Subscribed);

			if (type == typeof(float))
			{
				((UnityEvent<float>)base.SubscribedEvent).AddListener(Convert);
			}

			else if (type == typeof(int))
			{
				((UnityEvent<int>)base.SubscribedEvent).AddListener(Convert);
			}

			else if (type == typeof(Vector2))
			{
				((UnityEvent<Vector2>)base.SubscribedEvent).AddListener(Convert);
			}

			else if (type == typeof(Vector3))
			{
				((UnityEvent<Vector3>)base.SubscribedEvent).AddListener(Convert);
			}

			else if (type == typeof(Collision))
			{
				((UnityEvent<Collision>)base.SubscribedEvent).AddListener(Convert);
			}

			else if (type == typeof(Collider))
			{
				((UnityEvent<Collider>)base.SubscribedEvent).AddListener(Convert);
			}
			else if (type == typeof(TouchData))
			{
				((UnityEvent<TouchData>)base.SubscribedEvent).AddListener(Convert);
			}
			else
				Debugger.LogError("Yet unsupported type for event convertion: " + type.Name);
		}
	}

	/// <summary>
	/// Each Convert overload drops the event's argument and calls the parameterless action, so one
	/// callback can serve events of any listed argument type.
	/// </summary>
	void Convert(object param)
	{
		action();
	}

	void Convert(float param)
	{
		action();
	}

	void Convert(int param)
	{
		action();
	}

	void Convert(Vector2 param)
	{
		action();
	}

	void Convert(Vector3 param)
	{
		action();
	}

	void Convert(TouchData param)
	{
		action();
	}
}

/// <summary>
/// Has no cast fallback. The event and the action share T, so listeners are added and removed
/// directly.
/// </summary>
public class Subscription<T> : SubscriptionBase<UnityEvent<T>>
{
	UnityEvent<T> SubscribedEvent { get { return (UnityEvent<T>)base.SubscribedEvent; } }
	UnityAction<T> action;

	protected override bool HasAction { get { return action != null; } }

	public UnityAction<T> Action { set { CheckDirty(); Unsubscribe(); action = value; Subscribe(); } }

	protected override void RemoveListener()
	{
		SubscribedEvent.RemoveListener(action);
	}

	protected override void AddListener()
	{
		SubscribedEvent.AddListener(action);
	}
}
