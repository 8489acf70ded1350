using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// DisableInEditor disables itself and the "componentToDisable" when in the editor
/// and revives the componentToDisable once playing begins.
/// This is useful to let the data persist normally in editor but use it normally during play-time (e.g player stats).
/// </summary>
public class DisableInEditor : MonoBehaviour {
	public MonoBehaviour componentToDisable;

	void OnValidate()
	{
		// Runs only outside play mode, so editing values in the inspector never disables the
		// component during play.
		if (componentToDisable != null && !Application.isPlaying)
		{
			componentToDisable.enabled = false;
		}
	}

	void Awake()
	{
		// Awake runs only when playing, so the component disabled while editing comes back for
		// play.
		if (componentToDisable != null)
		{
			componentToDisable.enabled = true;
		}
	}
}
