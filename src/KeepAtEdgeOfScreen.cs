/*
 * Every frame, moves this object to the left screen edge, halfway up, using zReference's z, then
 * adds offset.
 */
using UnityEngine;

public class KeepAtEdgeOfScreen : MonoBehaviour
{
    Camera cameraToFollow;

	public Transform zReference;

	public Vector3 offset = Vector3.zero;

	void Start()
    {
        cameraToFollow = MainCamera.Instance;
    }

	void Update()
	{
		transform.position = cameraToFollow.ScreenToWorldPoint(new Vector2(0, cameraToFollow.pixelHeight / 2), zReference.position.z) + offset;
	}
}
