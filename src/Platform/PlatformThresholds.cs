using UnityEngine;
using UnityEngine.SceneManagement;

namespace Platform {
    public class PlatformThresholds : ScriptableObject {
        [SerializeField]
        private InputThresholds inputGeneral = new InputThresholds();

        [SerializeField]
        private Switch.InputThresholdsSwitch inputSwitch = new Switch.InputThresholdsSwitch();

        public InputThresholds input {
            get; private set;
        }

        /// <summary>
        /// Re-applies inspector edits at play time. Before the first scene load, input is still
        /// null and the load applies them.
        /// </summary>
        void OnValidate() {
            if (Application.isPlaying && input != null) {
                input.Apply();
            }
        }

        void OnEnable() {
            SceneManager.sceneLoaded += SceneLoaded;
        }

        void OnDisable() {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        /// <summary>
        /// input is set and initialised on each scene load; any Switch thresholds stay unused here.
        /// </summary>
        void SceneLoaded(Scene s, LoadSceneMode m) {
            input = inputGeneral;
            input.Initialize();
        }
    }
}
