// Stand-in for the engine's Time: a simulated clock advanced by EngineHost.Step, timeScale honoured.
namespace UnityEngine
{
    public class Time
    {
        internal const double Epsilon = 1e-6;

        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_Realtime;
        internal static double s_FixedTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;
        private static float s_TimeScale = 1f;
        private static float s_FixedDeltaTime = 0.02f;

        // Inside FixedUpdate, time and deltaTime answer the fixed-step values, as in the engine.
        public static float time
        {
            get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)s_UnscaledTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Realtime; }
        }

        public static float fixedTime
        {
            get { return (float)s_FixedTime; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value > 0f ? value : 0f; }
        }

        internal static void BeginFrame(float frameDelta)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = frameDelta;
            // deltaTime is not capped in this stub, unlike Unity, which clamps it by
            // maximumDeltaTime.
            s_DeltaTime = frameDelta * s_TimeScale;
            s_Time += s_DeltaTime;
            s_UnscaledTime += frameDelta;
            // realtimeSinceStartup moves only by the simulated frame delta, unlike Unity, where it
            // reads the real clock.
            s_Realtime += frameDelta;
        }

        // True (and the fixed clock advanced) while another fixed step is due.
        internal static bool NextFixedStep()
        {
            if (s_FixedTime + s_FixedDeltaTime > s_Time + Epsilon)
            {
                return false;
            }
            s_FixedTime += s_FixedDeltaTime;
            return true;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_Realtime = s_FixedTime = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
        }
    }
}
