/*
 * A touch's world-space position paired with an integer id.
 */
using UnityEngine;
public struct TouchData
{
    public Vector3 worldPoint;
    public int id;

    public TouchData(Vector3 worldPoint, int id)
    {
        this.worldPoint = worldPoint;
        this.id = id;
    }
}
