/*
 * Reports Escape and Enter as never pressed, whatever keys the player uses.
 */
using UnityEngine;

namespace Platform.IOS {
    public class PlatformInput {
        public static bool EscapePressed => false;
        public static bool EnterPressed => false;
    }
}
