/*
 * Reads Escape and Return from Unity's keyboard input, each true only in the frame its key goes
 * down.
 */
namespace Platform.Native {
    public class PlatformInput {
        public static bool EscapePressed {
            get { return UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape); }
        }
        public static bool EnterPressed {
            get { return UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Return); }
        }
    }
}
