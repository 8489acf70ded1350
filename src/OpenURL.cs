/*
 * Opens the configured URL on request, ignoring an empty one.
 */
using UnityEngine;

public class OpenURL : MonoBehaviour {
	public string URL;
	public void OpenURLNow(){
		if ( URL.Length > 0 ) {
			Application.OpenURL(URL);
		}
	}
}
