/*
 * Holds an audio source at a fixed depth, zPosition, and remembers its original z as an offset, so
 * distance attenuation is measured against a listener at MagicListener.zPosition. For editor
 * debugging it draws a screen-space circle around the emitter's original position. The circle's
 * radius is the planar distance at which the listener reaches the source's maxDistance.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(AudioSource))]
public class SoundEmitter : MonoBehaviour {
    public static float zPosition = 1f;

    /// <summary>
    /// Undoes the depth shift made in Start, giving where the object sat before it was moved to
    /// zPosition.
    /// </summary>
    private Vector3 origPosition {
        get {
            Vector3 pos = transform.position;
            pos.z -= zOffset;
            return pos;
        }
    }
    private AudioSource audio;
    private float zOffset;

    private Camera cam { get { return Camera.main; } }
    private Material mat; // Used for debugRender

    void Start () {
        audio = GetComponent<AudioSource>();
        
        // For example, placed at z 3 with zPosition 1, zOffset is -2, and origPosition later gives
        // back z 3.
        zOffset = zPosition - transform.position.z;
        transform.PositionZ(zPosition);

        // Material for DebugRender
        var shader = Shader.Find("Unlit/Color");
        if (shader == null) {
            mat = null;
        }
        else {
            mat = new Material(shader);
            mat.color = Color.green;
        }
    }

    public void DebugRender() {
        if (mat == null) {
            return;
        }

        float distance = ((Vector2)transform.position).magnitude;
        Vector3 screenOrigin = cam.WorldToScreenPoint(origPosition);
        Vector3 screenPoint = cam.WorldToScreenPoint(new Vector3(
            0f, 0f, origPosition.z
        ));
        // renderRadius is the on-screen length of the emitter's xy distance from the world origin.
        // Scaling by MaxDistance over that distance turns it into pixels for MaxDistance world
        // units.
        float renderRadius = (
            (Vector2)screenOrigin - (Vector2)screenPoint
        ).magnitude;
        float ratio = MaxDistance / distance;

        // Copied from https://forum.unity3d.com/threads/debug-drawcircle.85980/
        Vector3 pos = screenOrigin;
        GL.PushMatrix();
        mat.SetPass(0);
        GL.LoadPixelMatrix();
        var segments = 30;
        Vector3 prevPoint = pos;
        prevPoint.z = 0f;
        Vector3 newPoint = prevPoint;
        Vector3 startPoint = prevPoint;
        GL.Begin(GL.LINES);
        GL.Color(mat.color);
        float radius = renderRadius * ratio;
        // prevPoint stays at the centre, so every newPoint lies on the circle. The first pair
        // draws a line from the centre, and the remaining 30 pairs draw the chords.
        for (int i = 0; i <= segments; i++) {
            float angle = i * 360f * Mathf.Deg2Rad / segments;
            newPoint.x = prevPoint.x + radius * (float)Math.Cos(angle);
            newPoint.y = prevPoint.y + radius * (float)Math.Sin(angle);
            GL.Vertex(startPoint);
            GL.Vertex(newPoint);
            startPoint = newPoint;
        }
        GL.End();
        GL.PopMatrix();
    }

    private float MaxDistance {
        get {
            // Uses Pythagoras to get the planar reach where the 3D distance equals maxDistance
            // across the depth gap: maxDistance 5 with a gap of 3 gives 4.
            float zDistance = Math.Abs(MagicListener.zPosition - zPosition);
            return (float)Math.Sqrt(
                audio.maxDistance * audio.maxDistance - zDistance * zDistance
            );
        }
    }

    void FixedUpdate() {
        // Re-pins the depth each physics step in case anything moves the object in z.
        transform.PositionZ(zPosition);
    }
}
