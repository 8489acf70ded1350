/*
 * Scales the camera's field of view each frame by a factor mapped from the tagged Character's
 * speed, and reports that factor through zoomFactorChanged.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SpeedZoom : MonoBehaviour
{
    public MapFloat speedToZoomFactor;
    public UnityEventFloat zoomFactorChanged;
    new Camera camera;
    float originalFieldOfView;
    Velocity velocity;
    MoveOnSpline moveOnSpline;

    void OnEnable()
    {
        camera = GetComponent<Camera>();
        // Stored on enable and given back on disable; zoom always divides this base value, so it
        // never compounds.
        originalFieldOfView = camera.fieldOfView;
        // Looked up once per enable, so the character must exist with the Character tag by then.
        GameObject character = GameObject.FindWithTag("Character");
        velocity = character.GetComponent<Velocity>();
        moveOnSpline = character.GetComponent<MoveOnSpline>();
    }

    void OnDisable()
    {
        camera.fieldOfView = originalFieldOfView;
    }

    void Update()
    {
        float zoomFactor = speedToZoomFactor.Map(MoveSpeed);
        // A factor of 2 turns 60 degrees into 30, zooming in; factors below 1 widen the view.
        camera.fieldOfView = originalFieldOfView / zoomFactor;
        zoomFactorChanged.Invoke(zoomFactor);
    }

    float MoveSpeed
    {
        get
        {
            // Velocity takes precedence over MoveOnSpline; with neither present, a speed of 0 is
            // mapped.
            return velocity != null ? velocity.Speed :
                    moveOnSpline != null ? moveOnSpline.MoveSpeed :
                    0;
        }
    }
}
