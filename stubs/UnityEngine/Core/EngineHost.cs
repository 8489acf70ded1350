// Host-facing part of the engine stand-in (not an engine API): frame stepping, scene list, settings, quit flag and log for example/ and tests/.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Settings the host may change; Reset puts them back to these defaults.
        public static float FrameDelta = 1f / 60f;
        public static string PersistentDataPath;
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static SystemLanguage SystemLanguage = SystemLanguage.English;
        public static OperatingSystemFamily OperatingSystemFamily = OperatingSystemFamily.Other;

        // Every Debug line ("[Log] ...", "[Warning] ...", "[Error] ..."), and every URL given to Application.OpenURL.
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();

        private static bool s_QuitSent;

        // Set by Application.Quit; the frame in which it is set ends with OnApplicationQuit.
        public static bool QuitRequested { get; internal set; }

        // Destroys every object (DontDestroyOnLoad ones and prefabs too) and clears scenes, time, input, quit flag, logs and the sign-in.
        public static void Reset()
        {
            Engine.Reset();
            SceneManagement.SceneManager.ResetInternal();
            Time.Reset();
            Input.ResetForHost();
            Application.targetFrameRate = -1;
            QuitRequested = false;
            s_QuitSent = false;
            FrameDelta = 1f / 60f;
            PersistentDataPath = null;
            Platform = RuntimePlatform.Android;
            SystemLanguage = SystemLanguage.English;
            OperatingSystemFamily = OperatingSystemFamily.Other;
            Log.Clear();
            OpenedUrls.Clear();
            EventSystems.EventSystem.HostPointerOverGameObject = false;
            Social.active = null;
            GooglePlayGames.PlayGamesPlatform.ResetInternal();
        }

        // The build-settings scene list; the first one is the active scene the host fills before stepping.
        public static void SetBuildScenes(params string[] names)
        {
            SceneManagement.SceneManager.SetBuildScenes(names);
        }

        // A prefab: a GameObject kept outside the scenes (never active, never found, never unloaded) for Instantiate.
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_SceneHandle = SceneManagement.SceneManager.AssetHandle;
            return go;
        }

        // One frame each: time, pending loads, fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Start, Update,
        // Invoke, coroutines, LateUpdate, OnPreRender on enabled cameras' behaviours, OnGUI, end of input frame, async loads,
        // end-of-frame destruction, quit message.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        private static void Frame()
        {
            Time.BeginFrame(FrameDelta);
            SceneManagement.SceneManager.ProcessPendingLoads();
            Engine.RunStarts();
            while (Time.NextFixedStep())
            {
                Time.s_InFixedStep = true;
                Engine.Run(m => m.FixedUpdate);
                Physics.FixedStepInternal();
                Coroutine.Resume(true);
                Time.s_InFixedStep = false;
            }
            Engine.RunStarts();
            Engine.Run(m => m.Update);
            Engine.RunInvokes();
            Coroutine.Resume(false);
            Engine.Run(m => m.LateUpdate);
            foreach (Camera camera in Object.FindObjectsOfType<Camera>())
            {
                if (!camera.enabled)
                {
                    continue;
                }
                foreach (MonoBehaviour behaviour in camera.GetComponents<MonoBehaviour>())
                {
                    if (behaviour.isActiveAndEnabled)
                    {
                        Messages.Call(behaviour, Messages.Find(behaviour.GetType(), "OnPreRender", 0), null);
                    }
                }
            }
            Engine.Run(m => m.OnGUI);
            Input.EndFrameInternal();
            SceneManagement.SceneManager.ProgressAsyncLoads();
            Engine.ProcessDestroyQueue();
            if (QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                Engine.Broadcast(m => m.OnApplicationQuit, null);
            }
        }

        // OnApplicationFocus(bool) / OnApplicationPause(bool) to every active and enabled behaviour that has it.
        public static void SetFocus(bool hasFocus)
        {
            Engine.Broadcast(m => m.OnApplicationFocus, new object[] { hasFocus });
        }

        public static void SetPause(bool paused)
        {
            Engine.Broadcast(m => m.OnApplicationPause, new object[] { paused });
        }
    }
}
