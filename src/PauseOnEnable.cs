/*
 * Pauses the game through GameController while this component is enabled, and unpauses it when the
 * component is disabled or destroyed, passing itself to PauseGame each time.
 */
using UnityEngine;

public class PauseOnEnable : MonoBehaviour
{
	private bool inputWasLocked;

	void OnEnable()
	{
		if (SingletonBehavior<GameController>.Instance != null)
			SingletonBehavior<GameController>.Instance.PauseGame(this, true);
	}

	void OnDisable()
	{
		if (SingletonBehavior<GameController>.Instance != null)
			SingletonBehavior<GameController>.Instance.PauseGame(this, false);
	}


	void OnDestroy()
	{
		if (SingletonBehavior<GameController>.Instance != null)
			SingletonBehavior<GameController>.Instance.PauseGame(this, false);
	}
}
