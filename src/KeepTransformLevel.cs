/*
 * Sets world rotation to identity every frame, undoing any rotation inherited from parents.
 */
using UnityEngine;

public class KeepTransformLevel : MonoBehaviour
{
    static	Quaternion levelRotation = Quaternion.identity;

	void Update ()
    {
        transform.rotation = levelRotation;

    }
}
