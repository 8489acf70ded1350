// Stand-in for the engine's JsonUtility (UnityEngine): the engine's serialization rules over reflection, text via System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // Fields: public or [SerializeField], not static/readonly/[NonSerialized]. Types: primitives, string,
    // enums (as numbers), [Serializable] classes/structs, the engine's value types, arrays and List<T>
    // of those. Engine objects are written as {"instanceID":n} and not read back. Depth is limited to 10.
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly Assembly engine = typeof(JsonUtility).Assembly;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                {
                    WriteObject(writer, obj, obj.GetType(), 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            // Unity's FromJson throws an ArgumentException for types derived from
            // UnityEngine.Object, such as MonoBehaviour or ScriptableObject. This stub does not
            // check for them and tries to create an instance of any such type.
            object target = Activator.CreateInstance(type, true);
            using (var doc = Parse(json))
            {
                return ReadObject(doc.RootElement, target, type, 0);
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
            {
                return;
            }
            using (var doc = Parse(json))
            {
                ReadObject(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
            }
        }

        static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        static List<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            var fields = new List<FieldInfo>();
            foreach (var t in chain)
            {
                // The engine's own classes keep their state out of the text; its value types are plain data.
                if (t.Assembly == engine && !t.IsValueType)
                {
                    continue;
                }
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Supported(f.FieldType))
                    {
                        fields.Add(f);
                    }
                }
            }
            return fields;
        }

        static bool Supported(Type type)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && Supported(element);
            }
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || typeof(Object).IsAssignableFrom(type))
            {
                return type != typeof(IntPtr) && type != typeof(UIntPtr);
            }
            if (type.IsValueType && type.Assembly == engine)
            {
                return true;
            }
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsGenericType && !type.IsInterface
                && !typeof(Delegate).IsAssignableFrom(type)
                && (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 ? type.GetElementType() : typeof(void);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            var receiver = obj as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnBeforeSerialize();
            }
            w.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (var f in Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                    {
                        WriteValue(w, item, element, depth);
                    }
                }
                w.WriteEndArray();
            }
            else if (type == typeof(string))
            {
                w.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(value);
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    w.WriteStringValue(d.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (type == typeof(float))
                {
                    w.WriteNumberValue((float)value);
                }
                else
                {
                    w.WriteNumberValue(d);
                }
            }
            else if (type == typeof(ulong))
            {
                w.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                var o = value as Object;
                w.WriteStartObject();
                w.WriteNumber("instanceID", o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else
            {
                // A missing nested object is written with its defaults, as the engine does.
                WriteObject(w, value ?? Activator.CreateInstance(type, true), type, depth);
            }
        }

        static object ReadObject(JsonElement e, object target, Type type, int depth)
        {
            if (e.ValueKind == JsonValueKind.Object && depth <= MaxDepth)
            {
                foreach (var f in Fields(type))
                {
                    JsonElement v;
                    if (e.TryGetProperty(f.Name, out v) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(target, ReadValue(v, f.GetValue(target), f.FieldType, depth + 1));
                    }
                }
            }
            var receiver = target as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                receiver.OnAfterDeserialize();
            }
            return target;
        }

        // Values of the wrong JSON kind leave the current value as it is.
        static object ReadValue(JsonElement e, object current, Type type, int depth)
        {
            Type element = ElementType(type);
            if (element != null)
            {
                if (e.ValueKind != JsonValueKind.Array)
                {
                    return current;
                }
                var items = new List<object>();
                foreach (var item in e.EnumerateArray())
                {
                    items.Add(ReadValue(item, DefaultOf(element), element, depth));
                }
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : current;
            }
            if (type == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False ? e.GetBoolean() : current;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                double d;
                long l;
                if (type == typeof(char))
                {
                    return current;
                }
                if (e.ValueKind == JsonValueKind.Number)
                {
                    if (type != typeof(float) && type != typeof(double) && e.TryGetInt64(out l))
                    {
                        return type.IsEnum ? Enum.ToObject(type, l) : Convert.ChangeType(l, type);
                    }
                    d = e.GetDouble();
                }
                else if (e.ValueKind != JsonValueKind.String || !double.TryParse(e.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                {
                    return current;
                }
                return type.IsEnum ? Enum.ToObject(type, (long)d) : Convert.ChangeType(d, type);
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                return current;
            }
            return ReadObject(e, current ?? Activator.CreateInstance(type, true), type, depth);
        }

        static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
