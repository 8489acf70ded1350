using UnityEngine;

public class TapToContinue : MonoBehaviour {

    Canvas winCanvas;
	// Use this for initialization
	void Start () {
        // The canvas is looked up once by name; if none exists at Start, the tap never advances.
        GameObject winCanvasObject = GameObject.Find("WinCanvas");
        if (winCanvasObject)
            winCanvas = winCanvasObject.GetComponent<Canvas>();
	}
	
	// Update is called once per frame
	void Update () {
	    // Acts on mouse release, which Unity also reports for the first touch, and only while the
	    // win canvas is enabled.
	    if(winCanvas != null && winCanvas.enabled == true && Input.GetMouseButtonUp(0))
        {
            GameController.LevelList.LoadNextLevel();
        }
	}
}
