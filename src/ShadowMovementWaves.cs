/*
 * Each frame moves the parent horizontally to follow the target at its starting offset, capped at
 * x = 8. It drives the Wave's offset from the parent's travel and its fade from how high the
 * target has risen.
 */
using UnityEngine;

public class ShadowMovementWaves : MonoBehaviour {

    [SerializeField]
    Transform target;

    [SerializeField]
    float WaveOffsetAmount = 2f;

    [SerializeField]
    float WaveFadeDistance = 5f;

    Renderer rend;

    Transform parent;

    Vector3 offset;

    Vector3 localPosition = Vector3.zero;
    Vector3 parentPosition;

    Wave wave;

    float startPosX;
    float startPosY;


    void Start() {
        wave = gameObject.GetComponent<Wave>();
        parent = transform.parent;

        parentPosition = parent.position;
        startPosX = parentPosition.x;
        startPosY = target.position.y;

        offset = parent.position - target.position;
    }

    void Update() {
        parentPosition.x = target.position.x + offset.x;
        parentPosition.x = Mathf.Min(parentPosition.x, 8);
        parent.position = parentPosition;

        wave.SetWaveOffset((parentPosition.x - startPosX) * WaveOffsetAmount);
        // With the default distance 5, a rise of 0.1 or less gives 1, a rise of 2.55 gives 0.5,
        // and a rise of 5 or more gives 0.
        wave.SetWaveFade(Mathf.InverseLerp(WaveFadeDistance, 0.1f, target.position.y - startPosY));
    }
}
