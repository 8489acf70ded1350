/*
 * Rebuilds a hill mesh whenever the assigned Subscription fires, by setting its Action to
 * UpdateMesh at Start; without an assigned mesh it uses the one on this object.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class UpdateMeshOnEvent : MonoBehaviour {

    public Subscription updateEvent;

    public SplineMeshHill mesh;

    public bool doubleUpdate = true;
    
    
    // Use this for initialization
    void Start()
    {
        if (mesh == null)
            mesh = GetComponent<SplineMeshHill>();

        if (updateEvent != null)
        {
            updateEvent.Action = UpdateMesh;
        }
    }

    void UpdateMesh()
    {
        if (mesh == null)
            return;

        mesh.UpdateMesh();

        // With doubleUpdate on, the mesh is rebuilt twice in one call.
        if(doubleUpdate)
            mesh.UpdateMesh();
    }
}
