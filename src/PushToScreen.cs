using UnityEngine;


/// <summary>
/// Checks if a game object is within camera range, and if not applies a force to the 
/// rigidbody to make it move towards camera.
/// </summary>
public class PushToScreen : MonoBehaviour
{

    private Rigidbody body;

    public float strength = 100;
    public Vector2 offset = new Vector2(2, 2);


    void Start()
    {
        body = GetComponent<Rigidbody>();
    }



    // Update is called once per frame
    void FixedUpdate()
    {
        // A zero result means the object is on screen within offset.
        var distance = Cam.DistanceFromScreen(ReferencePoint, offset);
        if (distance.x == 0 && distance.y == 0)
        {
            return;

        }
        else
        {
            if (body != null)
            {
                // Force opposes the distance. Acceleration ignores mass: distance 1, step 0.02 and
                // strength 100 give an acceleration of 2.
                body.AddForce(-1 * distance * Time.deltaTime * strength,ForceMode.Acceleration);
            }
        }
    }
    Vector3 ReferencePoint
    {
        get
        {
            return transform.position;
        }
    }

    Camera Cam
    {
        get
        {
            return Camera.main;
        }
    }




}
