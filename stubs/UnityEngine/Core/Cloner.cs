// Stand-in for the engine's Instantiate: copies a hierarchy with its components' fields, references into the copy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // What is copied follows the engine's serialization: in the game's types the public and [SerializeField]
    // fields of serializable types; in the stand-in's own types every field. [NonSerialized] fields are never
    // copied. Lists, arrays, dictionaries and serializable objects are copied, other references shared.
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly s_Stubs = typeof(Object).Assembly;
        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> s_StructCopied = new Dictionary<Type, bool>();

        internal static Object Instantiate(Object original, Transform parent, bool placeInWorld, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).m_GameObject;
            }
            if (source != null)
            {
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                GameObject clone = CloneTree(source, map, pairs);
                clone.m_Name = source.m_Name + "(Clone)";
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
                Transform t = clone.m_Transform;
                if (placeInWorld)
                {
                    // The position and rotation are written as local values before the parent is
                    // set, so under a moved, turned or scaled parent the clone ends up offset by
                    // that parent; Unity's Instantiate takes a given position and rotation as
                    // world values.
                    t.m_LocalPosition = position;
                    t.m_LocalRotation = rotation;
                }
                if (parent != null)
                {
                    t.m_Parent = parent;
                    parent.m_Children.Add(t);
                }
                if (clone.activeInHierarchy)
                {
                    Engine.Activate(clone);
                }
                return (Object)map[original];
            }
            Object copy = (Object)CreateFresh(original.GetType());
            copy.AssignInstanceID();
            map[original] = copy;
            CopyFields(original, copy, map);
            copy.m_Name = original.m_Name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            ScriptableObject so = copy as ScriptableObject;
            if (so != null)
            {
                so.Register();
            }
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            Transform st = source.m_Transform;
            RectTransform srt = st as RectTransform;
            Transform t = srt != null ? new RectTransform() : new Transform();
            GameObject go = new GameObject(source.m_Name, t);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.m_Tag = source.m_Tag;
            go.m_Layer = source.m_Layer;
            go.hideFlags = source.hideFlags;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (srt != null)
            {
                RectTransform rt = (RectTransform)t;
                rt.m_AnchorMin = srt.m_AnchorMin;
                rt.m_AnchorMax = srt.m_AnchorMax;
                rt.m_Pivot = srt.m_Pivot;
                rt.m_SizeDelta = srt.m_SizeDelta;
            }
            map[source] = go;
            map[st] = t;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)CreateFresh(c.GetType());
                copy.hideFlags = c.hideFlags;
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                }
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject childCopy = CloneTree(child.m_GameObject, map, pairs);
                childCopy.m_Transform.m_Parent = t;
                t.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        private static object CreateFresh(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null array, list or serializable object stays null in the copy here, while Unity's
            // serializer gives the clone an empty array or list or a new instance instead.
            if (value == null)
            {
                return null;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is MemberInfo)
            {
                return value;
            }
            object copy;
            if (value is Object)
            {
                return map.TryGetValue(value, out copy) ? copy : value;
            }
            if (t.IsValueType)
            {
                if (!StructCopied(t))
                {
                    return value;
                }
                copy = s_MemberwiseClone.Invoke(value, null);
                CopyFields(value, copy, map);
                return copy;
            }
            // Reusing an earlier copy means two fields that pointed at one list, array or
            // serializable object still share one copy, and cycles end here; Unity's serializer
            // stores these by value, so each field gets its own copy.
            if (map.TryGetValue(value, out copy))
            {
                return copy;
            }
            if (t.IsArray)
            {
                Array source = (Array)value;
                if (source.Rank != 1)
                {
                    return source.Clone();
                }
                Array array = Array.CreateInstance(t.GetElementType(), source.Length);
                map[value] = array;
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i), map), i);
                }
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (object item in source)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary source = (IDictionary)value;
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(t);
                map[value] = dictionary;
                foreach (DictionaryEntry entry in source)
                {
                    dictionary[CopyValue(entry.Key, map)] = CopyValue(entry.Value, map);
                }
                return dictionary;
            }
            if (t.Assembly == s_Stubs || IsMarkedSerializable(t))
            {
                copy = CreateFresh(t);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }

        // As the engine's serializer does for a new object: serialized fields of the game's types that are null get an
        // empty string, array, list, event or serializable object (nested up to a few levels).
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            // Filling stops once nesting goes past depth 6 here, while Unity's serializer allows
            // nesting down to ten levels.
            if (depth > 6)
            {
                return;
            }
            foreach (FieldInfo f in FieldsOf(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.DeclaringType.Assembly == s_Stubs || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t))
                {
                    continue;
                }
                object value = null;
                if (t == typeof(string))
                {
                    value = "";
                }
                else if (t.IsArray)
                {
                    value = Array.CreateInstance(t.GetElementType(), 0);
                }
                else if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(t);
                    if (t.Assembly != s_Stubs)
                    {
                        FillSerializedDefaults(value, depth + 1);
                    }
                }
                f.SetValue(target, value);
            }
        }

        // The fields copied for a type, from the most derived type down to (not including) the engine's own base classes.
        private static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (t.Assembly == s_Stubs || (!f.IsInitOnly && (f.IsPublic || HasSerializeField(f)) && IsSerializableType(f.FieldType)))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject)
                || t == typeof(ScriptableObject) || t == typeof(StateMachineBehaviour);
        }

        private static bool HasSerializeField(FieldInfo f)
        {
            foreach (CustomAttributeData a in f.CustomAttributes)
            {
                if (a.AttributeType.Name == "SerializeField")
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            // Nested containers such as a list of lists or an array of arrays count as
            // serializable here and are copied, while Unity does not serialize them.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface)
            {
                return false;
            }
            if (t.Assembly == s_Stubs && (t.IsValueType || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))))
            {
                return true;
            }
            return IsMarkedSerializable(t);
        }

        private static bool IsMarkedSerializable(Type t)
        {
            return !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }

        // A struct needs copying when it holds references (other than strings).
        private static bool StructCopied(Type type)
        {
            bool copied;
            if (s_StructCopied.TryGetValue(type, out copied))
            {
                return copied;
            }
            s_StructCopied[type] = false;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type ft = f.FieldType;
                if ((!ft.IsValueType && ft != typeof(string)) || (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft != type && StructCopied(ft)))
                {
                    copied = true;
                    break;
                }
            }
            s_StructCopied[type] = copied;
            return copied;
        }
    }
}
