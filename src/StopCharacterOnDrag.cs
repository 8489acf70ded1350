/*
 * Stops the Character-tagged object's MoveOnSpline when a drag begins on this object; that
 * reference is looked up once in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[AddComponentMenu("Deprecated/StopCharacterOnDrag")]
public class StopCharacterOnDrag : MonoBehaviour, IBeginDragHandler {
    MoveOnSpline characterMovement;

    void Start() {
        characterMovement = GameObject.FindGameObjectWithTag("Character").GetComponent<MoveOnSpline>();
    }

    [System.Obsolete("Should not be neccesary, as MoveOnSplines listen to shaping and camera events instead")]
    public void OnBeginDrag(PointerEventData data) {
        characterMovement.stop();
    }
}
