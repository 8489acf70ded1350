/*
 * Marks a field for an inspector button. The attribute holds the method name, a button label that
 * defaults to that name, and the binding flags used to find the method. ButtonCallback is the
 * field type that carries the attribute.
 */
using UnityEngine;
using System;
using System.Reflection;

public class ButtonAttribute : PropertyAttribute
{
	public string methodName;
    public string buttonName;

	public BindingFlags flags;

	public ButtonAttribute(string methodName, string buttonName, BindingFlags flags =  BindingFlags.Public | BindingFlags.Instance)
	{
		this.methodName = methodName;
        this.buttonName = buttonName;
        this.flags = flags;
    }

    public ButtonAttribute(string methodName) : this(methodName, methodName, BindingFlags.Public | BindingFlags.Instance)
    {
    }

	public ButtonAttribute(string methodName, BindingFlags flags) : this(methodName, methodName, flags)
    {
    }
}

[Serializable]
public class ButtonCallback
{
    /// <summary>
    /// Because this field is not serialized, it keeps its constructor value instead of any value
    /// stored with the object.
    /// </summary>
    [System.NonSerialized]
    public bool available;

	public ButtonCallback()
	{
		available = true;
	}

	public ButtonCallback(bool available)
	{
		this.available = available;
	}
}
