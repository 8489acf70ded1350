/*
 * Each physics step, moves the audio listener to a point between the tagged character and the main
 * camera, blended by cameraInfluenceFactor, and pins its z to the shared static zPosition. The
 * character is found at Start and found again whenever the game controller raises
 * characterChanged. While the game is playing and this object is selected in the editor, a gizmo
 * marks a listener point and every SoundEmitter draws its range.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(AudioListener))]
public class MagicListener : MonoBehaviour {
    public static float zPosition = 0;

    private Transform character;
    private Camera camera { get { return MainCamera.Instance; } }
    [Range(0f, 1f)]
    [Tooltip("Calculate listener position between charater (0) and camera " +
             "position (1)")]
    public float cameraInfluenceFactor = 0.5f;

    void Start () {
        SingletonBehavior<GameController>.Instance
            .characterChanged.AddListener(OnCharacterChanged);
        character = GameObject.FindGameObjectWithTag("Character").transform;
    }

    void OnDrawGizmosSelected() {
        if (Application.isPlaying) {
            // The gizmo blends toward the viewport centre at the character's depth and keeps that
            // z, so its sphere can differ from the position that FixedUpdate computes.
            Vector3 viewCenter = camera.ViewportToWorldPoint(new Vector3(
                0.5f, 0.5f, character.position.z - camera.transform.position.z
            ));
            Vector3 listenerPosition = Vector3.Lerp(
                character.position, viewCenter, cameraInfluenceFactor
            );
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(listenerPosition, 0.25f);

            // Also draw SoundEmitters
            var emitters = FindObjectsOfType<SoundEmitter>();
            foreach (var emitter in emitters) {
                emitter.DebugRender();
            }
        }
    }

    void FixedUpdate() {
        Vector3 characterPosition = character.position;
        Vector3 cameraPosition = camera.transform.position;
        Vector3 listenerPosition = Vector3.Lerp(
            characterPosition, cameraPosition, cameraInfluenceFactor
        );
        // The depth comes from the static zPosition and not from the blend, so the listener stays
        // a fixed z gap away from emitters held at SoundEmitter.zPosition.
        listenerPosition.z = zPosition;
        transform.position = listenerPosition;
    }

    void OnCharacterChanged() {
        character = GameObject.FindGameObjectWithTag("Character").transform;
    }
}
