using System;
using UnityEngine;

/// <summary>
/// Base class for ranges.
/// </summary>
public abstract class Range {}

/// <summary>
/// A range that when 'get' returns a value between 'Minimum' and 'Maximum'.
/// </summary>
/// <typeparam name="T">One of the types available: RangeIntegers, RangeFloats</typeparam>
public abstract class Range<T> : Range {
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
