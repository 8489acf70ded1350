/*
 * Starts an Android rumble pattern, the inspector's one by default, and stops it only if this
 * component started one.
 */
using UnityEngine;

public class Rumble : MonoBehaviour
{
	public Platform.RumblePattern pattern = default(Platform.RumblePattern);

	private bool started;

	public void StartRumble()
	{
		this.StartRumblePattern(this.pattern);
	}

	public void StartRumblePattern(Platform.RumblePattern rumblePattern)
	{
		Platform.Android.RumbleController.StartRumble(rumblePattern);

		this.started = true;
	}

	public void StopRumble()
	{
		if (this.started)
		{
			Platform.Android.RumbleController.StopRumble();

			this.started = false;
		}
	}
}
