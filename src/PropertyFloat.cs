using System;
using UnityEngine;

/// <summary>
/// A reference to a float field, property or a method.
///
/// Normally you should be using the 'Value' property unless you are sure of what you are doing.
///
/// Serializable in the editor via a custom drawer.
/// </summary>
[Serializable]
public class PropertyFloat : Property<float>
{
}
