// Stand-in for the engine's renderers (UnityEngine): materials, property blocks, settings and world bounds as data; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode
    {
        Object = 1
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        Dictionary<int, object> block;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set
            {
                var arr = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
                arr[0] = value;
                mats = arr;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // Reading makes this renderer's own copy of a shared material, like the engine.
        public Material material
        {
            get { return mats.Length > 0 ? Instanced(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++)
                {
                    Instanced(i);
                }
                return (Material[])mats.Clone();
            }
            set { sharedMaterials = value; }
        }

        // World-space box around the local bounds (mesh or sprite); a point at the position when there is none.
        public Bounds bounds
        {
            get
            {
                Bounds local;
                if (!LocalBounds(out local))
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Vector3 min = local.min, max = local.max;
                var world = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = properties != null ? new Dictionary<int, object>(properties.props) : null;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.props = block != null ? new Dictionary<int, object>(block) : new Dictionary<int, object>();
        }

        internal virtual bool LocalBounds(out Bounds local)
        {
            var filter = GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
            {
                local = filter.sharedMesh.bounds;
                return true;
            }
            local = default(Bounds);
            return false;
        }

        Material Instanced(int i)
        {
            var m = mats[i];
            if (m == null || m.owner == this)
            {
                return m;
            }
            var copy = new Material(m);
            copy.name = m.name + " (Instance)";
            copy.owner = this;
            var arr = (Material[])mats.Clone();
            arr[i] = copy;
            mats = arr;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// This class adds no bounds of its own. Without a MeshFilter, bounds falls back to a zero-size
    /// box at the position, whereas the engine's particle renderer bounds covers the live
    /// particles.
    /// </summary>
    public class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        static Material defaultMaterial;

        // Starts with the shared default sprite material, as the engine's sprite renderer does.
        public SpriteRenderer()
        {
            if (defaultMaterial == null)
            {
                defaultMaterial = new Material(Shader.Find("Sprites/Default"));
                defaultMaterial.name = "Sprites-Default";
            }
            sharedMaterial = defaultMaterial;
        }

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }

        internal override bool LocalBounds(out Bounds local)
        {
            if (sprite == null)
            {
                local = default(Bounds);
                return false;
            }
            local = sprite.bounds;
            if (flipX)
            {
                local = new Bounds(new Vector3(-local.center.x, local.center.y, local.center.z), local.size);
            }
            return true;
        }
    }
}
