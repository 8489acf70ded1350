// Stand-in for the engine's player loop internals: object registry, life-cycle messages by name, destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // The engine messages a type declares (private, protected and inherited ones too).
    internal sealed class MessageSet
    {
        public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy;
        public MethodInfo OnApplicationFocus, OnApplicationPause, OnApplicationQuit;
    }

    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, MessageSet> s_Sets = new Dictionary<Type, MessageSet>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Named = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> s_ForValue = new Dictionary<(Type, string, Type), MethodInfo>();

        public static MessageSet For(Type type)
        {
            MessageSet set;
            if (!s_Sets.TryGetValue(type, out set))
            {
                set = new MessageSet
                {
                    Awake = Find(type, "Awake", 0),
                    OnEnable = Find(type, "OnEnable", 0),
                    Start = Find(type, "Start", 0),
                    Update = Find(type, "Update", 0),
                    FixedUpdate = Find(type, "FixedUpdate", 0),
                    LateUpdate = Find(type, "LateUpdate", 0),
                    OnGUI = Find(type, "OnGUI", 0),
                    OnDisable = Find(type, "OnDisable", 0),
                    OnDestroy = Find(type, "OnDestroy", 0),
                    OnApplicationFocus = Find(type, "OnApplicationFocus", 1),
                    OnApplicationPause = Find(type, "OnApplicationPause", 1),
                    OnApplicationQuit = Find(type, "OnApplicationQuit", 0)
                };
                s_Sets[type] = set;
            }
            return set;
        }

        // The most derived instance method of that name taking parameterCount parameters, or null.
        public static MethodInfo Find(Type type, string name, int parameterCount)
        {
            (Type, string, int) key = (type, name, parameterCount);
            MethodInfo found;
            if (s_Named.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Named[key] = found;
            return found;
        }

        // For SendMessage: a one-parameter method the value fits, else a parameterless one.
        public static MethodInfo FindForValue(Type type, string name, object value)
        {
            (Type, string, Type) key = (type, name, value == null ? null : value.GetType());
            MethodInfo found;
            if (!s_ForValue.TryGetValue(key, out found))
            {
                found = SearchForValue(type, name, value);
                s_ForValue[key] = found;
            }
            return found;
        }

        private static MethodInfo SearchForValue(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value)))
                    {
                        return m;
                    }
                }
            }
            return Find(type, name, 0);
        }

        // Calls a message; an exception is logged and the frame goes on, as in the engine.
        public static object Call(Object target, MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    internal static class Engine
    {
        internal sealed class Invocation
        {
            public readonly MonoBehaviour Target;
            public readonly string Method;
            public readonly double Time;

            public Invocation(MonoBehaviour target, string method, double time)
            {
                Target = target;
                Method = method;
                Time = time;
            }
        }

        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<ScriptableObject> ScriptableObjects = new List<ScriptableObject>();
        internal static readonly List<Component> PendingStarts = new List<Component>();
        internal static readonly List<Invocation> Invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();

        // Life cycle
        internal static void AwakeAndEnable(Component c)
        {
            if (!c.m_Awakened)
            {
                c.m_Awakened = true;
                Messages.Call(c, c.m_Messages.Awake, null);
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
                {
                    return;
                }
            }
            if (c.EnabledFlag)
            {
                Enable(c);
            }
        }

        internal static void Enable(Component c)
        {
            if (c.m_EnableCalled)
            {
                return;
            }
            c.m_EnableCalled = true;
            if (!c.m_Started && !c.m_StartQueued)
            {
                c.m_StartQueued = true;
                PendingStarts.Add(c);
            }
            Messages.Call(c, c.m_Messages.OnEnable, null);
        }

        internal static void Disable(Component c)
        {
            if (!c.m_EnableCalled)
            {
                return;
            }
            c.m_EnableCalled = false;
            Messages.Call(c, c.m_Messages.OnDisable, null);
        }

        // The object became active in the hierarchy: Awake/OnEnable on it, then on its active children.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c.m_Destroyed && !(c is Transform))
                {
                    AwakeAndEnable(c);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.activeInHierarchy && ReferenceEquals(child.m_Parent, go.m_Transform))
                {
                    Activate(child.m_GameObject);
                }
            }
        }

        // The object became inactive: OnDisable and its coroutines stop, on it and its children.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Disable(c);
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(child.m_GameObject);
                }
            }
        }

        internal static void RunStarts()
        {
            while (PendingStarts.Count > 0)
            {
                Component[] batch = PendingStarts.ToArray();
                PendingStarts.Clear();
                foreach (Component c in batch)
                {
                    c.m_StartQueued = false;
                    if (c.m_Destroyed || c.m_Started || !c.m_EnableCalled)
                    {
                        continue;
                    }
                    c.m_Started = true;
                    object result = Messages.Call(c, c.m_Messages.Start, null);
                    IEnumerator routine = result as IEnumerator;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (routine != null && mb != null && !mb.m_Destroyed)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        // Update, LateUpdate or FixedUpdate on started, active and enabled components.
        internal static void Run(Func<MessageSet, MethodInfo> select)
        {
            foreach (Component c in Components.ToArray())
            {
                if (c.m_Started && c.m_EnableCalled && !c.m_Destroyed)
                {
                    Messages.Call(c, select(c.m_Messages), null);
                }
            }
        }

        // OnApplicationFocus/Pause/Quit on active and enabled components.
        internal static void Broadcast(Func<MessageSet, MethodInfo> select, object[] args)
        {
            foreach (Component c in Components.ToArray())
            {
                if (c.m_EnableCalled && !c.m_Destroyed)
                {
                    Messages.Call(c, select(c.m_Messages), args);
                }
            }
        }

        internal static void RunInvokes()
        {
            foreach (Invocation call in Invokes.ToArray())
            {
                if (Time.s_Time < call.Time - Time.Epsilon)
                {
                    continue;
                }
                Invokes.Remove(call);
                if (call.Target.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m = Messages.Find(call.Target.GetType(), call.Method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + call.Target.GetType().Name + "." + call.Method + " couldn't be called.");
                    continue;
                }
                Messages.Call(call.Target, m, null);
            }
        }

        // Destruction
        internal static void QueueDestroy(Object obj, float t)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        // End of frame: the Destroy calls that are due take effect.
        internal static void ProcessDestroyQueue()
        {
            List<Object> due = new List<Object>();
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (Time.s_Time >= s_DestroyQueue[i].Value - Time.Epsilon)
                {
                    due.Add(s_DestroyQueue[i].Key);
                    s_DestroyQueue.RemoveAt(i--);
                }
            }
            foreach (Object obj in due)
            {
                if (!obj.m_Destroyed)
                {
                    DestroyNow(obj);
                }
            }
        }

        // Lists of engine objects are searched by reference: destroyed objects compare equal to null, and to each other.
        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i >= 0)
            {
                list.RemoveAt(i);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component c = obj as Component;
            ScriptableObject so = obj as ScriptableObject;
            if (go != null)
            {
                DestroyGameObject(go);
            }
            else if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            }
            else if (c != null)
            {
                Disable(c);
                if (c.m_Awakened)
                {
                    Messages.Call(c, c.m_Messages.OnDestroy, null);
                }
                Forget(c);
                if (c.m_GameObject != null)
                {
                    RemoveRef(c.m_GameObject.m_Components, c);
                }
            }
            else if (so != null)
            {
                if (so.m_EnableCalled)
                {
                    so.m_EnableCalled = false;
                    Messages.Call(so, so.m_Messages.OnDisable, null);
                }
                Messages.Call(so, so.m_Messages.OnDestroy, null);
                so.m_Destroyed = true;
                RemoveRef(ScriptableObjects, so);
            }
            else
            {
                // Any other Object is only flagged as destroyed here, while Unity also frees the
                // engine-side data behind it.
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                Deactivate(go);
            }
            if (go.m_Destroyed)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Awakened && !c.m_Destroyed)
                    {
                        c.m_Awakened = false;
                        Messages.Call(c, c.m_Messages.OnDestroy, null);
                    }
                }
            }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null)
            {
                RemoveRef(parent.m_Children, go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    Forget(c);
                }
                g.m_Destroyed = true;
                RemoveRef(GameObjects, g);
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                CollectTree(child.m_GameObject, tree);
            }
        }

        private static void Forget(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
            }
            c.m_Destroyed = true;
            c.m_EnableCalled = false;
            RemoveRef(Components, c);
        }

        // Lookup: objects of type T (components, GameObjects, ScriptableObjects); all = inactive ones and prefabs too.
        internal static List<T> FindObjects<T>(bool all) where T : Object
        {
            List<T> result = new List<T>();
            foreach (GameObject go in GameObjects)
            {
                if (!all && !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    result.Add(g);
                }
                foreach (Component c in go.m_Components)
                {
                    if (c is T found)
                    {
                        result.Add(found);
                    }
                }
            }
            foreach (ScriptableObject so in ScriptableObjects)
            {
                if (so is T found)
                {
                    result.Add(found);
                }
            }
            return result;
        }

        internal static void Reset()
        {
            foreach (GameObject go in GameObjects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (ScriptableObject so in ScriptableObjects.ToArray())
            {
                DestroyNow(so);
            }
            foreach (GameObject go in GameObjects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                {
                    c.m_Destroyed = true;
                }
            }
            GameObjects.Clear();
            Components.Clear();
            ScriptableObjects.Clear();
            PendingStarts.Clear();
            Invokes.Clear();
            s_DestroyQueue.Clear();
            Coroutine.Running.Clear();
        }
    }
}
