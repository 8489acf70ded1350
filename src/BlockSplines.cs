/*
 * Answers whether a given spline is in the serialized blocking list, comparing each entry with ==.
 */
using System.Collections.Generic;

using UnityEngine;

public class BlockSplines : MonoBehaviour
{

	[SerializeField]
	private List<Spline> blocking;

	public bool IsBlocked(Spline spline)
	{
		foreach (Spline b in blocking)
		{
			if (b == spline)
			{
				return true;
			}
		}
		return false;
	}
	
}
