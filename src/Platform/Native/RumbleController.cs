/*
 * Accepts rumble start and stop requests without any effect; the pointer-id overloads drop the id
 * and forward to the plain methods.
 */
namespace Platform.Native {
    public class RumbleController {
        public static void StartRumble(RumblePattern pattern) {
            // Dummy implementation: do nothing
        }

        public static void StartRumble(RumblePattern pattern, int pointerId) {
            StartRumble(pattern);
        }

        public static void StopRumble() {
            // Dummy implementation: do nothing
        }

        public static void StopRumble(int pointerId) {
            StopRumble();
        }
    }
}
