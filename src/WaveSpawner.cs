/*
 * Draws editor gizmos for a rectangular spawn area and a set of spawn points, and holds the
 * settings for spawning a prefab in that area. SpawnObjects keeps spawnPositions sized to
 * NumSpawns and seeds Unity's random generator from Seed, so the same seed repeats the same draws.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaveSpawner : MonoBehaviour {
    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private Color Color = new Color(0.1f, .1f, .9f, 0.5f);
    [SerializeField]
    private Color SpawnColor = new Color(0.9f, .1f, .1f, 0.5f);
    [SerializeField]
    private Vector2 Size = new Vector2 (40, 40);

    [SerializeField]
    private int NumSpawns = 5;
    [SerializeField]
    private int Seed = 1337;

    private Vector3[] spawnPositions;

    private Vector3 position = Vector3.zero;
    /// <summary>
    /// A thin box whose x and y are copied from Size each time the gizmo is drawn.
    /// </summary>
    private Vector3 size = new Vector3(1.0f, 1.0f, 0.001f);

    private Vector3[] cornerPositions = new Vector3[4];

    private int oldSeed;
    private int oldCount;
    
    private void SpawnObjects(){
        if(prefab == null) {
            return;
        }
		
        if(spawnPositions == null || spawnPositions.Length != NumSpawns) {
            spawnPositions = new Vector3[NumSpawns];
        }

        Random.InitState(Seed);

        var lossyScale = transform.lossyScale;
        var rot = Quaternion.Euler(0, 0, 0);
        // The inverse of the world scale; for example, a lossy scale of 2 gives 0.5.
        var scale = new Vector3(1.0f / lossyScale.x, 1.0f / lossyScale.y, 1.0f / lossyScale.z);
    }


    private void OnDrawGizmosSelected() {
        var previousMatrix = Gizmos.matrix;
        // The area box is drawn in this object's local space, and the matrix is restored before
        // the spawn cubes are drawn.
        Gizmos.matrix *= transform.localToWorldMatrix;

        Gizmos.color = Color;
        size.x = Size.x;
        size.y = Size.y;
        Gizmos.DrawCube(position, size);

        Gizmos.matrix = previousMatrix;

        Gizmos.color = SpawnColor;

        var spawnSize = new Vector3(3, 2, 0.2f);

        // Cubes are drawn only while the array length matches NumSpawns.
        if (spawnPositions != null && spawnPositions.Length == NumSpawns) {
            for (var i = 0; i < NumSpawns; i++) {
                Gizmos.DrawCube(spawnPositions[i], spawnSize);
            }
        }
    }
}
