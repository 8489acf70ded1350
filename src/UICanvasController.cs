/*
 * Hides the Canvas on the parent at Start and lets UI events enable or disable it later; the calls
 * do nothing when the parent has no Canvas.
 */
using UnityEngine;

public class UICanvasController : MonoBehaviour {

    Canvas uiCanvas;

	// Use this for initialization
	void Start () {

        Transform parent = transform.parent;

        if (parent != null)
        {
            uiCanvas = parent.GetComponent<Canvas>();
            if (uiCanvas != null)
                uiCanvas.enabled = false;
        }
	}

    public void EnableUICanvas()
    {
        if (uiCanvas != null)
            uiCanvas.enabled = true;
    }

    public void DisableUICanvas()
    {
        if (uiCanvas != null)
            uiCanvas.enabled = false;
    }
}
