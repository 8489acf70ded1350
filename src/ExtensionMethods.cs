using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Extension methods for commonly used output types of Unity
/// </summary>
public static class ExtensionMethods
{
    /////////////////////////
    // System.Type
    /////////////////////////

    /// <returns>Returns true, if this type equals other or is a subclass of other</returns>
    public static bool IsCompatible(this Type type, Type other) {
        return type == other || type.IsSubclassOf(other);
    }


    /////////////////////////
    // Component copying
    /////////////////////////

    /// <summary>
    /// Copies all compatible values from one component to another
    /// </summary>
    /// <returns>The cloned component or null, if unsuccessful (e.g. incompatible types)</returns>
    public static T CloneValues<T>(this T comp, T other) where T : Component {
        return CloneValues(comp, other, true);
    }

    private const System.Reflection.BindingFlags cloneValueFlags =
            System.Reflection.BindingFlags.Public |
            System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.Instance |
            System.Reflection.BindingFlags.DeclaredOnly;

    /// <summary>
    /// Copies all compatible values from one component to another
    /// </summary>
    /// <param name="includeProperties">All properties of this component will be overwritten with the corresponding values from the other component</param>
    /// <returns>The cloned component or null, if unsuccessful (e.g. incompatible types)</returns>
    public static T CloneValues<T>(this T comp, T other, bool includeProperties) where T : Component 
    {
        Type type = comp.GetType();
        if (!other.GetType().IsCompatible(type))
            return null;
        System.Reflection.FieldInfo[] infos = type.GetFields(cloneValueFlags);
        foreach (var info in infos) {
            info.SetValue(comp, info.GetValue(other));
        }

        if (includeProperties) {
            System.Reflection.PropertyInfo[] pinfos = type.GetProperties(cloneValueFlags);
            foreach (var pinfo in pinfos) {
                comp.CopyProperty(other, pinfo);
            }
        }
        return comp;
    }

    private static bool CopyProperty<T>(this T comp, T other, System.Reflection.PropertyInfo pinfo) where T : Component
    {
        if (pinfo.CanWrite)
        {
            try {
                // Is not marked as obsolete?
                if (pinfo.GetCustomAttributes(typeof(ObsoleteAttribute), true).Length == 0) {
                    pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
                    return true;
                }
            }
            // In case of weird properties than cannot be cloned (e.g. AudioSource.minVolume), gracefully ignore them 
            catch (Exception e) {
                UnityDebugger.Debugger.LogWarning(e.GetType().Name + ": Couldn't clone value '" + pinfo.Name + "': " + e.Message, other);
            }
        }
        return false;
    }


    /// <summary>
    /// Copies all compatible values from one component to another, overwriting all properties as well as fields
    /// (Audio Sources do need special care, this method is especially for them)
    /// (The non-specialized version is not used, because the outputAudioMixerGroup can only be set at runtime and would throw an exception otherwise)
    /// </summary>
    /// <returns>The cloned component or null, if unsuccessful (e.g. incompatible types)</returns>
    public static AudioSource CloneValues(this AudioSource source, AudioSource otherSource) {
        // Copy simple values
        source = source.CloneValues(otherSource, false);

        // Copy properties where possible
        Type type = typeof(AudioSource);
        System.Reflection.PropertyInfo[] pinfos = type.GetProperties(cloneValueFlags);
        foreach (var pinfo in pinfos) {
            // exceptions: read only properties and mixergroups
            string name = pinfo.Name;
            if (name == "outputAudioMixerGroup" || name == "reverbZoneMix" || name == "dopplerLevel")
                continue;
            source.CopyProperty(otherSource, pinfo);
        }
        // Copy mixer group, reverb value and doppler level
        source.outputAudioMixerGroup = otherSource.outputAudioMixerGroup;
        source.reverbZoneMix = otherSource.reverbZoneMix;
        source.dopplerLevel = otherSource.dopplerLevel;
        // If custum curve, copy every one of them:
        if (otherSource.rolloffMode == AudioRolloffMode.Custom) {
            foreach (AudioSourceCurveType curveType in (AudioSourceCurveType[])Enum.GetValues(typeof(AudioSourceCurveType))) {
                AnimationCurve curve = otherSource.GetCustomCurve(curveType);
                source.SetCustomCurve(curveType, curve);
            }
        }
        return source;
    }


    /////////////////////////
    // Math Extensions
    /////////////////////////


    /// <summary>
    /// Checks if a value is within the bounds of two floating point numbers
    /// </summary>
    /// <param name="value">Value to check</param>
    /// <param name="lowerBound">Lower bound</param>
    /// <param name="upperBound">Upper bound</param>
    /// <returns>True if lowerBound &lt;= value &lt;= upperBound, false otherwise</returns>
    public static bool isBetween(this float value, float lowerBound, float upperBound) {
        if (lowerBound <= upperBound) {
            return lowerBound <= value && value <= upperBound;
        } else {
            return upperBound <= value && value <= lowerBound;
        }
    }

    /// <summary>
    /// Checks if a value is within the bounds of a Vector2
    /// </summary>
    /// <param name="value">Value to check</param>
    /// <param name="bounds">Bounds as a vector</param>
    /// <returns>True if v.x &lt;= value &lt;= v.y; equivalent to isBetween(value, bounds.x, bounds.y)</returns>
    public static bool isBetween(this float value, Vector2 bounds) {
        return value.isBetween(bounds[0], bounds[1]);
    }

    /// <summary>
    /// Alternative modulo operator
    /// </summary>
    /// <returns>The result of the modulo operation; always positive in relation to the divisor</returns>
    public static float Modulo(this float floating, float mod) {
        return (float) (floating - mod * Math.Floor(floating / mod));
    }

    public static float Clamp(this float floating, float min, float max) {
        return floating <= min ? min : floating >= max ? max : floating; 
    }

    public static int Clamp(this int integer, int min, int max) {
        return integer <= min ? min : integer >= max ? max : integer; 
    }

    /// <summary>
    /// Takes a float and moves it into the range [-x,+x], clamking at max rotation in the opposite direction
    /// </summary>
    /// <returns>A value in the specified rotation range, [-range,+limit]</returns>
    /// <param name="angle">angle value, e.g. the value of the Euler angles Vector3.y</param>
    /// <param name="range">the complete (always positive) range of the angle value that shall be transformed; normally 360° degree</param>
    /// <param name="limit">the limit around zero in both direction [-limit,+limit], for values that shall be clampled in both, the positive and negative direction</param>
    public static float ClampSymetric(this float angle, float range, float limit) {
        angle = angle.isBetween(0, range) ? angle : angle.Modulo(range);
        angle = angle > range / 2 ? angle - range : angle;
        angle = angle.Clamp(-limit, limit);
        return angle < 0 ? angle + range : angle;
    }


    /////////////////////////
    // Bitwise operations
    /////////////////////////

    /// <returns>
    /// True, if the passed binary number is a power of two (true for all non-negative POT exponents)
    /// </returns>
    public static bool IsPOT(this uint x) {
        return (x != 0) && ((x & (x - 1)) == 0);
    }


    /// <returns>
    /// The smallest power of two that is larger than this bitwise value or the value itself if it's already a power of two
    /// </returns>
    public static uint NextPOT(this uint x) {
        x--;
        x |= x >> 1;
        x |= x >> 2;
        x |= x >> 4;
        x |= x >> 8;
        x |= x >> 16;
        x++;
        return x;
    }


    /////////////////////////
    // Rect extensions
    /////////////////////////

    /// <summary>
    /// Sets this rectangle to an empty rectangle at the specified point.
    /// </summary>
    public static Rect Set(this Rect rect, Vector2 point) {
        rect.Set(point.x, point.y, 0.0f, 0.0f);
        return rect;
    }

    /// <summary>
    /// Moves the border of this rectangle of it's borders are further out than the specified point.
    /// </summary>
    public static Rect Expand(this Rect rect, Vector2 point) {
        rect.xMin = point.x < rect.xMin ? point.x : rect.xMin;
        rect.xMax = point.x > rect.xMax ? point.x : rect.xMax;
        rect.yMin = point.y < rect.yMin ? point.y : rect.yMin;
        rect.yMax = point.y > rect.yMax ? point.y : rect.yMax;
        return rect;
    }

    /// <summary>
    /// Moves the border of this rectangle of it's borders are further out than the specified rectangle.
    /// </summary>
    public static Rect Expand(this Rect rect, Rect other) {
        rect.xMin = other.xMin < rect.xMin ? other.xMin : rect.xMin;
        rect.xMax = other.xMax > rect.xMax ? other.xMax : rect.xMax;
        rect.yMin = other.yMin < rect.yMin ? other.yMin : rect.yMin;
        rect.yMax = other.yMax > rect.yMax ? other.yMax : rect.yMax;
        return rect;
    }

    /// <returns>The intersection of this rectangle with the specified one. The rectangle given back is an empty rectangle if they don't intersect.</returns>
    public static Rect Intersect(this Rect rect, Rect other) {
        return new Rect {
            xMin = other.xMin > rect.xMin ? other.xMin : rect.xMin,
            xMax = other.xMax < rect.xMax ? other.xMax : rect.xMax,
            yMin = other.yMin > rect.yMin ? other.yMin : rect.yMin,
            yMax = other.yMax < rect.yMax ? other.yMax : rect.yMax
        };
    }

    /// <summary>
    /// Gives back the distance to the specified point as two-dimensional vector.
    /// </summary>
    public static Vector2 GetDistance(this Rect rect, Vector2 point) {
        Vector2 distance = new Vector2();
        distance.x = point.x < rect.xMin ? point.x - rect.xMin : (point.x > rect.xMax ? point.x - rect.xMax : 0);
        distance.y = point.y < rect.yMin ? point.y - rect.yMin : (point.y > rect.yMax ? point.y - rect.yMax : 0);
        return distance;
    }

    public static Bounds ToBounds(this Rect rect, float worldZ) {
        Vector3 center = rect.center, size = rect.size;
        center.z = worldZ;
        Bounds bounds = new Bounds(center, size);
        return bounds;
    }

    public static Rect ToRect(this Bounds bounds) {
        Rect rect = new Rect(bounds.min, bounds.extents * 2);
        return rect;
    }

    public static Rect ToRect(this Vector4 vector) {
        return new Rect(vector.x, vector.y, vector[2], vector[3]); // x_min ; y_min ; width ; height
    }

    public static Vector4 ToVector(this Rect rect) {
        return new Vector4(rect.min.x, rect.min.y, rect.width, rect.height);
    }


    public static Bounds GetBounds(this GameObject gameObject) {
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
            return new Bounds();
        Bounds bounds = renderers[0].bounds;

        for (int i = 1; i < renderers.Length; i++) {
            bounds.Encapsulate(renderers[i].bounds);
        }
        return bounds;
    }


    /////////////////////////
    // Range / Clamp extensions
    /////////////////////////

    public static Vector2 Clamp(this Vector2 vector, Vector2 min, Vector2 max) {
        vector.x = Mathf.Clamp(vector.x, min.x, max.x);
        vector.y = Mathf.Clamp(vector.y, min.y, max.y);
        return vector;
    }

    public static Vector2 Clamp(this Vector2 vector, Rect rect) {
        vector.x = Mathf.Clamp(vector.x, rect.xMin, rect.xMax);
        vector.y = Mathf.Clamp(vector.y, rect.yMin, rect.yMax);
        return vector;
    }

    /// <returns>The difference of the first value from the last value</returns>
    public static float Difference(this Vector2 vector) {
        return vector[1] - vector[0];
    }


    /// <returns>A random value from this vector interpreted as a range</returns>
    public static float Random(this Vector2 range) {
        return UnityEngine.Random.Range(range[0], range[1]);
    }

    /// <returns>A random integer value from this vector interpreted as a range</returns>
    public static int RandomInt(this Vector2 range) {
        return UnityEngine.Random.Range((int)range[0], (int)range[1]);
    }


    ///////////////////////////
    /// Spline extensions
    ///////////////////////////


    /// <summary>
    /// Calculates the Bounding Box of a Spline
    /// </summary>
    public static Bounds CalculateBounds(this Spline spline, Camera camera) {
        Vector3 min = spline.SplineNodes[0].Position;
        Bounds result = new Bounds(min, Vector3.zero);
        for (int i = 1; i < spline.SplineNodes.Length; i++) {
            result.Encapsulate(spline.SplineNodes[i].Position);
        }
        return result;
    }

    public static Rect calculateBoundsOnScreen(this Spline spline, SplineNode startNode, SplineNode endNode) {
        Vector2 startNodeScreenPos = Camera.main.WorldToScreenPoint(startNode.Position);
        Vector2 endNodeScreenPos = Camera.main.WorldToScreenPoint(endNode.Position);
        Vector2 startPosScreenPos = Camera.main.WorldToScreenPoint(spline.GetPositionOnSpline(startNode.Parameters[spline].PosInSpline));
        Vector2 endPosScreenPos = Camera.main.WorldToScreenPoint(spline.GetPositionOnSpline(endNode.Parameters[spline].PosInSpline));

        switchSmallerY(ref startNodeScreenPos, ref endNodeScreenPos);
        switchSmallerY(ref startPosScreenPos, ref endPosScreenPos);

        Vector2 rectMin = new Vector2(
            startNodeScreenPos.x < startPosScreenPos.x ? startNodeScreenPos.x : startPosScreenPos.x,
            startNodeScreenPos.y < startPosScreenPos.y ? startNodeScreenPos.y : startPosScreenPos.y
            );
        Vector2 rectMax = new Vector2(
            endNodeScreenPos.x > endPosScreenPos.x ? endNodeScreenPos.x : endPosScreenPos.x,
            endNodeScreenPos.y > endPosScreenPos.y ? endNodeScreenPos.y : endPosScreenPos.y
            );

        return Rect.MinMaxRect(rectMin.x, rectMin.y, rectMax.x, rectMax.y);
    }

    public static Rect calculateBoundsOnScreen(this SplineSegment segment) {
        return calculateBoundsOnScreen(segment.ParentSpline, segment.StartNode, segment.EndNode);
    }

    public static Vector3 startPositionOnSpline(this SplineSegment segment) {
        return segment.ParentSpline.GetPositionOnSpline(segment.StartNode.Parameters[segment.ParentSpline].PosInSpline);
    }

    public static Vector3 endPositionOnSpline(this SplineSegment segment) {
        return segment.ParentSpline.GetPositionOnSpline(segment.EndNode.Parameters[segment.ParentSpline].PosInSpline);
    }


    /////////////////////////////
    // Transform component shortcuts
    /////////////////////////////

    public static void PositionX(this Transform transform, float x) {
        Vector3 pos = transform.position;
        pos.x = x;
        transform.position = pos;
    }

    public static void PositionY(this Transform transform, float y) {
        Vector3 pos = transform.position;
        pos.y = y;
        transform.position = pos;
    }

    public static void PositionZ(this Transform transform, float z) {
        Vector3 pos = transform.position;
        pos.z = z;
        transform.position = pos;
    }

    public static void ScaleX(this Transform transform, float x) {
        Vector3 scale = transform.localScale;
        scale.x = x;
        transform.localScale = scale;
    }

    public static void ScaleY(this Transform transform, float y) {
        Vector3 scale = transform.localScale;
        scale.y = y;
        transform.localScale = scale;
    }

    public static void ScaleZ(this Transform transform, float z) {
        Vector3 scale = transform.localScale;
        scale.z = z;
        transform.localScale = scale;
    }

    public static float RotationX(this Quaternion q) {
        double angle = Math.Sqrt(q[3] * q[3] + q[0] * q[0]);
        double angle2 = 2 * Math.Acos(q[3] / angle);
        return (float) (angle2 * Mathf.Rad2Deg);
    }

    public static float RotationY(this Quaternion q) {
        double angle = Math.Sqrt(q[3] * q[3] + q[1] * q[1]);
        double angle2 = 2 * Math.Acos(q[3] / angle);
        return (float) (angle2 * Mathf.Rad2Deg);
    }

    public static float RotationZ(this Quaternion q) {
        double angle = Math.Sqrt(q[3] * q[3] + q[2] * q[2]);
        double angle2 = 2 * Math.Acos(q[3] / angle);
        return (float) (angle2 * Mathf.Rad2Deg);
    }


    /////////////////////////////
    // Generic object GUIDs
    /////////////////////////////

    /// <returns>The hierarchypath of transforms that this object is contained by.
    /// If this object is a prefab, the result "[P] " + path, if not, only the path (e.g. "Parent.Parent.Self")</returns>
    public static string GetPath(this Transform t) {
        if (t == null)
            return "<null>";
        string path = t.name;
        while (t.parent != null) {
            t = t.parent;
            path = t.name + "." + path;
        }
        if (IsPrefab(t.gameObject)) {
            path = "[P] " + path;
        }
        return path;
    }

    /// <inheritdoc cref="GetPath(Transform)"/>
    public static string GetPath(this GameObject g) {
        return g == null ? "<null>" : g.transform.GetPath();
    }

    /// <inheritdoc cref="GetPath(Transform)"/>
    public static string GetPath(this Component c) {
        return c == null ? "<null>" : c.transform.GetPath() + "<" + c.GetType().Name + ">";
    }

    /// <returns>The path of a sprite's texture plus the sprite's name, e.g. "spritesheet (UnityEngine.Texture2D) [sprite001]"</returns>
    public static string GetPath(this Sprite s) {
        return s == null ? "<null>" : s.texture.GetPath() + " [" + s.name + "]";
    }

    /// <returns>The prefix "[SO] " plus the ScriptableObject's name and type name.</returns>
    public static string GetPath(this ScriptableObject so) {
        return so == null ? "<null>" : "[SO] " + so.name + "<" + so.GetType().Name + ">";
    }

    /// <returns>Automatically determines the type of the passed object and calls the appropriate extension method.
    ///  If the type is unknown, calls object.ToString() instead.</returns>
    public static string GetPath(this UnityEngine.Object o) {
        if (o == null)
            return "<null>";
        Component c = o as Component;
        GameObject g = o as GameObject;
        Sprite s = o as Sprite;
        ScriptableObject so = o as ScriptableObject;
        string path = null;

        return c ? c.GetPath() : (g ? g.GetPath() : (s ? s.GetPath() : (so ? so.GetPath() : (path != null ? path : o.ToString())))); ;
    }

    /// <returns>For all elements in an enumerable of UnityObjects, the GetPath() method is executed and the results appended (separated by the glue string)</returns>
    public static string GetPaths(this System.Collections.Generic.IEnumerable<UnityEngine.Object> objects, string glue) {
        string result = String.Empty;
        foreach (var obj in objects) {
            result += (result == String.Empty ? String.Empty : glue) + obj.GetPath();
        }
        return result;
    }


    /// <returns>True when this component gameobject's path equals DEBUG_OBJECT_PATH | False, otherwise</returns>
    private static string DEBUG_OBJECT_PATH = "Rock";
    public static bool isDebugObject(this Component cmp) {
        return cmp.gameObject.GetPath() == DEBUG_OBJECT_PATH;
    }

    #region UNITY EDITOR DEPENDENT METHODS

    /// <returns> False, if in build </returns>
    public static bool IsSelected(this GameObject gameObject) {
#if UNITY_EDITOR
        return UnityEditor.Selection.Contains(gameObject);
#endif
        return false;
    }

    /// <returns> False, if in build </returns>
    public static bool IsPrefab(this GameObject gameObject) {
#if UNITY_EDITOR
        return UnityEditor.PrefabUtility.GetPrefabType(gameObject) == UnityEditor.PrefabType.Prefab;
#endif
        return false;
    }

    /// <returns> True, if the gameobject is an editor prefab. False, if runtime prefab or in build.</returns>
    public static bool IsPrefab(this UnityEngine.Object unityObject) {
#if UNITY_EDITOR
        return UnityEditor.PrefabUtility.GetPrefabType(unityObject) == UnityEditor.PrefabType.Prefab;
#endif
        return false;
    }

    /// <returns> True, if in editor and this game object is a connected prefab instance. False, if not an instance of a prefab, if not connected to it, or if in build.</returns>
    public static bool IsPrefabInstance(this GameObject gameObject) {
#if UNITY_EDITOR
        return UnityEditor.PrefabUtility.GetPrefabType(gameObject) == UnityEditor.PrefabType.PrefabInstance;
#endif
#pragma warning disable 162 // disable "unreachable code detected" warning
        return false;
#pragma warning restore 162
    }


    /// <summary>
    /// Does nothing in a build, simply saves the current state of this object in the editor so it can be reverted
    /// to with Undo or Ctrl+Z
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void RecordUndo(this UnityEngine.Object obj, string name, bool complete = false) {
#if UNITY_EDITOR
        GameObject go = obj as GameObject;
        if (complete && go != null) {
            var sr = go.GetComponent<SplineReference>();
            if (sr)
                go.GetComponents<Component>().Except(new Component[] {sr}).RecordUndo(name);
            else
                go.GetComponents<Component>().RecordUndo(name);
            if (!UnityEditor.Selection.Contains(go))
                UnityEditor.Undo.RecordObject(obj, name);
        }

        UnityEditor.Undo.RecordObject(obj, name);
#endif
    }


    /// <summary>
    /// Does nothing in a build, simply saves the current state of this object in the editor so it can be reverted
    /// to with Undo or Ctrl+Z
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void RecordObjectUndo(this UnityEngine.Object obj, string name) {
#if UNITY_EDITOR
        UnityEditor.Undo.RegisterCompleteObjectUndo(obj, name);
#endif
    }

#endregion

#region SYSTEM HELPER EXTENSIONS

    public static T GetComponentInParents<T>(this Transform transform) where T : Component
    {
        T comp = null;
        for (Transform parent = transform.parent; parent != null && comp == null; comp = parent.GetComponent<T>(), parent = parent.parent) {}
        return comp;
    }


    public static T GetComponentInParents<T>(this Component c) where T : Component {
        return c.transform.GetComponentInParents<T>();
    }

    public static T GetComponentInParents<T>(this GameObject g) where T : Component
    {
        return g.transform.GetComponentInParents<T>();
    }


    public static void PrintSubscriptions(this UnityEngine.Events.UnityEvent unityEvent, string headline) {
        int subscriptions = unityEvent.GetPersistentEventCount();
        string log = string.Format("{0} | {1} subscriptions", headline, subscriptions);
        for (int i = 0; i < subscriptions; i++) {
            log += string.Format("\n\t{0}.{1}", unityEvent.GetPersistentTarget(i).GetPath(), unityEvent.GetPersistentMethodName(i));
        }
        Debug.Log(log);
    }


    public static bool IsPOT(this Texture texture) {
        return ((uint)texture.width).IsPOT() && ((uint)texture.height).IsPOT();
    }

    public static bool IsSquare(this Texture texture) {
        return texture.width == texture.height;
    }


    private static void switchSmallerY(ref Vector2 min, ref Vector2 max) {
        if (max.y < min.y) {
            float temp = min.y;
            min.y = max.y;
            max.y = temp;
        }
    }

    

    public static bool IsObsolete(this Enum value) {
        System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());
        ObsoleteAttribute[] attributes = (ObsoleteAttribute[])fi.GetCustomAttributes(typeof(ObsoleteAttribute), false);
        return (attributes != null && attributes.Length > 0);
    }


    public static T Last<T>(this IList<T> listable) {
        try {
            return listable[listable.Count - 1];
        
        } catch (System.IndexOutOfRangeException ex) {
            throw new System.IndexOutOfRangeException("Must contain at least one element to get Last", ex);
        }
    }
    public static string ToString<T>(this IEnumerable<T> enumerable, string glue, string format = "") {
        var result = string.Empty;
        int i = 0;
        foreach (var element in enumerable) {
            result += (i++ == 0 ? string.Empty : glue) + string.Format("{0" + format + "}", (element == null ? "<null>" : element.ToString()));
        }
        return result;
    }

    public static T First<T>(this IEnumerable<T> enumerable) {
        var enumerator = enumerable.GetEnumerator();
        if (enumerator.MoveNext()) {
            var first = enumerator.Current;
        
            return first;
        }

        throw new System.IndexOutOfRangeException("Must contain at least one element to get First");
    }

    public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) where TValue : new() {
        TValue val;
        if (!dict.TryGetValue(key, out val)) {
            val = new TValue();
            dict.Add(key, val);
        }
        return val;
    }

    public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) {
        TValue val;
        if (dict.TryGetValue(key, out val))
            return val;
        return default(TValue);
    }


    /// <returns>True, if the world point is visible to the camera, false otherwise</returns>
    public static bool Contains(this Camera cam, Vector3 worldPoint) {
        Vector3 screenPoint = cam.WorldToViewportPoint(worldPoint);
        return cam.rect.Contains(screenPoint);
    }

    /// <summary>
    /// See ScreenPointToRay
    /// </summary>
    /// <param name="screenCoordinate">Screen position (in pixels).</param>
    /// <param name="worldZ">World coordinate on the z-axis (depth)</param>
    /// <returns>Point is world coordinate</returns>
    public static Vector3 ScreenToWorldPoint(this Camera camera, Vector2 screenCoordinate, float worldZ) {
        Vector3 v = screenCoordinate;
        v.z = worldZ - camera.transform.position.z;
        return camera.ScreenToWorldPoint(v);
    }

    /// <summary>
    /// See ViewportToWorldPoint
    /// </summary>
    /// <param name="viewportCoordinate">N screen coordinate (between 0 and 1 for x and y)</param>
    /// <param name="worldZ">World coordinate on the z-axis (depth)</param>
    public static Vector3 ViewportToWorldPoint(this Camera camera, Vector2 viewportCoordinate, float worldZ) {
        Vector3 v = viewportCoordinate;
        v.z = worldZ - camera.transform.position.z;
        return camera.ViewportToWorldPoint(v);
    }

    /// <returns>A Ray from the camera to a point in world space</returns>
    public static Ray WorldPointToRay(this Camera camera, Vector3 worldPosition) {
        return new Ray(camera.transform.position, worldPosition - camera.transform.position);
    }


    /// <returns>Rectangle on screen from the bounds of an in-space object</returns>
    public static Rect BoundsToScreenRect(this Camera camera, Bounds worldBounds) {
        return new Rect {
            min = camera.WorldToScreenPoint(worldBounds.min),
            max = camera.WorldToScreenPoint(worldBounds.max)
        };
    }

    /// <returns>Bounds in world space from a rect on screen. The bounding box center is set on the specified depth worldZ</returns>
    public static Bounds RectToWorldBounds(this Camera camera, Rect screenRect, float worldZ) {
        float z = worldZ - camera.transform.position.z;
        Vector3 min = screenRect.min, max = screenRect.max;
        min.z = z;
        max.z = z;
        return new Bounds {
            min = camera.ScreenToWorldPoint(min),
            max = camera.ScreenToWorldPoint(max)
        };
    }



    /// <summary>
    /// Returns true if the mouse is over the object (e.g. for buttons) or false if the mouse is over a 2d collider or theres nothing at the mouse position at all.
    /// This does a raytrace from the mouse and automatically checks all layers set to be checked (depending on which layers are checked).
    /// </summary>
    /// <param name="position">The position on which to check, either the mouse position or the position you want to click at</param>
    /// <param name="layers">All layers which shall be checked with this raycast</param>
    /// <returns>True, if this position is over an object</returns>
    public static bool IsScreenPositionOverObject(this Camera cam, Vector2 position, string[] layers) { RaycastHit hit; return IsScreenPositionOverObject(cam, position, layers, out hit); }

    /// <summary>
    /// Returns true if the mouse is over the object (e.g. for buttons) or false if the mouse is over a 2d collider or theres nothing at the mouse position at all.
    /// This does a raytrace from the mouse and automatically checks all layers set to be checked (depending on which layers are checked).
    /// </summary>
    /// <param name="position">The position on which to check, either the mouse position or the position you want to click at</param>
    /// <param name="layers">All layers which shall be checked with this raycast</param>
    /// <param name="hit">The hit information that the ray has returned</param>
    /// <returns>True, if this position is over an object</returns>
    public static bool IsScreenPositionOverObject(this Camera cam, Vector2 position, string[] layers, out RaycastHit hit) {
        return cam.IsScreenPositionOverObject(position, LayerMask.GetMask(layers), out hit);
    }

    /// <summary>
    /// Returns true if the mouse is over the object (e.g. for buttons) or false if the mouse is over a 2d collider or theres nothing at the mouse position at all.
    /// This does a raytrace from the mouse and automatically checks all layers set to be checked (depending on which layers are checked).
    /// </summary>
    /// <param name="position">The position on which to check, either the mouse position or the position you want to click at</param>
    /// <param name="layerMask">LayerMask of all the layer</param>
    /// <param name="hit">The hit information that the ray has returned</param>
    /// <returns>True, if this position is over an object</returns>
    public static bool IsScreenPositionOverObject(this Camera cam, Vector2 position, int layerMask, out RaycastHit hit) {
        Ray ray = cam.ScreenPointToRay(position);
        float maxdist = cam.farClipPlane;
        return Physics.Raycast(ray, out hit, maxdist, layerMask);
    }



    /// <returns>True if the mouse is over the object (e.g. for buttons) and the collider that has been hit has a tag that lists in tags</returns>
    public static bool IsScreenPositionOverObject(this Camera cam, Vector2 position, string[] layers, string tag) { RaycastHit hit; return IsScreenPositionOverObject(cam, position, layers, out hit) && hit.collider.CompareTag(tag); }

    /// <returns>True if the mouse is over the object (e.g. for buttons) and the collider that has been hit has a tag that lists in tags</returns>
    public static bool IsScreenPositionOverObject(this Camera cam, Vector2 position, string[] layers, string tag, out RaycastHit hit) {
        return cam.IsScreenPositionOverObject(position, layers, out hit) && hit.collider.CompareTag(tag);
    }

    /// <returns>True if the mouse is over the object (e.g. for buttons) and the collider that has been hit has a tag that lists in tags</returns>
    public static bool IsScreenPositionOverObject(this Camera cam, Vector2 position, string[] layers, string[] tags, out RaycastHit hit) {
        if (cam.IsScreenPositionOverObject(position, layers, out hit)) {
            foreach (var tag in tags) {
                if (hit.collider.CompareTag(tag)) {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool IsVisible(this Camera cam, ISplinePosition splinePosition) {
        return cam.IsVisible(splinePosition, splinePosition.Position);
    }


    public static bool IsVisible(this Camera cam, ISplinePosition splinePosition, Vector3 position) {
        Vector3 camPos = cam.transform.position;
        Vector3 ray = position - camPos;
        if (ray.z <= 0) {
            return false;
        }
        float length = ray.magnitude;

        var mask = LayerMask.GetMask(new string[] { "Hill", "Block" });
        var hits = Physics.RaycastAll(camPos, ray / length, length, mask);
        foreach (var hit in hits) {
            SplineReference splineRef = hit.collider.GetComponent<SplineReference>();

            if (splineRef != null && splinePosition.IsContained(splineRef)) {
                continue;
            }
            return false;
        }
        return true;
    }

    /// <returns>A vector containing all the distances of a world point to the camera's window and thus back into the camera's viewport</returns>
    public static Vector3 DistanceFromScreen(this Camera camera, Vector3 worldPoint, Vector2 offset = new Vector2()) {
        float z = worldPoint.z - camera.transform.position.z;
        var min = Vector3.zero;
        min.z = z;
        var max = Vector3.one;
        max.z = z;

        Rect worldRect = new Rect {
            min = camera.ViewportToWorldPoint(min),
            max = camera.ViewportToWorldPoint(max)
        };
        worldRect.min += offset;
        worldRect.max -= offset;

        return worldRect.GetDistance(worldPoint);
    }

    /// <returns>True when this object and the other object reference the same object in memory, false otherwise</returns>
    public static bool Compare(this UnityEngine.Object thisOne, UnityEngine.Object other) {
        return thisOne.GetInstanceID() == other.GetInstanceID();
    }

    public static bool IsWideScreen(this Camera cam) {
        return Mathf.Abs(cam.aspect - (16f / 9f)) < 0.01 || Mathf.Abs(cam.aspect - (16f / 10f)) < 0.01;
    }

    public static Vector3 StayInsideLimits2D(this Vector3 pos, Vector3 min, Vector3 max) {
        Rect rect = new Rect {
            min = min,
            max = max
        };
        return pos.StayInsideLimits2D(rect);
    }

    public static Vector3 StayInsideLimits2D(this Vector3 pos, Rect limits) {
        Vector3 stayInPos = pos;
        if (!limits.Contains(pos)) {
            if (pos.x < limits.min.x) {
                stayInPos.x = limits.min.x;
            } else if (pos.x > limits.max.x) {
                stayInPos.x = limits.max.x;
            }
            if (pos.y < limits.min.y) {
                stayInPos.y = limits.min.y;
            } else if (pos.y > limits.max.y) {
                stayInPos.y = limits.max.y;
            }
        }

        return stayInPos;
    }

    public static bool Equals(this Resolution a, Resolution b) {
        if (object.ReferenceEquals(a, b)) {
            return true;
        }

        if ((object)a == null ||
            (object)b == null ||
            a.width != b.width ||
            a.height != b.height ||
            a.refreshRate != b.refreshRate) {
            return false;
        }
        return true;
    }
#endregion
}
