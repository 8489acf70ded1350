/*
 * Freezes this object's Rigidbody while GameController reports shaping. On the start event it
 * saves the kinematic flag and both velocities and makes the body kinematic; on the done event it
 * restores them. Listeners are added in Start and removed in OnDestroy.
 */
using UnityEngine;

[RequireComponent (typeof(Rigidbody))]
public class PausePhysicsOnShaping : MonoBehaviour
{
	Rigidbody rigidBody;
	bool wasKinematic;
	Vector3 velocity;
	Vector3 angularVelocity;
	private bool paused = false;


	void Start ()
	{
		rigidBody = GetComponent<Rigidbody> ();
		if (rigidBody) {
			wasKinematic = rigidBody.isKinematic;
		}

        SingletonBehavior<GameController>.Instance.shapingStarted.AddListener(OnShapingStarted);
        SingletonBehavior<GameController>.Instance.shapingDone.AddListener(OnShapingFinished);
	}

	void OnDestroy ()
	{
		if (SingletonBehavior<GameController>.Instance != null) {
			SingletonBehavior<GameController>.Instance.shapingStarted.RemoveListener(OnShapingStarted);
			SingletonBehavior<GameController>.Instance.shapingDone.RemoveListener(OnShapingFinished);
		}
	}

	void OnShapingStarted ()
	{
		// The paused flag keeps a repeated start event from overwriting the saved state with
		// values from the already frozen body.
		if (paused)
			return;

		paused = true;
		wasKinematic = rigidBody.isKinematic;
		velocity = rigidBody.velocity;
		angularVelocity = rigidBody.angularVelocity;
		rigidBody.isKinematic = true;
	}

	protected void OnShapingFinished ()
	{
		paused = false;
		rigidBody.isKinematic = wasKinematic;
		// Velocities are put back only on a body that was dynamic, after waking it so it resumes
		// moving.
		if (!wasKinematic) {
			rigidBody.WakeUp ();
			rigidBody.velocity = velocity;
			rigidBody.angularVelocity = angularVelocity;
		}
	}
}
