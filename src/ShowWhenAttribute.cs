using UnityEngine;

/// <summary>
/// Shows the field in the inspector only while the named property meets the condition against the
/// value. Only an inspector drawer would read the arguments; the game doesn't, so none are kept.
/// </summary>
public class ShowWhenAttribute : PropertyAttribute
{
	public enum Condition
	{
	}

	public ShowWhenAttribute()
	{
	}

	public ShowWhenAttribute(string propertyName)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, bool value)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, float value)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, int value)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, Object value)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, string value)
	{
	}
}
