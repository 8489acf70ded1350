/*
 * Rebuilds this object's hill mesh each time the game controller reports that shaping is done,
 * twice when doubleUpdate is set; Start registers the listener.
 */
using UnityEngine;

public class UpdateMeshOnShaping : MonoBehaviour
{
    SplineMeshHill mesh;

    public bool doubleUpdate = true;

    // Use this for initialization
    void Start()
    {
        if (mesh == null)
            mesh = GetComponent<SplineMeshHill>();

        SingletonBehavior<GameController>.Instance.shapingDone.AddListener(UpdateMesh);
    }

    void UpdateMesh()
    {
        if (mesh == null)
            return;

        mesh.UpdateMesh();

        if (doubleUpdate)
            mesh.UpdateMesh();
    }
}
