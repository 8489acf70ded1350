/*
 * Holds no behaviour: Start and Update are both empty.
 */
using UnityEngine;
using UnityEngine.Events;

public class SplineFlipper : MonoBehaviour 
{
	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}
}
