/*
 * Adds the gear's transmission vector to the scale saved in Initialize and shifts the saved
 * position by scaleDirection times half that vector.
 */
using UnityEngine;

public class ScaleThroughGear : TransformThroughGear {

    private Vector3 initialPosition;
    private Vector3 initialScale;

    // down or up
    public int scaleDirection = -1;

    protected override void Initialize() {
        initialPosition = transform.position;
        initialScale = transform.localScale;
    }

    protected override void UpdateTransform(Vector3 transmission) {
        transform.localScale = transmission + initialScale;

        // position
        transform.position = (scaleDirection * transmission / 2) + initialPosition;
    }
}
