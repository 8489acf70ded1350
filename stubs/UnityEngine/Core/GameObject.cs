// Stand-in for the engine's GameObject: active state, tag, layer, components, Find, messages; no rendering.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the active flag, tag, layer, component list and scene handle in plain fields, and
    /// answers component, message and lookup calls by walking that list and the transform tree.
    /// Unlike Unity, it takes tags and layers without checking them and does no rendering.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_Layer;
        internal int m_SceneHandle;

        public GameObject(string name) : this(name, new Transform())
        {
        }

        internal GameObject(string name, Transform transform)
        {
            m_Name = name ?? "";
            m_Transform = transform;
            transform.m_GameObject = this;
            m_Components.Add(transform);
            m_SceneHandle = SceneManagement.SceneManager.CreationHandle;
            Engine.GameObjects.Add(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored, including a tag that is not defined; Unity throws a
            // UnityException when a tag not defined in the tag manager is assigned.
            set { m_Tag = value; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored here; Unity refuses a layer outside 0 to 31 and reports an error
            // instead.
            set { m_Layer = value; }
        }

        public bool CompareTag(string tag)
        {
            // A tag that is not defined just gives false in this stub; Unity reports an error for
            // it.
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                {
                    return false;
                }
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    GameObject g = t.m_GameObject;
                    if (!g.m_ActiveSelf)
                    {
                        return false;
                    }
                    if (t.m_Parent == null && g.m_SceneHandle == SceneManagement.SceneManager.AssetHandle)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Runs OnEnable/OnDisable (and Awake the first time) on the behaviours whose active state changes.
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was && !now)
            {
                Engine.Deactivate(this);
            }
            else if (!was && now)
            {
                Engine.Activate(this);
            }
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // This stub adds only MeshFilter and MeshRenderer and assigns no mesh; Unity also
            // gives the primitive its mesh and adds a collider.
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            return go;
        }

        // Components
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed)
            {
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return m_Transform;
            }
            foreach (object attribute in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in RequiredTypes(attribute))
                {
                    if (!required.IsAbstract && !required.IsInterface && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType);
            Cloner.FillSerializedDefaults(c);
            Attach(c);
            if (activeInHierarchy)
            {
                Engine.AwakeAndEnable(c);
            }
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            c.m_Messages = Messages.For(c.GetType());
            m_Components.Add(c);
            Engine.Components.Add(c);
        }

        private static IEnumerable<Type> RequiredTypes(object attribute)
        {
            foreach (FieldInfo f in attribute.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.FieldType == typeof(Type) && f.GetValue(attribute) != null)
                {
                    yield return (Type)f.GetValue(attribute);
                }
            }
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = m_Transform;
            replacement.m_GameObject = this;
            replacement.m_LocalPosition = old.m_LocalPosition;
            replacement.m_LocalRotation = old.m_LocalRotation;
            replacement.m_LocalScale = old.m_LocalScale;
            replacement.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[Engine.IndexOfRef(siblings, old)] = replacement;
            }
            replacement.m_Children.AddRange(old.m_Children);
            foreach (Transform child in replacement.m_Children)
            {
                child.m_Parent = replacement;
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            m_Components[Engine.IndexOfRef(m_Components, old)] = replacement;
            m_Transform = replacement;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            GetComponents(result);
            return result.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
            {
                if (c is T found)
                {
                    results.Add(found);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive, true);
            return result.Count > 0 ? result[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive, false);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectInChildren(result, includeInactive, false);
        }

        // Depth first: this object's components, then each child's subtree in order.
        private bool CollectInChildren<T>(List<T> result, bool includeInactive, bool firstOnly)
        {
            if (includeInactive || activeInHierarchy)
            {
                foreach (Component c in m_Components)
                {
                    if (c is T found)
                    {
                        result.Add(found);
                        if (firstOnly)
                        {
                            return true;
                        }
                    }
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.CollectInChildren(result, includeInactive, firstOnly) && firstOnly)
                {
                    return true;
                }
            }
            return false;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.activeInHierarchy)
                {
                    T found = t.m_GameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        // Messages: every component of this (active) object that has a method of that name gets it, private ones too.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        private bool Broadcast(string methodName, object parameter)
        {
            bool received = Deliver(methodName, parameter);
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                received |= child.m_GameObject.Broadcast(methodName, parameter);
            }
            return received;
        }

        private bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m = Messages.FindForValue(c.GetType(), methodName, value);
                if (m != null)
                {
                    received = true;
                    Messages.Call(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
                }
            }
            return received;
        }

        // Lookup
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string first = path.Substring(0, slash);
                string rest = path.Substring(slash + 1);
                foreach (GameObject go in Engine.GameObjects.ToArray())
                {
                    if (go.m_Name == first && go.activeInHierarchy)
                    {
                        Transform found = go.m_Transform.Find(rest);
                        if (found != null && found.m_GameObject.activeInHierarchy)
                        {
                            return found.m_GameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in Engine.GameObjects)
            {
                if (go.m_Name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws a
            // UnityException.
            foreach (GameObject go in Engine.GameObjects)
            {
                if (go.m_Tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, while Unity throws a
            // UnityException.
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in Engine.GameObjects)
            {
                if (go.m_Tag == tag && go.activeInHierarchy)
                {
                    result.Add(go);
                }
            }
            return result.ToArray();
        }
    }
}
