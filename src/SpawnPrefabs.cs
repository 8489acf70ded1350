/*
 * Places amount copies of the prefabs, evenly spaced on the line from from to to after trimming
 * offsetToEnd, under a child object named Spawned. It links alignToSpline to each copy's
 * SplineAligned when a spline is set. Start spawns only if no Spawned child exists yet, and Spawn
 * removes the old one first through Clear.
 */
using UnityEngine;
using UnityDebugger;

public class SpawnPrefabs : MonoBehaviour
{
    public int amount = 3;
    public GameObject[] prefabs;
    public bool randomize = false;
    public Transform from;
    public Transform to;
    [Tooltip("postion offset to line")]
    public Vector3 offset = Vector3.zero;
    [Tooltip("place the first element from+offset and the last element to-offset (in m)")]
    public Vector2 offsetToEnd = Vector2.zero;
    public Spline alignToSpline;
    [Button("Spawn")]
    public ButtonCallback spawn;
    int index;

    void Start()
    {
        if (transform.Find("Spawned") == null)
        {
            Spawn();
        }
    }

    public void Spawn()
    {
        if (this.prefabs == null || this.prefabs.Length == 0)
        {
            Debugger.LogWarning("Please set prefab property of SpawnPrefabs " + this.gameObject.GetPath() + ", otherwise I don't know what to spawn.");
            return;
        }
        if (this.from == null)
        {
            Debugger.LogWarning("Please set from property of SpawnPrefabs " + this.gameObject.GetPath() + ", otherwise I don't know where to spawn them.");
            return;
        }
        if (this.to == null)
        {
            Debugger.LogWarning("Please set end property of SpawnPrefabs " + this.gameObject.GetPath() + ", otherwise I don't know where to spawn them.");
            return;
        }
        Clear();
        index = 0;

        Vector3 posFrom = from.position;
        Vector3 posEnd = to.position;
        Vector3 diff = posEnd - posFrom;
        // The x component trims the start and y trims the end; a 10 m line with offsetToEnd (1, 2)
        // leaves 7 m, from 1 m to 8 m.
        posFrom += diff.normalized * offsetToEnd[0];
        posEnd -= diff.normalized * offsetToEnd[1];
        // The direction and length are recomputed from the trimmed endpoints.
        diff = posEnd - posFrom;
        float distance = diff.magnitude;

        // A 10 m line with amount 3 gives a step of 5, so copies land at 0, 5 and 10 m.
        float step = distance / (amount - 1);

        Vector3 pos = posFrom;
        GameObject parent = new GameObject("Spawned");
        parent.transform.SetParent(this.transform);
        parent.transform.localPosition = Vector3.zero;
        GameObject kid = null;

        for (int i = 0; i < amount; i++)
        {
            kid = Instantiate<GameObject>(ChoosePrefab(),
                 pos + this.offset,
                Quaternion.identity
            );
            kid.name += " (" + i + ")";            
            kid.transform.SetParent(parent.transform);

            // Advances along the unit direction after placing, so the last copy lands on the
            // trimmed end.
            pos += step * diff.normalized;

            if (this.alignToSpline != null)
            {
                SplineAligned splineAlign = kid.GetComponentInChildren<SplineAligned>();
                if (splineAlign != null)
                {
                    splineAlign.Spline = this.alignToSpline;
                }
            }
        }        
    }

    GameObject ChoosePrefab()
    {
        if (this.randomize)
        {
            index = Random.Range(0, prefabs.Length);
        }
        else
        {
            // Increments before reading, so the cycle starts at the second prefab; with three
            // prefabs the order is 1, 2, 0, 1.
            index = (index + 1) % prefabs.Length;
        }

        return prefabs[index];
    }

    void Clear()
    {
        Transform existing = transform.Find("Spawned");
        if (existing != null)
        {
            // Immediate destruction removes the old container before Spawn creates the new one, so
            // later Find calls see only the new one.
            DestroyImmediate(existing.gameObject);
        }
    }
}
