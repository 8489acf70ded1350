using System;
using UnityEngine;
using UnityEngine.UI;

public class Wave : MonoBehaviour {
    [System.Serializable]
    public class WaveShapeSettings {
        [Range (0, 3)]
        public float GerstnerShape = 0.6f;
        [Range (0, 10)]
        public float GerstnerFreq = 0.8f;
        [Range (0, 2)]
        public float GerstnerHeight = 0.85f;
        [Range (-10, 10)]
        public float GerstnerSpeed = -5;

        [Header ("Base Sine Values")]
        [Range (0, 10)]
        public float SineFreq = 0.27f;
        [Range (0, 2)]
        public float SineHeight = 1;
        [Range (-10, 10)]
        public float SineSpeed = 1.6f;

        [Header ("Other")]
        [Range (0, 2)]
        public float ReduceJitter = 0.4f;
    }

    [System.Serializable]
    public class LineSettings {
        public Texture2D Texture;

        public Color32 Color;

        [Header ("Line Animation")]
        [Range (0, 1)]
        public float LineWeightAnimation = 0.1f;
        public float SideMovementSpeed = 0.5f;
        public float SideMovementDistance = 1;

        [Header ("Mesh Settings")]
        public int ResolutionX = 60;
        public float Height = 2;
    }

    [System.Serializable]
    public class SpraySettings {
        public Texture2D Texture;
        public Color32 Color;

        [Header ("Mesh Settings")]
        public int ResolutionX = 30;
        public float Height = 3;
    }

    [System.Serializable]
    public class ReflectionSettings {
        public Texture2D Texture;
        public Color32 Color;

        [Range (-Mathf.PI, Mathf.PI)]
        public float Angle;
        public float FrontOffset;
        [Space]
        public bool FlipX;

        [Header ("Mesh Settings")]
        public int Resolution = 20;
        /// <summary>
        /// Rows per reflection column. It must be at least 2, because the row fraction divides by
        /// WaveSubdivisions - 1.
        /// </summary>
        public int WaveSubdivisions = 8;
        [Space]
        public float Height = 4;
        public float Width = 10;
        public Vector2 Offset = Vector2.zero;

        [Header ("Animation")]
        public float UVOffset = 0.1f;
        [Space]
        public float DisplaceRepeats = 4;
        public float DisplaceSpeed = 2;
        public float DisplaceDistance = 0.01f;
    }

    [System.Serializable]
    public class CoverSettings {
        public int ResolutionX = 60;
        /// <summary>
        /// Passed negated, so the cover strip's fixed row sits at y = -Height.
        /// </summary>
        public float Height = 5;
    }

    [System.Serializable]
    public class Shaders {
        public Shader LineShader;
        public Shader CoverShader;
        public Shader ReflectionShader;
        public Shader SprayShader;
    }

    [SerializeField]
    private bool OnlyGenerateLine;
    [SerializeField]
    private float Width = 5f;

    [SerializeField]
    private float ZOffset = -0.01f;

    [SerializeField]
    private WaveShapeSettings waveShape;

	[Space (10)]
	public LineSettings lineSettings;

	public SpraySettings spraySettings;

	public ReflectionSettings reflectionSettings;

    [SerializeField]
    private CoverSettings coverSettings;

    [Space (10)]
    [SerializeField]
    private AnimationCurve SprayCurve;

    [SerializeField]
    private AnimationCurve ReflectionCurve;

    [SerializeField]
    private AnimationCurve EdgeCurve;

    [SerializeField]
    private AnimationCurve CoverCurve;

    [Space (10)]
    [SerializeField]
    private Shaders shaders;

	private MeshFilter meshFilter;

    private Renderer cachedRenderer;
    /// <summary>
    /// Materials in submesh order, used here only as a null check before properties are pushed.
    /// </summary>
    private Material[] waveMaterials;

    /// <summary>
    /// Scratch values reused by every strip builder. Any component a builder does not write keeps
    /// what the previous strip left in it.
    /// </summary>
    private Vector3 tmpPos = Vector3.zero;
    private Vector4 tmpTangent = Vector4.zero;

    /// <summary>
    /// Drawn once per mesh build in the range 0..99.9 and stored in tangent z of every vertex.
    /// </summary>
    private float randomValue;
    private MaterialPropertyBlock block;

	private void OnEnable () {
        // The block must exist before Initialize, because SetWaveOffset and SetWaveFade do nothing
        // while it is null.
        block = new MaterialPropertyBlock ();

		Initialize ();

        CreateWaveMesh ();
		SetWavePropertiesInMaterials ();
	}

	private void OnValidate () {
        if (!Application.isPlaying) {
            Initialize ();

            CreateWaveMesh ();
        }
	}

	private void Initialize () {
        // Once meshFilter is cached, later calls return here, so offset and fade are reset only on
        // the first call.
        if(meshFilter != null) {
            return;
        }
		meshFilter = this.gameObject.GetComponent<MeshFilter> ();
		cachedRenderer = this.gameObject.GetComponent<MeshRenderer> ();
		waveMaterials = cachedRenderer.materials;

		// Starting values: no offset and full fade.
		SetWaveOffset (0);
		SetWaveFade (1);
	}

    /// <summary>
    /// Replaces the renderer's shared materials with new instances built from the assigned shaders,
    /// in the same order as the submesh indices, then pushes the current settings.
    /// </summary>
    public void CreateSeperateMaterials () {
        Material[] materials;
        if (OnlyGenerateLine) {
            materials = new Material[1];
            materials[0] = new Material (shaders.LineShader);
        } else {
            materials = new Material[4];
            materials[0] = new Material (shaders.LineShader);
            materials[1] = new Material (shaders.CoverShader);
            materials[2] = new Material (shaders.ReflectionShader);
            materials[3] = new Material (shaders.SprayShader);
        }

        this.gameObject.GetComponent<MeshRenderer>().sharedMaterials = materials;
        waveMaterials = materials;

        SetWavePropertiesInMaterials ();
    }

	public void SetWaveOffset (float offset) {
		if (block == null) return;
        block.SetFloat(ShaderProperyIDs._WaveOffset, offset);

        // The same block object also holds the values set by SetWavePropertiesInMaterials, so
        // those are sent again along with the offset.
        cachedRenderer.SetPropertyBlock(block);
	}

	public void SetWaveFade (float fade) {
		if (block == null) return;
        block.SetFloat(ShaderProperyIDs._FadeWave, fade);

        cachedRenderer.SetPropertyBlock(block);
	}

	private void SetWavePropertiesInMaterials () {
		if (waveMaterials == null) {
			return;
		}

		if (cachedRenderer == null) {
			cachedRenderer = this.gameObject.GetComponent<MeshRenderer> ();
        }

        // Reads the renderer's current block first, so offset and fade set earlier are kept and
        // the settings below overwrite only their own entries.
        cachedRenderer.GetPropertyBlock(block);
        // A texture is written only when assigned, but colors are always written.
        if (lineSettings.Texture != null) {
            block.SetTexture(ShaderProperyIDs._LineMainTex, lineSettings.Texture);
        }
        block.SetColor(ShaderProperyIDs._LineColor, lineSettings.Color);

        if (!OnlyGenerateLine) {
            if (reflectionSettings.Texture != null) {
                block.SetTexture(ShaderProperyIDs._ReflectionMainTex, reflectionSettings.Texture);
            }
            block.SetColor(ShaderProperyIDs._ReflectionColor, reflectionSettings.Color);

            if (spraySettings.Texture != null) {
                block.SetTexture(ShaderProperyIDs._SprayMainTex, spraySettings.Texture);
            }
            block.SetColor(ShaderProperyIDs._SprayColor, spraySettings.Color);
        }

        block.SetFloat(ShaderProperyIDs._GerstnerShape, waveShape.GerstnerShape);
        block.SetFloat(ShaderProperyIDs._GerstnerFreq, waveShape.GerstnerFreq);
        block.SetFloat(ShaderProperyIDs._GerstnerHeight, waveShape.GerstnerHeight);
        block.SetFloat(ShaderProperyIDs._GerstnerSpeed, waveShape.GerstnerSpeed);
        block.SetFloat(ShaderProperyIDs._BaseSineFreq, waveShape.SineFreq);
        block.SetFloat(ShaderProperyIDs._BaseSineHeight, waveShape.SineHeight);
        block.SetFloat(ShaderProperyIDs._BaseSineSpeed, waveShape.SineSpeed);

        block.SetFloat(ShaderProperyIDs._LineWeightAnimation, lineSettings.LineWeightAnimation);
        block.SetFloat(ShaderProperyIDs._SideMovementSpeed, lineSettings.SideMovementSpeed);
        block.SetFloat(ShaderProperyIDs._SideMovementDistance, lineSettings.SideMovementDistance);
        block.SetFloat(ShaderProperyIDs._ReduceJitter, waveShape.ReduceJitter);

        // These displacement values apply only to the reflection submesh, so they are skipped in
        // line-only mode.
        if (!OnlyGenerateLine) {
            block.SetFloat(ShaderProperyIDs._DisplaceRepeats, reflectionSettings.DisplaceRepeats);
            block.SetFloat(ShaderProperyIDs._DisplaceSpeed, reflectionSettings.DisplaceSpeed);
            block.SetFloat(ShaderProperyIDs._DisplaceDistance, reflectionSettings.DisplaceDistance);
        }

        cachedRenderer.SetPropertyBlock(block);
    }

    /// <summary>
    /// Static, so every Wave shares one builder. Clear resets it at the start of each build.
    /// </summary>
    static MeshBuilder meshBuilder = new MeshBuilder();
    private void CreateWaveMesh () {
        randomValue = UnityEngine.Random.value * 99.9f;

        meshBuilder.Clear();

        meshBuilder.SetSubmeshCount(OnlyGenerateLine ? 1 : 4);
        // Requests room for two vertices per column of line and cover. With the defaults this is
        // (60 + 60 + 2) * 2 = 244 vertices and (60 + 60) * 3 = 360 indices for submesh 0, plus
        // submesh 1 when not line-only.
        meshBuilder.GrowIfNeededVertices((lineSettings.ResolutionX + coverSettings.ResolutionX + 2) * 2);
        meshBuilder.GrowIfNeededTangents((lineSettings.ResolutionX + coverSettings.ResolutionX + 2) * 2);
        var indexCount = (lineSettings.ResolutionX + coverSettings.ResolutionX) * 3;
        meshBuilder.GrowIfNeededIndices(indexCount);
        if (!OnlyGenerateLine) {
            meshBuilder.GrowIfNeededIndices(indexCount, 1);
        }

        // Strips are added in the order spray, reflection, cover, line. Each gets its own z, from
        // ZOffset + 0.01 for spray down to ZOffset - 0.002 for the line, so the layers sit apart
        // in depth. Spray is skipped when its ResolutionX is not positive.
        if (!OnlyGenerateLine) {
            if (spraySettings.ResolutionX > 0) {
                AddSprayQuadStrip(ref meshBuilder, Width * -0.5f, Width, spraySettings.Height, spraySettings.ResolutionX, 0.01f + ZOffset, 3);
            }
            AdReflectionQuadStrip(ref meshBuilder, reflectionSettings, ReflectionCurve, -0.001f + ZOffset, 2);
            AddCoverQuadStrip(ref meshBuilder, Width * -0.5f, Width, -coverSettings.Height, coverSettings.ResolutionX, CoverCurve, 0.001f + ZOffset, 1);
        }
        AddHorizontalQuadStrip(ref meshBuilder, Width * -0.5f, Width, -lineSettings.Height, lineSettings.ResolutionX, EdgeCurve, -0.002f + ZOffset, true, 0);

        MeshFilter filter = GetComponent<MeshFilter>();
        // UploadMeshData(true) sends the data to the GPU and drops the CPU copy, so the mesh can
        // no longer be read or edited and any change needs a full rebuild.
        filter.sharedMesh = meshBuilder.CreateMesh("wave");
        filter.sharedMesh.UploadMeshData(true);
    }

    /// <summary>
    /// Builds resolution quads from xStart to xStart + width, with two vertices per column. With
    /// useCurve, a column spans curve(x) * height centred on y = 0; without it, the column runs
    /// from 0 to height.
    /// </summary>
    private void AddHorizontalQuadStrip (ref MeshBuilder builder, float xStart, float width, float height, int resolution, AnimationCurve curve, float zOffset = 0, bool useCurve = true, int submeshIdex = 0) {
        var xStep = width / resolution;

        tmpTangent.z = randomValue;

        for (var i = 0; i <= resolution; i++) {
            // The curve is sampled at the column's fraction; for example, column 15 of 60 is
            // sampled at 0.25.
            var h = curve.Evaluate (i / (float) resolution) * height;

            tmpPos.x = xStart + xStep * i;
            tmpPos.y = useCurve ? h * -0.5f : 0;
            tmpPos.z = zOffset;
            builder.Vertices.Add(tmpPos);

            tmpTangent.x = i / (float) resolution;
            tmpTangent.y = 1;
            // w is 0 at the centre and 1 at both ends; for example, column 15 of 60 gives |0.5 -
            // 1| = 0.5.
            tmpTangent.w = Mathf.Abs (tmpTangent.x * 2 - 1);

            builder.Tangents.Add(tmpTangent);

            tmpPos.y = useCurve ? h * 0.5f : height;
            builder.Vertices.Add(tmpPos);

            tmpTangent.y = 0;
            builder.Tangents.Add(tmpTangent);

            // After column i, index is its second vertex. index - 1 is its first vertex, and index
            // - 2 and index - 3 are the second and first vertices of column i - 1, so the two
            // triangles fill the quad between the columns.
            if (i > 0) {
                var index = builder.Vertices.Count - 1;
                builder.AddTriangle(index - 3, index - 1, index - 2, submeshIdex);
                builder.AddTriangle(index - 1, index, index - 2, submeshIdex);
            }
        }
    }

    /// <summary>
    /// Each column gets one vertex fixed at y = height and one at curve(x) * height, with tangent y
    /// set to 1 and 0. Tangent w is not written here, so it keeps the value last held by the shared
    /// tmpTangent.
    /// </summary>
    private void AddCoverQuadStrip (ref MeshBuilder builder, float xStart, float width, float height, int resolution, AnimationCurve curve, float zOffset = 0, int submeshIdex = 0) {
        var xStep = width / resolution;

        tmpTangent.z = randomValue;

        for (var i = 0; i <= resolution; i++) {
            var h = curve.Evaluate (i / (float) resolution) * height;

            tmpPos.x = xStart + xStep * i;
            tmpPos.y = height;
            tmpPos.z = zOffset;
            builder.Vertices.Add(tmpPos);

            tmpTangent.x = i / (float) resolution;
            tmpTangent.y = 1;

            builder.Tangents.Add(tmpTangent);

            tmpPos.y = h;
            builder.Vertices.Add(tmpPos);

            tmpTangent.y = 0;
            builder.Tangents.Add(tmpTangent);

            if (i > 0) {
                var index = builder.Vertices.Count - 1;
                // Fills the same quad as the line strip but lists the vertices in a different
                // winding order.
                builder.AddTriangle(index - 3, index - 2, index - 1, submeshIdex);
                builder.AddTriangle(index - 1, index - 2, index, submeshIdex);
            }
        }
    }

    /// <summary>
    /// Builds a grid of Resolution + 1 columns, each holding WaveSubdivisions consecutive vertices,
    /// that rises from Offset.y and tilts by Angle.
    /// </summary>
    private void AdReflectionQuadStrip (ref MeshBuilder builder, ReflectionSettings reflectionSettings, AnimationCurve curve, float zOffset, int submeshIdex) {
        var xStep = reflectionSettings.Width / reflectionSettings.Resolution;

        tmpTangent.z = randomValue;

        var angleCos = Mathf.Cos (reflectionSettings.Angle);
        var angleSin = Mathf.Sin (reflectionSettings.Angle);

        for (int x = 0; x <= reflectionSettings.Resolution; x++) {
            var heightMult = curve.Evaluate (x / (float) reflectionSettings.Resolution);

            //calculate wave subdivisions
            float c = reflectionSettings.WaveSubdivisions - 1;
            for (int r = 0; r < reflectionSettings.WaveSubdivisions; r++) {
                // t runs from 0 to 1 up the column; with 8 subdivisions it moves in steps of 1/7.
                float t = r / c;

                // With the default step of 10 / 20 = 0.5, columns span -5..5 plus Offset.x.
                // FrontOffset then shears the upper rows sideways by up to FrontOffset * Height.
                tmpPos.x = reflectionSettings.Width * -0.5f + reflectionSettings.Offset.x + xStep * x;
                tmpPos.x += reflectionSettings.FrontOffset * reflectionSettings.Height * t;
                var top = reflectionSettings.Offset.y + reflectionSettings.Height;
                // Rows run from (Offset.y, zOffset) at t = 0 to (cos(Angle) * top, sin(Angle) *
                // top) at t = 1. With Angle 0, the top row sits at Offset.y + Height with z 0.
                tmpPos.y = Mathf.LerpUnclamped (reflectionSettings.Offset.y, angleCos * top, t);
                tmpPos.z = Mathf.LerpUnclamped (zOffset, angleSin * top, t);
                builder.Vertices.Add(tmpPos);

                tmpTangent.x = x / (float) reflectionSettings.Resolution;

                if (reflectionSettings.FlipX) {
                    tmpTangent.x = 1 - tmpTangent.x;
                }

                tmpTangent.y = Mathf.LerpUnclamped (reflectionSettings.UVOffset, 1, t);

                // w rises from 0 to 1 as t goes from 0 to heightMult, then stays at 1. For
                // example, heightMult 0.5 gives w 0.5 at t 0.25. A curve value of zero or below
                // sets the whole column to 1.
                if (heightMult > 0) {
                    tmpTangent.w = Mathf.InverseLerp (0, heightMult, t);
                } else {
                    tmpTangent.w = 1;
                }

                builder.Tangents.Add(tmpTangent);

                // Because each column holds WaveSubdivisions vertices, index - WaveSubdivisions is
                // the same row in the previous column. The two triangles therefore fill the cell
                // between rows r - 1 and r of columns x - 1 and x.
                if (x > 0 && r > 0) {
                    var index = builder.Vertices.Count - 1;
                    builder.AddTriangle(index - 1, index, index - reflectionSettings.WaveSubdivisions, submeshIdex);
                    builder.AddTriangle(index - 1, index - reflectionSettings.WaveSubdivisions, index - reflectionSettings.WaveSubdivisions - 1, submeshIdex);
                }
            }
        }
    }

    /// <summary>
    /// Each column gets one vertex at SprayCurve(x) * height with tangent y 0 and one at y = 0 with
    /// tangent y 1. The triangles are wound in the same order as the line strip.
    /// </summary>
    private void AddSprayQuadStrip (ref MeshBuilder builder, float xStart, float width, float height, int resolution, float zOffset = 0, int submeshIdex = 0) {
        var xStep = width / resolution;

        tmpTangent.z = randomValue;

        for (var i = 0; i <= resolution; i++) {
            var h = SprayCurve.Evaluate (i / (float) resolution) * height;

            tmpPos.x = xStart + xStep * i;
            tmpPos.y = h;
            tmpPos.z = zOffset;
            builder.Vertices.Add(tmpPos);

            tmpTangent.x = i / (float) resolution;
            tmpTangent.y = 0;

            builder.Tangents.Add(tmpTangent);

            tmpPos.y = 0;
            builder.Vertices.Add(tmpPos);

            tmpTangent.y = 1;
            tmpTangent.w = Mathf.Abs (tmpTangent.x * 2 - 1);
            builder.Tangents.Add(tmpTangent);

            if (i > 0) {
                var index = builder.Vertices.Count - 1;
                builder.AddTriangle(index - 3, index - 1, index - 2, submeshIdex);
                builder.AddTriangle(index - 1, index, index - 2, submeshIdex);
            }
        }
    }
}
