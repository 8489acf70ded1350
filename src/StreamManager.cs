/*
 * Activates streamables as this object's x approaches them and deactivates them once it has passed
 * their right edge. Objects waiting to be activated are sorted by position x, and active ones by
 * bounds max x. Update consumes both lists from the smallest key, and this class never puts
 * removed entries back.
 */
using System.Collections.Generic;
using UnityEngine;

public class StreamManager : SingletonBehavior<StreamManager>
{
	public Streamable[] streamables;
	public float lookAheadOffset = 100;

	public bool autoDeactivate = true;

	/// <summary>
	/// SortedList keys must be unique, so equal x values are nudged down by 0.01 when entries are
	/// added.
	/// </summary>
	SortedList<float, Streamable> sortedStreamables = new SortedList<float, Streamable> ();
	SortedList<float, Streamable> cleanUpStreamables = new SortedList<float, Streamable> ();

	void Start ()
	{
		for (int i = 0; i < streamables.Length; i++)
			Add (streamables [i]);
	}

	void Update ()
	{
		// For a manager at x 500 with offset 100, objects whose right edge is below 400 are
		// deactivated, and those at or before 600 are activated.
		var trigger_x = this.transform.position.x - this.lookAheadOffset;
		while (cleanUpStreamables.Count > 0 && cleanUpStreamables.Keys [0] < trigger_x) {
			var streamable = cleanUpStreamables.Values [0];
			streamable.Deactivate ();
			cleanUpStreamables.RemoveAt (0);
		}

		var activate_before_x = this.transform.position.x + this.lookAheadOffset;
		while (sortedStreamables.Count > 0 && sortedStreamables.Keys [0] <= activate_before_x) {
			var streamable = sortedStreamables.Values [0];
			var max_x = streamable.gameObject.GetBounds ().max.x;
			// Same max x values are nudged as in Add, since the key must be unique.
			while (cleanUpStreamables.ContainsKey (max_x))
				max_x -= 0.01f;
			cleanUpStreamables.Add (max_x, streamable);
			streamable.Activate ();
			sortedStreamables.RemoveAt (0);
		}
	}

	public void Add (Streamable streamable)
	{
		var x = streamable.transform.position.x;
		int loopCounter = 0;
		while (sortedStreamables.ContainsKey (x)) {
			x -= 0.01f;
			loopCounter++;
			// After 101 unsuccessful nudges the streamable is logged and not added, so it is never
			// activated.
			if (loopCounter > 100) {
				Debug.Log ("So ein missed: " + streamable.transform.position.x);
				return;
			}
		}
		sortedStreamables.Add (x, streamable);
	}

	/// <summary>
	/// Turns on every object in the inspector array directly, without changing either sorted list,
	/// so Update may still deactivate them later.
	/// </summary>
	public void ForceActivateAll ()
	{
		for (var i = 0; i < streamables.Length; ++i) {
			streamables [i].gameObject.SetActive (true);
		}
	}
}
