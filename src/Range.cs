using System;
using UnityEngine;

public abstract class Range<T> {
	#region Fields
	[Tooltip("Minimum value (inclusive)")]
	public T Minimum;
	[Tooltip("Maximum value (inclusive)")]
	public T Maximum;
	#endregion

	#region Properties
	/// <summary>
	/// Subclasses define how a value is picked from this range.
	/// </summary>
	public abstract T Random { get; }
	#endregion
}
