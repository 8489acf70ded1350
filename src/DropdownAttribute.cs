/*
 * Carries the name of another property and whether an empty choice is allowed, which defaults to
 * true.
 */
using UnityEngine;

public class DropdownAttribute : PropertyAttribute
{
	public DropdownAttribute(string propertyName, bool allowEmpty = true)
	{
		this.propertyName = propertyName;
		this.allowEmpty = allowEmpty;
	}

	public string propertyName { get; private set; }

	public bool allowEmpty { get; private set; }
}
