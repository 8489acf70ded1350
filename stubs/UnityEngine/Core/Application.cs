// Stand-in for the engine's Application, Debug, Resources and SystemInfo: paths, quit, URLs (logged only), console log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11
    }

    public enum OperatingSystemFamily
    {
        Other = 0,
        MacOSX = 1,
        Windows = 2,
        Linux = 3
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        Dutch = 9,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static string version
        {
            // A fixed value here; Unity gives the version set for the built application.
            get { return "1.0"; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform
        {
            get { return EngineHost.Platform; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return EngineHost.SystemLanguage; }
        }

        // The host's folder (EngineHost.PersistentDataPath), else a folder under the system's temp folder; created on demand.
        public static string persistentDataPath
        {
            get { return CreateFolder(EngineHost.PersistentDataPath ?? Path.Combine(Path.GetTempPath(), "game-standin")); }
        }

        public static string temporaryCachePath
        {
            get { return CreateFolder(Path.Combine(Path.GetTempPath(), "game-standin-cache")); }
        }

        public static string dataPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Data"); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        private static string CreateFolder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        // Only flags the request; the host sees EngineHost.QuitRequested and the step sends OnApplicationQuit.
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }

        // Logged and recorded in EngineHost.OpenedUrls, never fetched.
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            EngineHost.OpenedUrls.Add(url);
        }
    }

    public class SystemInfo
    {
        public static OperatingSystemFamily operatingSystemFamily
        {
            get { return EngineHost.OperatingSystemFamily; }
        }
    }

    // Writes "[Log] msg", "[Warning] msg", "[Error] msg" to the console and to EngineHost.Log.
    public class Debug
    {
        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("Log", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        /// <summary>
        /// The context is dropped; in Unity it links the console entry to that object.
        /// </summary>
        public static void LogWarning(object message, Object context)
        {
            Write("Warning", message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Write("Warning", string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write("Error", string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write("Error", exception);
        }

        private static void Write(string kind, object message)
        {
            string line = "[" + kind + "] " + (message == null ? "Null" : message.ToString());
            Console.Out.WriteLine(line);
            EngineHost.Log.Add(line);
        }
    }

    // No assets here: Load finds nothing; FindObjectsOfTypeAll lists live objects, inactive ones and prefabs too.
    public class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.FindObjects<T>(true).ToArray();
        }

        /// <summary>
        /// Unity returns null without logging when no resource matches; this stub also warns, so
        /// each failed load shows in EngineHost.Log.
        /// </summary>
        public static Object Load(string path)
        {
            Debug.LogWarning("Resources.Load: no asset '" + path + "' in the stand-in");
            return null;
        }
    }
}
