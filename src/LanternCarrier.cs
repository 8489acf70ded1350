/*
 * When this character's trigger touches the LanternSpotManager's object, it reserves the first
 * free spot, turns off FollowCharacter and walks with MoveOnSpline to just left of that spot. On
 * arrival it sets the lantern on top of the spot and disables itself. If movement stops first, it
 * resumes following and releases the spot.
 */
using UnityEngine;

public class LanternCarrier : MonoBehaviour
{
	LanternSpotManager manager;

	public GameObject lantern;
	Transform lanternSpot;

	FollowCharacter follow;
	MoveOnSpline mover;


	// Use this for initialization
	void Start()
	{
		manager = FindObjectOfType<LanternSpotManager>();

		follow = GetComponent<FollowCharacter>();
		mover = GetComponent<MoveOnSpline>();
	}

	public void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.Compare(manager.gameObject))
		{
			lanternSpot = manager.GetFreeSpot();

            // With every spot taken, nothing is reserved and the carrier keeps following.
            if (lanternSpot == null)
            {
                return;
            }

			manager.MarkSpotAsUsed(lanternSpot);

			// Stop following in vimages, not in the worldspace
			if(follow != null)
			{
				follow.enabled = false;
			}

			if(mover != null)
			{
				var adjustedPosition = lanternSpot.position;
				// Shifts left by both sprites' half-widths so the two bounds sit side by side.
				adjustedPosition.x -= lanternSpot.GetComponent<SpriteRenderer>().bounds.extents.x + GetComponent<SpriteRenderer>().bounds.extents.x;
			
			    mover.MoveTo(Camera.main.WorldToScreenPoint(adjustedPosition), true);
				mover.targetReached.AddListener(OnTargetReached);
				mover.stoppedMoving.AddListener(OnTargetCancelled);
			}
		}
	}

	public void OnTargetReached()
    {
        mover.targetReached.RemoveListener(OnTargetCancelled);

        if (lantern != null)
        {
			// Raises the lantern by both half-heights so it rests on top of the spot sprite.
			lantern.transform.position = lanternSpot.position + new Vector3(0, lanternSpot.GetComponent<SpriteRenderer>().bounds.extents.y + lantern.GetComponent<SpriteRenderer>().bounds.extents.y, 0);
		}
			
		// Disabling runs OnDisable, which detaches both mover listeners.
		enabled = false;
	}

	public void OnDisable()
	{
		if (mover == null) return;
		mover.targetReached.RemoveListener(OnTargetReached);
		mover.stoppedMoving.RemoveListener(OnTargetCancelled);
	}

	void OnTargetCancelled()
	{
        mover.targetReached.RemoveListener(OnTargetReached);
        mover.stoppedMoving.RemoveListener(OnTargetCancelled);

		if(follow != null)
		{
			follow.enabled = true;
		}

		manager.FreeSpot(lanternSpot);
	}
}
