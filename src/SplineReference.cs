using System.Collections.Generic;
using UnityEngine;
using UnityDebugger;

/// <summary>
/// A serializable reference to a Spline object.
/// If it cannot find a Spline in its children or parents, it asserts.
/// </summary>
public class SplineReference : MonoBehaviour
{
	/// <summary>
	/// When a Spline is found in a parent,
	/// search in its children too
	/// </summary>
	[Tooltip("When a Spline is found in a parent, search in its children too")]
	public bool searchInFamily;

	/// <summary>
	/// The splines (hash of instanceIDs).
	/// </summary>
	private Dictionary<int, Spline> splines
		= new Dictionary<int, Spline>(1);

	public Spline FirstSpline
	{
		get
		{
			if (splines.Count == 0)
			{
				return null;
			}
			// This returns null when nothing was found. The first entry follows dictionary
			// enumeration order, not necessarily the order of adding.
			var enumerator = splines.GetEnumerator();
			enumerator.MoveNext();

			return enumerator.Current.Value;
		}
	}

	void Awake()
	{
		// This object and its children are searched first, and when a Spline is found there,
		// parents are never searched.
		Spline[] splines = GetComponentsInChildren<Spline>();
		if (splines.Length > 0)
		{
			AddSplines(splines);
			return;
		}

		var parentSpline = this.GetComponentInParents<Spline>();
		if (parentSpline != null)
		{
			if (searchInFamily)
			{
				// The parent's own Spline is included, since the search starts at the parent's
				// object.
				AddSplines(parentSpline.gameObject.GetComponentsInChildren<Spline>());
			}
			else
			{
				AddSpline(parentSpline);
			}
		}

		Debugger.Assert(this.splines.Count > 0, "SplineReference didn't find a Spline in " + this.GetPath());
	}

	/// <summary>
	/// Adds a spline.
	/// </summary>
	/// <param name="spline">Spline.</param>
	public void AddSpline(Spline spline)
	{
		// Entries are keyed by instance ID, so null and repeated splines are ignored.
		if (spline != null && !Contains(spline))
		{
			splines.Add(spline.GetInstanceID(), spline);
		}
	}

	/// <summary>
	/// Adds a collection of splines.
	/// </summary>
	/// <param name="splineCollection">Splines.</param>
	public void AddSplines(ICollection<Spline> splineCollection)
	{
		foreach (Spline spline in splineCollection)
		{
			AddSpline(spline);
		}
	}

	/// <summary>
	/// Contains the specified spline.
	/// </summary>
	/// <returns><c>true</c>, if spline exists, <c>false</c> otherwise.</returns>
	/// <param name="spline">Spline.</param>
	public bool Contains(Spline spline)
	{
		if (spline == null)
		{
			return false;
		}
		else
		{
			return splines.ContainsKey(spline.GetInstanceID());
		}
	}

} //SplineReference
