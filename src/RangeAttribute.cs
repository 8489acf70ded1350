/*
 * Holds a numeric minimum and maximum for a field, plus an optional show-when condition passed to
 * the base attribute. Float constructors fill only fMin and fMax, and int constructors fill only
 * iMin and iMax, leaving the other pair at 0. The overloads differ only in the type of the
 * comparison value forwarded with propertyName and cond.
 */
using UnityEngine;

/// <summary>
/// This class sits in the global namespace, so in files that import UnityEngine a plain [Range]
/// resolves here instead of to Unity's, because the enclosing namespace takes precedence over using
/// directives.
/// </summary>
public class RangeAttribute : ShowWhenAttribute
{
    public float fMin;
    public float fMax;
	
	public int iMin;
	public int iMax;

	public RangeAttribute(float min, float max): base()
	{
		fMin = min;
		fMax = max;
	}

	public RangeAttribute(float min, float max, string propertyName): base(propertyName)
	{
		fMin = min;
		fMax = max;
	}

	public RangeAttribute(float min, float max, string propertyName, Condition cond, bool value): base(propertyName, cond, value)
    {
        fMin = min;
        fMax = max;
    }

	public RangeAttribute(float min, float max, string propertyName, Condition cond, float value): base(propertyName, cond, value)
    {
        fMin = min;
        fMax = max;
    }

	public RangeAttribute(float min, float max, string propertyName, Condition cond, int value): base(propertyName, cond, value)
    {
		fMin = min;
        fMax = max;
    }

	public RangeAttribute(float min, float max, string propertyName, Condition cond, Object value): base(propertyName, cond, value)
    {
		fMin = min;
        fMax = max;
    }

	public RangeAttribute(float min, float max, string propertyName, Condition cond, string value): base(propertyName, cond, value)
    {
		fMin = min;
        fMax = max;
    }

	/// <summary>
	/// For example, [Range(0, 10)] picks this overload and fills iMin and iMax. [Range(0f, 10f)] or
	/// [Range(0, 10f)] picks the float overload instead.
	/// </summary>
	public RangeAttribute(int min, int max): base()
	{
		iMin = min;
		iMax = max;
	}

	public RangeAttribute(int min, int max, string propertyName): base(propertyName)
	{
		iMin = min;
		iMax = max;
	}

	public RangeAttribute(int min, int max, string propertyName, Condition cond, bool value): base(propertyName, cond, value)
    {
        iMin = min;
        iMax = max;
    }

	public RangeAttribute(int min, int max, string propertyName, Condition cond, float value): base(propertyName, cond, value)
    {
        iMin = min;
        iMax = max;
    }

	public RangeAttribute(int min, int max, string propertyName, Condition cond, int value): base(propertyName, cond, value)
    {
		iMin = min;
        iMax = max;
    }

	public RangeAttribute(int min, int max, string propertyName, Condition cond, Object value): base(propertyName, cond, value)
    {
		iMin = min;
        iMax = max;
    }

	public RangeAttribute(int min, int max, string propertyName, Condition cond, string value): base(propertyName, cond, value)
    {
		iMin = min;
        iMax = max;
    }
}
