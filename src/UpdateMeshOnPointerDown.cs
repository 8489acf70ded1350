/*
 * Rebuilds this object's hill mesh twice, and logs it, on any frame where the left mouse button
 * goes down or a touch begins.
 */
using UnityEngine;
using UnityDebugger;

public class UpdateMeshOnPointerDown : MonoBehaviour
{
    SplineMeshHill mesh;

    // Use this for initialization
    void Start()
    {
        mesh = GetComponent<SplineMeshHill>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!mesh)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            updateMesh();
        }

        // The loop stops at the first began touch, so touches cause at most one rebuild per frame;
        // a mouse press in the same frame adds another.
        Touch[] touches = Input.touches;
        foreach (Touch touch in touches)
        {
            if (touch.phase != TouchPhase.Began)
            {
                continue;
            }
            updateMesh();
            break;
        }
    }

    void updateMesh()
    {
        if (mesh)
        {
            // The log line reads the parent's name, so this expects the object to have a parent.
            Debugger.Log("updating mesh of " + transform.parent.name);
            mesh.UpdateMesh();
            mesh.UpdateMesh();
        }
    }
}
