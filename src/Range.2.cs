using UnityEngine;

/// <summary>
/// Base class for ranges.
/// </summary>
public abstract class Range {}

/// <summary>
/// A range that when 'get' returns a value between 'Minimum' and 'Maximum'.
/// </summary>
/// <typeparam name="T">One of the types available: RangeIntegers, RangeFloats</typeparam>
public abstract class Range<T> : Range
{
	/// <summary>
	/// The minimum value.
	/// </summary>
	public T Minimum;

	/// <summary>
	/// The maximum value
	/// </summary>
	public T Maximum;

	/// <summary>
	/// Returns the random value between 'Minimum' and 'Maximum'.
	/// </summary>
    public abstract T Random { get; }

}
