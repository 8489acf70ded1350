// Stand-in for the engine's Screen and QualitySettings (UnityEngine): screen size and density set by the host or SetResolution, display modes and quality values kept as data.
namespace UnityEngine
{
    public sealed class Screen
    {
        const int DefaultWidth = 1920, DefaultHeight = 1080;

        static int w = DefaultWidth, h = DefaultHeight;
        static float d = 160f;

        public static int width => w;
        public static int height => h;
        public static float dpi => d;
        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution => Mode(w, h);

        public static Resolution[] resolutions => new Resolution[]
        {
            Mode(1280, 720), Mode(1366, 768), Mode(1600, 900), Mode(1920, 1080), Mode(2560, 1440)
        };

        static Resolution Mode(int width, int height)
        {
            return new Resolution { width = width, height = height, refreshRate = 60 };
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetSize(width, height);
            fullScreen = fullscreen;
        }

        // ---- Host-facing part: the window size and density the game sees. ----
        public static void SetSize(int width, int height)
        {
            w = width;
            h = height;
        }

        public static void SetDpi(float dpi)
        {
            d = dpi;
        }

        internal static void ResetInternal()
        {
            w = DefaultWidth;
            h = DefaultHeight;
            d = 160f;
            fullScreen = true;
        }
    }

    public sealed class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }

        internal static void ResetInternal()
        {
            vSyncCount = 1;
            antiAliasing = 0;
        }
    }
}
