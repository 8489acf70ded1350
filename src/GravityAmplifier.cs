/*
 * Pushes the Rigidbody with a steady force of gravity times factor each physics step.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class GravityAmplifier : MonoBehaviour {
    public float factor = 1;

    Vector3 downwardForce;
    Rigidbody body;

    void Start () {
        body = GetComponent<Rigidbody>();
    }

    void OnEnable() {
        // Computed on enable, so later changes to factor need a re-enable.
        downwardForce = Physics.gravity * factor;
    }

	void FixedUpdate () {
        body.AddForce(downwardForce);
    }
}
