/*
 * Hands the main camera's Follow target to a child object named Intro Camera while the intro
 * plays. Stopping releases that target, snaps the camera to the start-game camera target and
 * restores the MagicListener influence factor captured in Start.
 */
using UnityEngine;

public class IntroCamera : MonoBehaviour
{
    Follow mainCameraFollow;
	GameObject introCamera;
    MagicListener magicListener;
    float initialCameraInfluenceFactor = 0.3f;

	void Start()
	{
		mainCameraFollow = MainCamera.Instance.GetComponent<Follow>();
		introCamera = transform.Find("Intro Camera").gameObject;
        magicListener = FindObjectOfType<MagicListener>();
        if (magicListener != null)
        {
            // Remembers the factor as it was at Start, so CameraFollowStop can put that value
            // back.
            initialCameraInfluenceFactor = magicListener.cameraInfluenceFactor;
        }
	}

	public void CameraFollowStart()
	{
		mainCameraFollow.target = introCamera;
	}

	public void CameraFollowStop()
	{
		mainCameraFollow.target = null;

		var cameraTarget = transform.root.Find("Camera Targets/01 Start Game");

		if(cameraTarget != null)
		{
			cameraTarget.GetComponent<CameraTarget>().SetCamera(false, false, -1);
		}

		if (magicListener != null)
		{
		    magicListener.cameraInfluenceFactor = initialCameraInfluenceFactor;
		}
	}
}
