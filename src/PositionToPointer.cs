/*
 * Snaps this object onto the world point reported in a TouchData.
 */
using UnityEngine;

public class PositionToPointer : MonoBehaviour
{




    //position to pointer
    public void SetPosition(TouchData touchData)
    {
        transform.position = touchData.worldPoint;
    }
}
