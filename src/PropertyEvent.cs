using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Reads a Property value from a given Property and invokes a PropertyEventChanged event.
/// </summary>
public abstract class PropertyEvent<T> : MonoBehaviour {

	public bool syncOnUpdate;

	public bool syncOnFixedUpdate;

	[Button("Sync")]
	public ButtonCallback sync;

	/// <summary>
	/// Reads the value on every call.
	/// </summary>
	public abstract void Sync();

	void Update()
	{
		// Both flags may be set at once, syncing in both loops.
		if(syncOnUpdate)
		{
			Sync();
		}
	}

	void FixedUpdate()
	{
		if(syncOnFixedUpdate)
		{
			Sync();
		}
	}
}

public class PropertyEventFloat : PropertyEvent<float>
{
	public PropertyFloat property;

	public UnityEventFloat syncEvent;

	public override void Sync()
	{
		// Fires even when the value has not changed since the last sync.
		syncEvent.Invoke(property.Value);
	}


}
