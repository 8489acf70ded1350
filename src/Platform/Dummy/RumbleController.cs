namespace Platform.Dummy {
    /// <summary>
    /// Every method here is a no-op, so rumble requests never reach hardware on this build.
    /// </summary>
    public class RumbleController {
        public static void StartRumble(RumblePattern pattern) {
            // Dummy implementation: do nothing
        }

        public static void StartRumble(RumblePattern pattern, int pointerId) {
            // Dummy implementation: do nothing
        }

        /// <summary>
        /// Nothing is started, so there is nothing to stop; the per-pointer overload likewise
        /// ignores its id.
        /// </summary>
        public static void StopRumble() {
            // Dummy implementation: do nothing
        }

        public static void StopRumble(int pointerId) {
            // Dummy implementation: do nothing
        }
    }
}
