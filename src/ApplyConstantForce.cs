/*
 * Pushes the Rigidbody each physics step with direction times strength, scaled by fixedDeltaTime,
 * at the applyAt transform's position.
 */
using UnityEngine;

public class ApplyConstantForce : MonoBehaviour {
    public float strength = 1.0f;
    public Transform applyAt;
    public Vector3 direction;

    Rigidbody body;

    void Start() {
        body = GetComponent<Rigidbody>();
    }

    void FixedUpdate() {
        body.AddForceAtPosition(direction * strength * Time.fixedDeltaTime, applyAt.position);
    }
}
