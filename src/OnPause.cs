/*
 * Listens to the GameController singleton's pauseChanged event from Start and forwards each change
 * to onPause or onResume depending on the flag.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnPause : MonoBehaviour {
    public UnityEvent onPause;
    public UnityEvent onResume;

    // Use this for initialization
    void Start() {
        SingletonBehavior<GameController>.Instance.pauseChanged.AddListener(OnPauseChanged);
    }

    void OnPauseChanged(bool paused) {
        if (paused) {
            onPause.Invoke();
        } else {
            onResume.Invoke();
        }
    }
}
