/*
 * Records the starting height, then SetKinematic drops the object below that height by the joint's
 * linear limit and freezes its rigidbody.
 */
using UnityEngine;

public class LockBridge : MonoBehaviour
{

    public Spline spline;


    ConfigurableJoint joint;
    Rigidbody body;

	float initialY;

    // Use this for initialization
    void Start()
    {
        body = GetComponent<Rigidbody>();
        joint = GetComponent<ConfigurableJoint>();

		initialY = transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetKinematic()
    {
        // Without both components the call does nothing.
        if (joint == null || body == null)
            return;


        transform.PositionY( initialY - joint.linearLimit.limit );

        body.isKinematic = true;
    }
}
