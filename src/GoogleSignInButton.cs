/*
 * Shows either the sign-in object or the sign-out object, based on whether GameStateSyncManager
 * reports itself initialized, and refreshes that choice on enable and through callbacks after
 * sign-in or sign-out.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class GoogleSignInButton : MonoBehaviour {
	/// <summary>
	/// FormerlySerializedAs keeps values saved under the old name toggleThis loading into this
	/// field.
	/// </summary>
	[FormerlySerializedAs("toggleThis")]
	public GameObject signInObject;
	public GameObject signOutObject;

	void OnEnable () {
		ToggleObject ();
	}

	public void SignIn () {
		GameState.AutoSync = true;
		// ToggleObject is given for both callbacks, so either one re-reads the initialized state
		// and refreshes the objects.
		GameStateSyncManager.Reinitialize (ToggleObject, ToggleObject);
		Debug.LogFormat ("Reinitialised sync service from GoogleSignInButton. Syncmanager.initilaized is now set to {0}", GameStateSyncManager.IsInitialized ());
	}

	private void ToggleObject () {
		bool playing = GameStateSyncManager.IsInitialized ();
		Debug.LogFormat ("GoogleSigninButton.ToggleObject. Syncmanager.initilaized is now set to {0}", playing);
		if (signInObject != null) {
			signInObject.SetActive (!playing);
		}
		if (signOutObject != null) {
			signOutObject.SetActive (playing);
		}
	}

	public void SignOut () {
		GameStateSyncManager.SignOut (ToggleObject);
	}
}
