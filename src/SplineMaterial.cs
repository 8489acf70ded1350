/*
 * Stores only a material name as a string; nothing here reads it.
 */
using UnityEngine;

public class SplineMaterial : MonoBehaviour 
{
	public string material;
}
