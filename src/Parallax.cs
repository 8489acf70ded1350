/*
 * Scales and offsets an object by its z depth so it trails an orthographic main camera; under a
 * perspective camera it disables itself.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {
    const float MAX_DISTANCE = 150f;

    Vector3 originalPosition;
    Vector3 originalScale;
    float parallaxFactor;
    float cameraZ;

    Camera Cam {
        get { return Camera.main; }
    }

    void Awake() {
        originalPosition = transform.position;
        originalScale = transform.localScale;
        cameraZ = Cam.transform.position.z;
        // Depth 75 gives -0.5 and half scale; depth 150 or more clamps to -1, where ApplyParallax
        // places the object at the camera offset, as if infinitely far.
        parallaxFactor = Mathf.Max(-transform.position.z / MAX_DISTANCE, -1f);
        if (Cam.orthographic) {
            transform.localScale = originalScale * (parallaxFactor + 1);

            ApplyParallax(Vector3.zero);
        } else {
            enabled = false;
        }
    }

    void Update() {
        var offset = Cam.transform.position;
        // Only camera movement along z since Awake counts.
        offset.z -= cameraZ;
        ApplyParallax(offset);
    }

    void ApplyParallax(Vector3 offset) {
        transform.position = originalPosition + (originalPosition - offset) * parallaxFactor;
    }
}
