/*
 * Draws an editor gizmo sphere in the chosen color and radius at this object's position.
 */
using UnityEngine;

public class SphereAtPosition : MonoBehaviour {
    public Color color = Color.gray;
    public float radius = 0.5f;

    public void OnDrawGizmos()
    {
        Gizmos.color = color;
        Gizmos.DrawSphere(transform.position, radius);
    }
}
