/*
 * Marks temporary debug objects and can make them destroy themselves after a timeout. It counts
 * live instances so callers can ask whether any exist. Sphere builds a primitive sphere of a given
 * radius with an optional lifetime, and DeleteAll destroys every marked object found.
 */
using UnityEngine;

public class DebugObject : MonoBehaviour
{
    /// <summary>
    /// Rises in Awake and falls in OnDestroy. Destroy is deferred, so ObjectsExist still reports
    /// true in the frame DeleteAll runs.
    /// </summary>
    static int instanceCount = 0;

    [SerializeField]
    private float timeout = float.PositiveInfinity;

    public float Timeout
    {
        set
        {
            // Infinity means no timed destruction; any finite value schedules it that many seconds
            // ahead.
            if (value < float.PositiveInfinity)
            {
                Destroy (gameObject, value);
            }
        }
    }

    void Awake()
    {
        instanceCount++;
    }

    void Start()
    {
        // Applies the serialized timeout. Sphere sets Timeout directly without touching this
        // field, which stays infinite, so its Start call schedules nothing a second time.
        Timeout = timeout;
    }

    void OnDestroy()
    {
        instanceCount--;
    }

    public static GameObject Sphere(Vector3 position, float radius, float lifeTime = float.PositiveInfinity)
    {
        //create objetc
        GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        Transform transform = sphere.transform;
        //set transform of object
        transform.position = position;
        // The primitive sphere has diameter 1, so this scale makes the diameter twice the radius,
        // e.g. radius 2 gives diameter 4.
        transform.localScale = new Vector3(radius, radius, radius) * 2;
        //automatically destroyed
        DebugObject debugObject = sphere.AddComponent<DebugObject>();
        debugObject.Timeout = lifeTime;
        return sphere;
    }

    public static void DeleteAll()
    {
        DebugObject[] debugObjects = GameObject.FindObjectsOfType<DebugObject>();
        foreach(DebugObject debugObject in debugObjects)
        {
            Destroy(debugObject.gameObject);
        }
    }

    public static bool ObjectsExist()
    {
        return instanceCount > 0;
    }
}
