using UnityEngine;

/// <summary>
/// Pushes the object along world X by speed each frame. Without a Rigidbody it moves the transform,
/// with a kinematic Rigidbody it uses MovePosition, and with a dynamic Rigidbody it applies
/// forceDirection * speed as a force.
/// </summary>
public class Move : MonoBehaviour {

    public float speed = 1;

    // this overrides the speed above when a rigidbody is available (together with a suitable object drag)
    public Vector3 forceDirection = Vector3.right;

    private Rigidbody body;

    // Use this for initialization
    void Start() {
        body = GetComponent<Rigidbody>();
    }

    // Update is called once per frame
    void Update() {
        if (body == null) {
            // Moves speed units per frame, so the speed on screen depends on the frame rate.
            transform.PositionX(transform.position.x + speed);
        }
        else if (body.isKinematic) {
            body.MovePosition(transform.position + new Vector3(speed, 0, 0)); // is not the 'official' way for kinematic, but works quite great...
        }
    }

    void FixedUpdate() {
        // Forces are applied in FixedUpdate to match the physics step; kinematic bodies are
        // skipped because forces do not act on them.
        if (body != null && !body.isKinematic) {
            body.AddForce(forceDirection * speed);
        }
    }

    public void SetSpeed(float newSpeed) {
        speed = newSpeed;
    }
}
