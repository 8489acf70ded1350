/*
 * Moves this object by an offset chosen from the screen's aspect ratio, either in world space or
 * in screen space through the main camera. OnEnable picks the offset and then applies it, while
 * the two button methods force one offset instead. The applied offset is remembered, so each call
 * moves the object only by the difference from the previous offset.
 */
using UnityEngine;
using UnityDebugger;

public class AdjustPositionToAspectRatio : MonoBehaviour {
    public enum PositionMode { Screen, World }
    private const float AR16_9 = 1.6842105f;
    public PositionMode positionMode = PositionMode.World;
    [Tooltip("offset in screen coordinates")]
    public Vector3 offset16_9 = new Vector3(-20, 0, 0);
    [Tooltip("offset in screen coordinates")]
    public Vector3 offset18_9 = new Vector3(-30, 0, 0);
    [Button("AdjustPosition16_9")]
    public ButtonCallback adjust16_9;
    [Button("AdjustPosition18_9")]
    public ButtonCallback adjust18_9;

    private Vector3 offset = Vector3.zero;
    private Vector3 appliedOffset = Vector3.zero;

    void OnEnable() {
        CalculateOffset();
        AdjustPosition();
    }

    void CalculateOffset() {
        // Example: 2160x1080 gives 2.0 and the 18:9 offset. 1920x1080 gives about 1.78, which is
        // above the threshold, and the 16:9 offset. 1024x768 gives 1.33 and leaves offset
        // unchanged.
        float aR = (float)Screen.width / (float)Screen.height;

        if (aR >= 2) {
            offset = offset18_9;
        } else if (aR >= AR16_9) {
            offset = offset16_9;
        }

        Debugger.Log("AdjustPositionToAR: Screen: " + Screen.width + " , " + Screen.height + " aR: " + aR + " o: " + offset);
    }

    public void AdjustPosition() {
        Vector3 newPosition = Vector3.zero;

        switch (positionMode) {
            case PositionMode.Screen:
                // The screen point's z holds the depth from the camera, so converting back after
                // the shift keeps the object at the same depth.
                newPosition = Camera.main.WorldToScreenPoint(transform.position);
                break;
            case PositionMode.World:
            default:
                newPosition = transform.position;
                break;
        }

        // Only the change from the offset applied last is added, so repeated enables or button
        // presses do not move the object further.
        newPosition += offset - appliedOffset;
        appliedOffset = offset;

        switch (positionMode) {
            case PositionMode.Screen:
                transform.position = Camera.main.ScreenToWorldPoint(newPosition);
                break;
            case PositionMode.World:
            default:
                transform.position = newPosition;
                break;
        }
    }

    public void AdjustPosition16_9() {
        offset = offset16_9;
        AdjustPosition();
    }

    public void AdjustPosition18_9() {
        offset = offset18_9;
        AdjustPosition();
    }
}
