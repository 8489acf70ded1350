/*
 * Carries no data; only its presence on a field matters.
 */
using UnityEngine;

public class FlagFieldAttribute : PropertyAttribute
{
	public FlagFieldAttribute() : base() {}
}
