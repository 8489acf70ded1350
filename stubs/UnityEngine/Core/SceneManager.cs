// Stand-in for the engine's UnityEngine.SceneManagement: the build list given by the host, loads that swap the objects; contents come from the host.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public string name
        {
            get { return SceneManager.Info(m_Handle).Name; }
        }

        public int buildIndex
        {
            get { return SceneManager.Info(m_Handle).BuildIndex; }
        }
    }

    public class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        internal const int AssetHandle = -2;

        internal sealed class SceneInfo
        {
            public string Name;
            public int BuildIndex;
        }

        private static readonly Dictionary<int, SceneInfo> s_Scenes = new Dictionary<int, SceneInfo>();
        private static readonly List<string> s_BuildScenes = new List<string>();
        private static readonly List<Scene> s_Loaded = new List<Scene>();
        private static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        private static readonly List<AsyncOperation> s_Async = new List<AsyncOperation>();
        private static int s_NextHandle = 1;
        private static Scene s_Active;
        private static int s_CreationHandle;

        static SceneManager()
        {
            ResetInternal();
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings
        {
            get { return s_BuildScenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        // The loaded scenes in load order; with single loads index 0 is the active scene.
        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Loaded.Count)
            {
                throw new ArgumentException("Invalid scene index " + index);
            }
            return s_Loaded[index];
        }

        // Takes effect at the start of the next frame.
        public static void LoadScene(string sceneName)
        {
            AsyncOperation load = Request(sceneName, LoadSceneMode.Single);
            if (load != null)
            {
                s_Pending.Add(load);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation load = Request(sceneName, mode);
            if (load != null)
            {
                s_Async.Add(load);
            }
            return load;
        }

        private static AsyncOperation Request(string sceneName, LoadSceneMode mode)
        {
            // Only an exact match of a name in the build list is found here, unlike Unity, whose
            // LoadScene also accepts a scene's path.
            int index = s_BuildScenes.IndexOf(sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation load = new AsyncOperation();
            load.m_BuildIndex = index;
            load.m_Mode = mode;
            return load;
        }

        internal static SceneInfo Info(int handle)
        {
            SceneInfo info;
            return s_Scenes.TryGetValue(handle, out info) ? info : new SceneInfo { Name = "", BuildIndex = -1 };
        }

        // The scene new objects go to: the active one, or the one whose sceneLoaded is being sent.
        internal static int CreationHandle
        {
            get { return s_CreationHandle != 0 ? s_CreationHandle : s_Active.m_Handle; }
        }

        // Host side
        internal static void SetBuildScenes(string[] names)
        {
            s_BuildScenes.Clear();
            s_BuildScenes.AddRange(names);
            if (names.Length > 0 && s_Scenes[s_Active.m_Handle].BuildIndex < 0)
            {
                SceneInfo active = s_Scenes[s_Active.m_Handle];
                active.Name = names[0];
                active.BuildIndex = 0;
            }
        }

        internal static void ProcessPendingLoads()
        {
            AsyncOperation[] pending = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (AsyncOperation load in pending)
            {
                Execute(load);
            }
        }

        /// <summary>
        /// Progress climbs by a fixed 0.3 per call and is capped at 0.9, and the load runs on the
        /// first call that finds it at 0.9; from 0 that is 0.3, 0.6, 0.9, then Execute on the
        /// fourth call. Unity's progress instead follows the actual loading.
        /// </summary>
        internal static void ProgressAsyncLoads()
        {
            foreach (AsyncOperation load in s_Async.ToArray())
            {
                if (load.m_Progress < 0.9f)
                {
                    load.m_Progress = Math.Min(0.9f, load.m_Progress + 0.3f);
                }
                else
                {
                    s_Async.Remove(load);
                    Execute(load);
                }
            }
        }

        // Single: every object but DontDestroyOnLoad ones (and prefabs) goes; then the host fills the scene on sceneLoaded.
        private static void Execute(AsyncOperation load)
        {
            // Single loads destroy the old roots at once and replace the active scene without
            // raising sceneUnloaded or activeSceneChanged, which Unity sends at this point and
            // this stub does not define.
            if (load.m_Mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.GameObjects.ToArray())
                {
                    if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_SceneHandle != DontDestroyHandle && go.m_SceneHandle != AssetHandle)
                    {
                        Engine.DestroyNow(go);
                    }
                }
                s_Loaded.Clear();
            }
            Scene scene = NewScene(s_BuildScenes[load.m_BuildIndex], load.m_BuildIndex);
            if (load.m_Mode == LoadSceneMode.Single)
            {
                s_Active = scene;
            }
            load.m_Progress = 1f;
            load.m_IsDone = true;
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null)
            {
                s_CreationHandle = scene.m_Handle;
                foreach (UnityAction<Scene, LoadSceneMode> callback in handler.GetInvocationList())
                {
                    try
                    {
                        callback(scene, load.m_Mode);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                s_CreationHandle = 0;
            }
        }

        private static Scene NewScene(string name, int buildIndex)
        {
            int handle = s_NextHandle++;
            s_Scenes[handle] = new SceneInfo { Name = name, BuildIndex = buildIndex };
            Scene scene = new Scene(handle);
            s_Loaded.Add(scene);
            return scene;
        }

        internal static void ResetInternal()
        {
            s_Scenes.Clear();
            s_BuildScenes.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Async.Clear();
            s_CreationHandle = 0;
            sceneLoaded = null;
            s_Active = NewScene("", -1);
        }
    }
}
