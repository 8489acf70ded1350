/*
 * Builds a flat wave mesh at Start: a center vertex, an inner ring of MeshSegments vertices
 * CalmSize from Center, and an outer ring pushed out to the edge of a box twice Size, all joined
 * by triangles. Each vertex's tangent carries its direction in xy and a wave strength in z. UV
 * holds the vertex's place in the box, and UV2 holds its place around the ring and its outward
 * distance. Init must run first, and Update redraws the noise texture every frame.
 */
using UnityEngine;

public class RadialWave : MonoBehaviour
{
    [System.Serializable]
    public class WaveProperties
    {
        public float CenterWaveStrength;
        public float InnerWaveStrength = 0.01f;
        public float OuterWaveStrength = 0.001f;
        public int WaveNoiseResolutionX = 8;
        public int WaveNoiseResolutionY = 64;
        public float WaveNoiseSpeed = 1.5f;
    }

    [SerializeField] private bool AlignToTop;
    [SerializeField] private Vector2 Size = new Vector2(20, 10);
    [SerializeField] private Vector2 Center = Vector2.zero;
    [Range(0, 1)]
    [SerializeField] private float CalmSize = 5;

    [SerializeField] private float AspectRatio = 1;
    [SerializeField] private int MeshSegments = 40;
    [SerializeField] private WaveProperties WaveSettings = new WaveProperties();

    [SerializeField] private Shader WaveNoiseShader;

    private RenderTexture waveNoiseTexture;
    private Material waveNoiseMat;

    private MeshBuilder meshBuilder = new MeshBuilder();

    private Vector3 tmpPos = Vector3.zero;
    private Vector4 tmpTangent = Vector4.zero;
    private Vector2 tmpUV = Vector2.zero;
    private Vector2 tmpUV2 = Vector2.zero;

    void OnValidate()
    {
    }

    void Start()
    {
        Init();
        GenerateRadialWave();
    }

    void Update()
    {
        if (waveNoiseMat == null)
        {
            return;
        }

        // The full redraw below needs none of the old pixels, so they are discarded first.
        waveNoiseTexture.DiscardContents();
        Graphics.Blit(null, waveNoiseTexture, waveNoiseMat, 0);
    }

    void OnDestroy()
    {
        // Frees the GPU memory of the texture made in Init, then destroys the texture object.
        if (waveNoiseTexture != null)
        {
            waveNoiseTexture.Release();
            DestroyImmediate(waveNoiseTexture);
        }
    }

    void Init()
    {
        waveNoiseMat = new Material(WaveNoiseShader);
        waveNoiseMat.SetFloat(ShaderProperyIDs._NoiseXScale, WaveSettings.WaveNoiseResolutionX);
        // The y noise scale is a quarter of the resolution: 64 gives 16.
        waveNoiseMat.SetFloat(ShaderProperyIDs._NoiseYScale, WaveSettings.WaveNoiseResolutionY * 0.25f);
        waveNoiseMat.SetFloat(ShaderProperyIDs._NoiseSpeed, WaveSettings.WaveNoiseSpeed);

        waveNoiseTexture = new RenderTexture(WaveSettings.WaveNoiseResolutionX, WaveSettings.WaveNoiseResolutionY, 0);
        Graphics.Blit(null, waveNoiseTexture, waveNoiseMat, 0);


        // In play mode, material gives this renderer its own copy; in edit mode the shared
        // material asset is set instead.
        if (Application.isPlaying)
        {
            gameObject.GetComponent<Renderer>().material.SetTexture(ShaderProperyIDs._NoiseTex, waveNoiseTexture);
        }
        else
        {
            gameObject.GetComponent<Renderer>().sharedMaterial.SetTexture(ShaderProperyIDs._NoiseTex, waveNoiseTexture);
        }

        // One center plus two rings: 40 segments give 81 vertices. The reserve of 9 indices per
        // segment covers the 3·MeshSegments−2 triangles added below, which is 354 of 360 indices
        // for 40 segments.
        var verticesCount = MeshSegments * 2 + 1;
        meshBuilder.GrowIfNeededUVs(verticesCount);
        meshBuilder.GrowIfNeededUVs2(verticesCount);

        meshBuilder.GrowIfNeededTangents(verticesCount);
        meshBuilder.GrowIfNeededSingleIndices(MeshSegments * 3 * 3);
    }

    void GenerateRadialWave()
    {
        // Center is scaled by Size, with x also scaled by AspectRatio: Center (0.5, 0), Size (20,
        // 10) and a ratio of 1 give (10, 0, 0).
        var center = new Vector3(Center.x * Size.x * AspectRatio, 0, Center.y * Size.y);

        meshBuilder.Clear();

        // Center Vertex
        tmpPos.x = Center.x * Size.x * AspectRatio;
        tmpPos.y = 0;
        tmpPos.z = Center.y * Size.y;

        tmpTangent.x = 0;
        tmpTangent.y = 0;
        tmpTangent.z = WaveSettings.CenterWaveStrength;

        // Maps Center from −1..1 to 0..1 UV space.
        tmpUV.x = Center.x * 0.5f + 0.5f;
        tmpUV.y = Center.y * 0.5f + 0.5f;

        if (AlignToTop)
        {
            tmpPos.z -= Size.y;
        }

        meshBuilder.Vertices.Add(tmpPos);
        meshBuilder.Tangents.Add(tmpTangent);
        meshBuilder.UVs.Add(tmpUV);

        tmpUV2.x = 0.5f;
        tmpUV2.y = 0.5f;
        meshBuilder.UVs2.Add(tmpUV2);

        var extrudeVectors = GetExtrudeVectors(MeshSegments);

        for (int i = 0; i < MeshSegments; i++)
        {
            // The inner vertex sits CalmSize against the extrude direction, with x stretched by
            // AspectRatio.
            tmpPos.x = extrudeVectors[i].x * -CalmSize * AspectRatio + center.x;
            tmpPos.y = 0;
            tmpPos.z = extrudeVectors[i].y * -CalmSize + center.z;

            if (AlignToTop)
            {
                tmpPos.z -= Size.y;
            }

            meshBuilder.Vertices.Add(tmpPos);


            tmpTangent.x = extrudeVectors[i].x;
            tmpTangent.y = extrudeVectors[i].y;
            tmpTangent.z = WaveSettings.InnerWaveStrength;
            meshBuilder.Tangents.Add(tmpTangent);

            // Undoes the AlignToTop shift so the UVs below use the unshifted position.
            if (AlignToTop)
            {
                tmpPos.z += Size.y;
            }

            // UVs for the wave shader
            tmpUV.x = Mathf.InverseLerp(-Size.x, Size.x, tmpPos.x);
            tmpUV.y = Mathf.InverseLerp(-Size.y, Size.y, tmpPos.z);
            meshBuilder.UVs.Add(tmpUV);

            // UVs for the fade
            tmpUV2.x = i / (MeshSegments - 1f);
            tmpUV2.y = 0f;
            meshBuilder.UVs2.Add(tmpUV2);

            if (i > 0)
            {
                meshBuilder.AddTriangle(0, i - 1, i);
            }
        }
        meshBuilder.AddTriangle(0, MeshSegments - 1, MeshSegments);

        // This equals 1 + MeshSegments, the index of the first outer vertex.
        var originalVertCount = meshBuilder.Vertices.Count;

        // The box is centered on the local origin, not on center; it is 2·Size wide and deep and
        // 40 high, and AspectRatio does not scale it.
        var boundingBox = new Bounds(Vector3.zero, new Vector3(Size.x * 2, 40, Size.y * 2));
        Vector3 dir;
        Ray ray;
        float distance;

        var longestSide = Mathf.Max(Size.x, Size.y);

        for (int i = 0; i < MeshSegments; i++)
        {
            dir.x = extrudeVectors[i].x * AspectRatio;
            dir.y = 0;
            dir.z = extrudeVectors[i].y;
            // Unit length makes the hit distance a length in local units.
            dir.Normalize();
            ray = new Ray(center, dir);

            boundingBox.IntersectRay(ray, out distance);

            // The two minus signs cancel: the vertex lies at center plus dir times distance.
            tmpPos.x = center.x - dir.x * -distance;
            tmpPos.y = 0;
            tmpPos.z = center.z - dir.z * -distance;

            if (AlignToTop)
            {
                tmpPos.z -= Size.y;
            }

            meshBuilder.Vertices.Add(tmpPos);

            tmpTangent.x = extrudeVectors[i].x;
            tmpTangent.y = extrudeVectors[i].y;
            // Strength grows with reach: a distance of 20 with Size (20, 10) gives 1 ×
            // OuterWaveStrength.
            tmpTangent.z = Mathf.Abs(distance) / longestSide;
            tmpTangent.z *= WaveSettings.OuterWaveStrength;

            meshBuilder.Tangents.Add(tmpTangent);

            if (AlignToTop)
            {
                tmpPos.z += Size.y;
            }

            // UVs for the wave shader
            tmpUV.x = Mathf.InverseLerp(-Size.x, Size.x, tmpPos.x);
            tmpUV.y = Mathf.InverseLerp(-Size.y, Size.y, tmpPos.z);
            meshBuilder.UVs.Add(tmpUV);

            // UVs for the fade
            tmpUV2.x = i / (MeshSegments - 1f);
            // The inner ring has 0 here, so the fade runs outward from the calm ring.
            tmpUV2.y = Mathf.Abs(distance) / longestSide;
            meshBuilder.UVs2.Add(tmpUV2);

            if (i > 0)
            {
                meshBuilder.AddTriangle(i, originalVertCount + i - 1, originalVertCount + i);
                meshBuilder.AddTriangle(i, originalVertCount + i, i + 1);
            }
        }

        var mesh = meshBuilder.CreateMesh("Radial Wave", MeshTopology.Triangles);
        gameObject.GetComponent<MeshFilter>().sharedMesh = mesh;
    }

    private Vector3[] GetExtrudeVectors(int resolution)
    {
        Vector3[] directions = new Vector3[resolution];
        // Dividing by resolution − 1 makes the last direction repeat the first at 2π; 40 segments
        // give steps of about 0.161 rad. Directions are (sin, cos), so angle 0 points along +y,
        // and z keeps the angle.
        var angleStep = 2 * Mathf.PI / (resolution - 1f);

        for (int i = 0; i < directions.Length; i++)
        {
            var angle = angleStep * i;
            directions[i].x = Mathf.Sin(angle);
            directions[i].y = Mathf.Cos(angle);
            directions[i].z = angle;
        }

        return directions;
    }
}
