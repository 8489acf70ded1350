// Stand-in for the engine's Material, MaterialPropertyBlock and Shader (UnityEngine): property stores only (a block refuses a null texture, as the engine's does), nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        // Stable per name for the whole process, like the engine's ids.
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id))
                {
                    id = ids.Count + 1;
                    ids.Add(name, id);
                }
                return id;
            }
        }

        // Every name is found: one shader object per name (made again after a host reset destroyed it).
        public static Shader Find(string name)
        {
            lock (found)
            {
                Shader shader;
                if (!found.TryGetValue(name, out shader) || shader == null)
                {
                    // The engine's Shader.Find gives null for a shader it cannot find. Here a
                    // shader is made for any name, so a null check on the result never fires.
                    shader = new Shader();
                    shader.name = name;
                    found[name] = shader;
                }
                return shader;
            }
        }
    }

    public class Material : Object
    {
        internal Dictionary<int, object> props = new Dictionary<int, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        internal Renderer owner;
        static readonly int colorId = Shader.PropertyToID("_Color");
        static readonly int mainTexId = Shader.PropertyToID("_MainTex");

        public Material(Shader shader)
        {
            this.shader = shader;
            renderQueue = 2000;
        }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            props = new Dictionary<int, object>(source.props);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public Color color
        {
            get { object v; return props.TryGetValue(colorId, out v) ? (Color)v : Color.white; }
            set { props[colorId] = value; }
        }

        public Texture mainTexture
        {
            get { return GetTexture(mainTexId); }
            set { props[mainTexId] = value; }
        }

        public void SetFloat(int nameID, float value) { props[nameID] = value; }
        public float GetFloat(int nameID) { object v; return props.TryGetValue(nameID, out v) && v is float f ? f : 0f; }
        public void SetColor(int nameID, Color value) { props[nameID] = value; }
        public void SetTexture(int nameID, Texture value) { props[nameID] = value; }
        public void SetTexture(string name, Texture value) { props[Shader.PropertyToID(name)] = value; }
        public Texture GetTexture(int nameID) { object v; return props.TryGetValue(nameID, out v) ? v as Texture : null; }
        public void SetVectorArray(int nameID, Vector4[] values) { props[nameID] = (Vector4[])values.Clone(); }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        /// <summary>
        /// Always true here; the engine returns false when the pass cannot be set up, and callers
        /// then draw nothing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<int, object> props = new Dictionary<int, object>();

        public void SetFloat(int nameID, float value) { props[nameID] = value; }
        public float GetFloat(int nameID) { object v; return props.TryGetValue(nameID, out v) && v is float f ? f : 0f; }
        public void SetColor(int nameID, Color value) { props[nameID] = value; }
        public void SetVector(int nameID, Vector4 value) { props[nameID] = value; }
        public void SetTexture(int nameID, Texture value) { if (value == null) throw new System.ArgumentNullException("value"); props[nameID] = value; }
    }
}
