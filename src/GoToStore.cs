/*
 * Opens the same store page through the system URL handler from either GoToApp or RateApp, for use
 * as UI button actions.
 */
using UnityEngine;

public class GoToStore : MonoBehaviour
{

	// Use this for initialization
	void Start () {
	
	}

    public void GoToApp()
    {

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
	}

    public void RateApp()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
	}
}
