/*
 * Reports a spot as occupied when it is marked so or a character blocks it.
 */
using UnityEngine;

[RequireComponent(typeof(SplineAligned))]
public class RestingSpot : MonoBehaviour
{
	public bool occupied
	{
		get
		{
			return _occupied || blockedByCharacter;
		}
		set
		{
			_occupied = value;
		}
	}
	bool _occupied;

	public bool blockedByCharacter {get;set;}

	void Awake()
	{
		occupied = false;
		blockedByCharacter = false;
	}
}
