// Stand-in for the engine's textures and sprites (UnityEngine): sizes, settings and sprite geometry as data, no pixels on a GPU.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        R8 = 16
    }

    public class Texture : Object
    {
        int w, h;

        public virtual int width { get { return w; } set { w = value; } }
        public virtual int height { get { return h; } set { h = value; } }
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is kept here; the engine's constructor also allocates the pixel data.
        /// </summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
            autoGenerateMips = true;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool autoGenerateMips { get; set; }

        /// <summary>
        /// Returns true without allocating anything, and Release and DiscardContents do nothing,
        /// whereas the engine creates and frees the texture on the GPU.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
        public void DiscardContents() { }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Texture2D texture { get; private set; }
        public Bounds bounds { get; private set; }
        Vector2[] verts;
        Vector2[] uvs;
        ushort[] tris;

        Sprite()
        {
        }

        public Vector2[] vertices { get { return (Vector2[])verts.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } }
        public ushort[] triangles { get { return (ushort[])tris.Clone(); } }

        // A full-rect quad: pivot is given in pixels from the rect's corner (normalized pivot times size).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pixelsPerUnit = pixelsPerUnit;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            float left = -s.pivot.x / pixelsPerUnit;
            float bottom = -s.pivot.y / pixelsPerUnit;
            float right = left + rect.width / pixelsPerUnit;
            float top = bottom + rect.height / pixelsPerUnit;
            s.verts = new[] { new Vector2(left, bottom), new Vector2(left, top), new Vector2(right, top), new Vector2(right, bottom) };
            float tw = texture != null && texture.width > 0 ? texture.width : rect.width;
            float th = texture != null && texture.height > 0 ? texture.height : rect.height;
            float u0 = rect.x / tw, v0 = rect.y / th, u1 = (rect.x + rect.width) / tw, v1 = (rect.y + rect.height) / th;
            s.uvs = new[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
            s.tris = new ushort[] { 0, 1, 2, 2, 3, 0 };
            s.bounds = new Bounds(new Vector3((left + right) / 2f, (bottom + top) / 2f, 0f), new Vector3(right - left, top - bottom, 0f));
            return s;
        }
    }
}
