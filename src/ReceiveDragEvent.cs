using UnityEngine;
using UnityEngine.EventSystems;
using UnityDebugger;

public class ReceiveDragEvent : MonoBehaviour, IDragHandler {

    /// <summary>
    /// Implementing IDragHandler makes this object the drag target, so parents stop receiving
    /// drags.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        Debugger.Log("hello from draghandler: " + data);
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
