namespace Platform.Android
{
    /// <summary>
    /// On Android rumble does nothing: it inherits the no-op native rumble, and the pointer overloads
    /// just forward to the plain ones.
    /// </summary>
    public class RumbleController : Native.RumbleController
    {
        public static void StartRumble(RumblePattern pattern)
        {
        }

        public static void StartRumble(RumblePattern pattern, int pointerId)
        {
            StartRumble(pattern);
        }

        public static void StopRumble()
        {
        }

        public static void StopRumble(int pointerId)
        {
            StopRumble();
        }
    }
}
