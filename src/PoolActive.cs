using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled object that only exists when it is active (active GameObject that has it attached, or manually enabled).
/// </summary>
public class PoolActive<T> : MonoBehaviour where T : PoolActive<T>
{
	/// <summary>
	/// A pool of active objects, grouped by the most derived type.
	/// </summary>
	static Dictionary<Type, Dictionary<PoolActive<T>, T>> _pool = new Dictionary<Type, Dictionary<PoolActive<T>, T>>();

	/// <summary>
	/// Logs the pools for debugging purposes.
	/// </summary>
	public static void LogPools()
	{
		foreach(var pool in _pool)
		{
			Debug.LogFormat("PoolActive<{0}>.Count: {1}", pool.Key.Name, pool.Value.Count);
		}
	}

	/// <summary>
	/// Gets the number of obejcts active at the moment.
	/// </summary>
	public static int Count
	{
		// Counts objects registered under T itself, which includes derived types.
		get { return GetObjects().Count; }
	}

	/// <summary>
	/// Gets the first object found of given type and derivatives, or null if there are none.
	/// </summary>
	public static T GetFirst()
	{
		return GetObjects(typeof(T)).First();
	}

	/// <summary>
	/// Gets a collection of all objects currently active of type T and derivatives.
	/// </summary>
	public static ICollection<T> GetObjects()
	{
		return GetObjects(typeof(T));
	}

	/// <summary>
	/// Gets a collection of all objects currently active of type P and derivatives.
	/// </summary>
	public static ICollection<T> GetObjects<P>() where P : PoolActive<T>
	{
		return GetObjects(typeof(P));
	}

	/// <summary>
	/// Gets a collection of all objects currently active of given type and its derivatives.
	/// </summary>
	public static ICollection<T> GetObjects(Type type)
	{
		// Returns the live Values view, so enabling or disabling an object while iterating it
		// throws.
		return GetPool(type).Values;
	}

	/// <summary>
	/// Gets the internal pool of objects for given type.
	/// </summary>
	static Dictionary<PoolActive<T>, T> GetPool(Type type)
	{
		Dictionary<PoolActive<T>, T> pool;

		// Pools are created on first request, so an unseen type gives an empty registered pool,
		// never null.
		if (!_pool.TryGetValue(type, out pool))
		{
			pool = new Dictionary<PoolActive<T>, T>();
			_pool[type] = pool;
		}

		return pool;
	}

	/// <summary>
	/// Adds self to proper pools on enable.
	/// </summary>
	protected virtual void OnEnable()
	{
		// Overrides must call base, or the object never enters the pools. Registration covers the
		// concrete type and every base up to, but not including, PoolActive<T>.
		var type = GetType();
		do
		{
			// Add throws if this object is already registered under the type.
			GetPool(type).Add(this, (T)this);
			type = type.BaseType;
		} while (type.IsSubclassOf(typeof(PoolActive<T>)));
	}

	/// <summary>
	/// Removes self from proper pools on disable.
	/// </summary>
	protected virtual void OnDisable()
	{
		var type = GetType();
		do
		{
			// Mirrors OnEnable exactly; Remove on an absent key just returns false.
			GetPool(type).Remove(this);
			type = type.BaseType;
		} while(type.IsSubclassOf(typeof(PoolActive<T>)));
	}
}
