using UnityEngine;

public class Bucket : MonoBehaviour
{
	
	public Bucket()
	{
	}

	public void KickBucket()
	{
		// the top level transform, i.e. the pole
		Transform pole = transform.root;

		// we want to reparent the bucket while keeping its world position
		transform.SetParent(pole, true);
	}
}
