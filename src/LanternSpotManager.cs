/*
 * Tracks which of the spots are taken with a parallel bool array sized in Start. Every lookup
 * scans in index order, so GetFreeSpot returns the lowest-index free spot, or null when all are
 * used, and AllSpotsUsed is true for an empty array.
 */
using UnityEngine;

public class LanternSpotManager : MonoBehaviour
{
	public Transform[] spots;
	bool[] spotsData;

	// Use this for initialization
	void Start()
	{
		spotsData = new bool[spots.Length];
	}

	public Transform GetFreeSpot()
	{
		for(int spot = 0; spot < spotsData.Length; ++spot)
		{
			if(!spotsData[spot])
			{
				return spots[spot];
			}
		}

		return null;
	}

	public void MarkSpotAsUsed(Transform spot)
	{
		for(int i = 0; i < spots.Length; ++i)
		{
			if(spots[i].Compare(spot))
			{
				spotsData[i] = true;
				break;
			}
		}
	}

	public void FreeSpot(Transform spot)
	{
		for(int i = 0; i < spots.Length; ++i)
		{
			if(spots[i].Compare(spot))
			{
				spotsData[i] = false;
				break;
			}
		}
	}

	public bool AllSpotsUsed()
	{
		foreach (var slotData in spotsData)
		{
			if (!slotData)
			{
				return false;
			}
		}

		return true;
	}
}
