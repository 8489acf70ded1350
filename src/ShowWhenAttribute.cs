using UnityEngine;

/// <summary>
/// Shows the field in the inspector only while the named property meets the condition against the
/// value. It only holds the values: without a propertyName the field is always shown, and the
/// one-name form means "shown while that bool is true".
/// </summary>
public class ShowWhenAttribute : PropertyAttribute
{
	public enum Condition
	{
		Equal,
		NotEqual,
		Greater,
		Less,
		GreaterOrEqual,
		LessOrEqual,
	}

	public readonly string propertyName;
	public readonly Condition condition;
	public readonly object value;

	public ShowWhenAttribute()
	{
	}

	public ShowWhenAttribute(string propertyName) : this(propertyName, Condition.Equal, true)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, bool value) : this(propertyName, cond, (object)value)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, float value) : this(propertyName, cond, (object)value)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, int value) : this(propertyName, cond, (object)value)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, Object value) : this(propertyName, cond, (object)value)
	{
	}

	public ShowWhenAttribute(string propertyName, Condition cond, string value) : this(propertyName, cond, (object)value)
	{
	}

	ShowWhenAttribute(string propertyName, Condition cond, object value)
	{
		this.propertyName = propertyName;
		this.condition = cond;
		this.value = value;
	}
}
