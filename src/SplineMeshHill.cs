/*
 * Builds a layered strip mesh from a spline. It samples points over a chosen parameter range, then
 * for each SplineOffsetProperties entry emits a band of quads below the curve, or extruded along
 * its 2D normal, as its own submesh with its own material. OnEnable and UpdateMeshAndMaterials
 * look up OutlineParameters, refresh the spline, reset the cached segment count and set up
 * materials before UpdateMesh runs; after that, LateUpdate calls UpdateMesh according to
 * updateMode. UpdateMesh does nothing until OutlineParameters is found, because the data packed
 * into vertex normals is scaled by its locked width and height. Bands stack downward from the
 * curve, each Height being a fraction of xyScale.y, and the outline methods set shader switches on
 * every band material.
 */
using UnityEngine;
using System;
using System.Reflection;
using UnityEngine.Serialization;

/// <summary>
/// Runs in edit mode too, so the mesh is rebuilt in the editor as well as in play, and the required
/// MeshFilter receives the generated mesh.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[AddComponentMenu("SuperSplines/Spline Mesh Hill")]
public class SplineMeshHill : MonoBehaviour
{
    /// <summary>
    /// Source curve: sampled points are converted into its local space, and UpdateMesh and
    /// WhenSplineChanged mode both expect it to be set.
    /// </summary>
    public Spline spline;

    /// <summary>
    /// Chooses when LateUpdate rebuilds the mesh; DontUpdate leaves rebuilds to OnEnable and
    /// explicit calls.
    /// </summary>
    public enum UpdateMode
    {
        DontUpdate, EveryFrame, EveryXFrames, EveryXSeconds, WhenSplineChanged, UserInteractionOnly
    }

    public UpdateMode updateMode;
    /// <summary>
    /// Used as a modulus of Time.frameCount, so it must be nonzero; with 3, the mesh rebuilds on
    /// frames divisible by 3.
    /// </summary>
    public int deltaFrames = 1;
    /// <summary>
    /// Measured against real time since startup, so a time scale of 0 does not stop rebuilds.
    /// </summary>
    public float deltaTime = 0.1f;
    /// <summary>
    /// Last spline.UpdateFrame seen in WhenSplineChanged mode; any different value triggers a
    /// rebuild.
    /// </summary>
    private int updateFrame;
    /// <summary>
    /// Real time of the last EveryXSeconds rebuild; because it starts at 0, the first rebuild
    /// happens once startup time exceeds deltaTime.
    /// </summary>
    private float updateTime;

    /// <summary>
    /// When set on a non-linear spline, the column count comes from the range's world length
    /// divided by segmentLength instead of segmentCount; linear splines ignore both.
    /// </summary>
    public bool calculateSegmentCount;
    public int segmentCount = 50;

    [Tooltip("length of each segment in world units")]
    public float segmentLength = 1f;

    /// <summary>
    /// Cached count derived from segmentLength, where values below 1 mean recompute. OnEnable and
    /// UpdateMeshAndMaterials reset it to -1, so a change in length only takes effect after one of
    /// them runs.
    /// </summary>
    private int calculatedSegmentCount = -1;

    /// <summary>
    /// Number of quad columns along the strip; each band has numSegments + 1 top and bottom vertex
    /// pairs.
    /// </summary>
    public int numSegments { get; private set; }

    /// <summary>
    /// Only U is affected: InterpolateU maps it into segmentStart..segmentEnd, DontInterpolate
    /// repeats the texture once per column, and the other two modes keep the 0..1 range.
    /// </summary>
    public enum UVMode { InterpolateV, InterpolateU, DontInterpolate, InterpolateUBetweenEnds }
    public UVMode uvMode;

    public Vector2 uvScale = Vector2.one;
    public float uvXOffset;
    public float uvYOffset;
	/// <summary>
	/// Replaces the computed U with a straight lerp from OverrideUVMinX to OverrideUVMaxX, which
	/// discards scale, offset, inset and UV mode.
	/// </summary>
	public bool OverrideUVX;
	public float OverrideUVMinX;
	public float OverrideUVMaxX = 1f;
	public bool DisbaleUVInsetX;
	public bool DisbaleUVInsetY;
	public bool FlipUVX;
	
	/// <summary>
	/// Only y is read: it is the world height that a band Height of 1 spans, and the distance
	/// vertices are pushed along the normal when extruding.
	/// </summary>
	public Vector2 xyScale = Vector2.one;
	
	/// <summary>
	/// BySplineSegment reads splineSegment, BySplineParameter reads segmentStart and segmentEnd,
	/// and DontSplit covers the whole spline from 0 to 1.
	/// </summary>
	public enum SplitMode { DontSplit, BySplineSegment, BySplineParameter }
	public SplitMode splitMode;
    /// <summary>
    /// Read in every split mode, not only BySplineParameter: it feeds U in InterpolateU mode and
    /// the distance value stored in normal x.
    /// </summary>
    public float segmentStart = 0f;
    public int splineSegment = 0;
    public float segmentEnd = 1f;

    private Mesh bentMesh;
	public bool useTangentVertices = false;
	
	public Texture HillTexture;
	public Texture OutlineTexture;
	/// <summary>
	/// Pushed to every band material as _OutlineColor by SetSubMeshMaterials; SetOutlineColor
	/// overrides it at runtime without changing this field.
	/// </summary>
	[SerializeField]
	private Color32 OutlineColor;
	/// <summary>
	/// Taken from the object tagged GameController; UpdateMesh does nothing while it is missing.
	/// </summary>
	private OutlineParameters outlineParameters;
	/// <summary>
	/// Width of the fade at both strip ends that is written into normal z; it is a divisor, so it
	/// is expected to be above 0.
	/// </summary>
	[SerializeField]
	public float OutlineEdgeFade;
	
	/// <summary>
	/// One horizontal band of the hill, rendered as its own submesh and material; bands stack
	/// downward from the curve in array order.
	/// </summary>
	[System.Serializable]
	public class SplineOffsetProperties
	{
		public SplineOffsetProperties() 
		{
			Height = 1f;
			NormalizeUvY = false;
			AutoFillHeight = false;
		}
		public Shader Shader;
		/// <summary>
		/// Fraction of xyScale.y this band spans; AutoFillHeight overwrites it with whatever
		/// remains of 1 after the bands above.
		/// </summary>
		[FormerlySerializedAs("HeightFromTop")]
		[Range(0f, 1f)]
		public float Height;
		public Color Color;
		public bool AutoFillHeight;
		/// <summary>
		/// Pins the band's V to 1 - NormalizeUvYInsetBottom on the top row and to
		/// NormalizeUvYInsetBottom on the bottom row, instead of mapping its height.
		/// </summary>
		public bool NormalizeUvY;
		public float NormalizeUvYInsetBottom;
		public ColorMapperSettings ColorMapperSettings = new ColorMapperSettings();
		public NoiseDistortionSettings NoiseDistortionSettings = new NoiseDistortionSettings();
		public RenderSettings RenderSettings = new RenderSettings();
	}
	
	[System.Serializable]
	public class ColorMapperSettings
	{
		/// <summary>
		/// When false, the material keeps its own values for these color properties.
		/// </summary>
		public bool SetValues = false;
		public Color32 _Color1;
		public Color32 _Color2;
		public Color32 _Color3;
		public float _Subtraction;
	}
	
	[System.Serializable]
	public class NoiseDistortionSettings
	{
		/// <summary>
		/// Only when this is set are the six noise values pushed to the band material.
		/// </summary>
		public bool SetValues = false;
		
		public float _NoiseSpeedX = 0.1f;
		public float _NoiseSpeedY = 0.1f;
		public float _NoiseScaleX = 0.1f;
		public float _NoiseScaleY = 0.1f;
		public float _NoiseOffsetX = 0.1f;
		public float _NoiseOffsetY = 0.1f;
	}
	
	[System.Serializable]
	public class RenderSettings
	{
		public bool SetValues = false;
		
		/// <summary>
		/// Assigned to Material.renderQueue when SetValues is on; -1 makes Unity use the shader's
		/// own queue.
		/// </summary>
		public int _OverrideRenderQueue = -1;
	}
	
	/// <summary>
	/// Sampled curve points in the spline's local space, with numSegments + 1 entries; the array is
	/// reallocated only when that count changes.
	/// </summary>
	private Vector3[] splineOffset;
    /// <summary>
    /// Unit 2D normals of the curve at the same sample points; filled only when UseNormalsExtrude
    /// is on, and null otherwise.
    /// </summary>
    private Vector2[] splineNormals;
    [SerializeField]
	private SplineOffsetProperties[] splineOffsetProperties;
	/// <summary>
	/// Adds, for each band, an extra row of vertices pushed back along z by ColliderTopWidth, plus
	/// triangles joining that row to the band's rows.
	/// </summary>
	[SerializeField]
	private bool GenerateCollider = false;
	
	[System.Serializable]
	public class TPC_SpritesheetSettings
	{
		public TextAsset SpriteSheet;
		public string SpriteName;
	}
	/// <summary>
	/// Sub-rectangle of the texture in UV units; when IsInUse is set, the final UVs are remapped
	/// into it.
	/// </summary>
	[System.Serializable]
	public class SpriteData
	{
		public bool IsInUse;
		public float MinX;
		public float MinY;
		public float MaxX = 1f;
		public float MaxY = 1f;
	}
	
	
	public TPC_SpritesheetSettings Spritesheet = new TPC_SpritesheetSettings();
	
	public SpriteData SpritesheetSprite = new SpriteData();
	
	/// <summary>
	/// Builds the strip around the curve along its 2D normal, instead of hanging the bands straight
	/// down by Height.
	/// </summary>
	public bool UseNormalsExtrude;
    public bool ExtrudeNormalsDown;
    public bool boofoo;
    
    [HideInInspector]
    public bool validateUVInset = true;
    /// <summary>
    /// Pulls UVs in from 0 and 1 by this amount unless the matching DisbaleUVInset flag is set; for
    /// example, 0 maps to 0.004 and 1 maps to 0.996.
    /// </summary>
    [HideInInspector]
    public Vector2 uvInset = new Vector2(0.004f, 0.004f);
    
    /// <summary>
    /// Reused between rebuilds; UpdateMesh clears it and reserves capacity before filling it.
    /// </summary>
    MeshBuilder meshBuilder = new MeshBuilder();
	
	[ButtonAttribute("UpdateMeshAndMaterials", "Update Mesh and Material", BindingFlags.Instance | BindingFlags.Public)]
    public ButtonCallback updateMeshAndMaterials;
	[ButtonAttribute("SyncSplineMeshData", "Sync SplineMesh Data", BindingFlags.Instance | BindingFlags.Public)]
    public ButtonCallback syncSplineMeshData;
	/// <summary>
	/// One material per band, with an index matching both splineOffsetProperties and the submesh
	/// index; the outline methods walk this array.
	/// </summary>
	private Material[] subMeshMaterials = new Material[0];
	
	[Tooltip("if true automacally calculates submesh heights for outline on start")]
	[SerializeField]
	private bool AutoSetLockedHeightSplit = true;
	/// <summary>
	/// Band whose Height is set from OutlineParameters.lockedHeight; it must be a valid index,
	/// because the band before it is read and the band after it is adjusted.
	/// </summary>
	[SerializeField]
	private int AutoSetLockedHeightSplitIndex = 1;
	
	[SerializeField]
	private float ColliderTopWidth = 0.5f;
	
	Vector3 pos0 = Vector3.zero; Vector3 pos1 = Vector3.zero;
    Quaternion rot0 = Quaternion.identity; Quaternion rot1 = Quaternion.identity;
	
    /// <summary>
    /// Parameter buffer shared by all instances; it grows when a mesh needs more entries and never
    /// shrinks. Each UpdateMesh writes entries 0..numSegments before reading them, so values left
    /// by another instance are never read.
    /// </summary>
    static int UM_ParamsSize = 80;
    static float[] UMParams = new float[UM_ParamsSize];

    /// <summary>
    /// Set through SetBending; lets UpdateMesh rebuild in UserInteractionOnly mode.
    /// </summary>
    bool bending = false;
    Vector3 targetPos = new Vector3();
    Quaternion targetRot = new Quaternion();
    Vector3 vertex = new Vector3();
    Vector2 uvCoord = new Vector2();
	
	public void SetSpriteDataFromNameAndIndex() 
	{
	}
    Quaternion inverseRotation = new Quaternion();

    /// <summary>
    /// Null until the first UpdateMesh call that gets past its early returns.
    /// </summary>
    public Mesh BentMesh => ReturnMeshReference();

    public bool IsSubSegment => splineSegment != -1;

    MeshFilter meshFilter;
    MeshCollider meshCollider;

	
	/// <summary>
	/// Order matters here. OutlineParameters must be found before SetCalculatedMeshSplits and
	/// UpdateMesh, which skip their work without it, and the spline is refreshed before it is
	/// sampled.
	/// </summary>
	void OnEnable () {
		
		if(GameObject.FindWithTag("GameController"))
			outlineParameters = GameObject.FindWithTag("GameController").GetComponent<OutlineParameters>();
		
        if(spline != null)
            spline.UpdateSpline();
		
		
		calculatedSegmentCount = -1;
		
		SetSubMeshMaterials();
		
		// Runs after the materials are set and before the rebuild, so the rebuilt bands already
		// use the adjusted heights.
		SetCalculatedMeshSplits();
		
		UpdateMesh();
		
		var collider = gameObject.GetComponent<MeshCollider>();
        if (collider)
        {
            collider.enabled = false;
            collider.enabled = true;
        }
	}
	
    void LateUpdate()
	{
        switch (updateMode)
        {
            case UpdateMode.DontUpdate:
                {
                    break;
                }
            case UpdateMode.EveryXFrames:
                {
                    if (Time.frameCount % deltaFrames != 0)
                        break;
                    UpdateMesh();
                    break;
                }
            case UpdateMode.EveryXSeconds:
                {
                    if (deltaTime < (Time.realtimeSinceStartup - updateTime))
                    {
                        updateTime = Time.realtimeSinceStartup;
                        UpdateMesh();
                    }
                    break;
                }
            case UpdateMode.WhenSplineChanged:
                {
                    // Needs spline to be set; it compares frame stamps rather than geometry.
                    if(updateFrame == spline.UpdateFrame)
                        break;
                    updateFrame = spline.UpdateFrame;
                    UpdateMesh();
                    break;
                }
            case UpdateMode.EveryFrame:
                {
                    UpdateMesh();
                    break;
                }
            // Runs every frame, but UpdateMesh returns at once unless SetBending(true) was called
            // or no mesh exists yet.
            case UpdateMode.UserInteractionOnly:
                {
                    UpdateMesh();
                    break;
                }
        }
    }
	
	/// <summary>
	/// Sizes the band at AutoSetLockedHeightSplitIndex so that it and the band just above it
	/// together reach OutlineParameters.lockedHeight, then shifts the next band's Height by the
	/// same amount the chosen band changed. Example: lockedHeight 1 with xyScale.y 2 gives 0.5, and
	/// subtracting a previous band of 0.2 leaves 0.3. A band of 0.4 therefore becomes 0.3 and the
	/// next band loses 0.1. Running it again with the same inputs changes nothing, because the
	/// shift is then 0.
	/// </summary>
	private void SetCalculatedMeshSplits() 
	{
		if(AutoSetLockedHeightSplit  && outlineParameters != null)
		{
			// Dividing by xyScale.y turns the world height into a Height fraction; the 0.001 floor
			// keeps it positive.
			float lockedHeight = Mathf.Max(outlineParameters.lockedHeight / xyScale.y, 0.001f);
			if(AutoSetLockedHeightSplitIndex  > 0)
				lockedHeight-= splineOffsetProperties[AutoSetLockedHeightSplitIndex - 1].Height;
			
			lockedHeight = Mathf.Max(0f, lockedHeight);
			
			float prevH = splineOffsetProperties[AutoSetLockedHeightSplitIndex].Height;
			splineOffsetProperties[AutoSetLockedHeightSplitIndex].Height = lockedHeight;
			prevH = lockedHeight - prevH;
			if(splineOffsetProperties.Length > AutoSetLockedHeightSplitIndex + 1)
				splineOffsetProperties[AutoSetLockedHeightSplitIndex + 1].Height+=prevH;
		}
	}
	
	/// <summary>
	/// Full refresh for external callers, with the same steps as OnEnable except that it keeps an
	/// existing OutlineParameters and does not reapply the locked-height split.
	/// </summary>
	public void UpdateMeshAndMaterials() 
	{
		if(outlineParameters == null && GameObject.FindWithTag("GameController"))
			outlineParameters = GameObject.FindWithTag("GameController").GetComponent<OutlineParameters>();
		
        if(spline != null)
            spline.UpdateSpline();
		
		calculatedSegmentCount = -1;
		SetSubMeshMaterials();
		UpdateMesh();
	}
	
	/// <summary>
	/// Rebuilds every band material from its shader even when the renderer's materials already line
	/// up, so values set on the previous materials are lost.
	/// </summary>
	public void ForceUpdateMaterials() 
	{
		SetSubMeshMaterials(true);
	}
	
	/// <summary>
	/// Reuses the renderer's materials when their count matches the bands and the first one exists;
	/// otherwise it creates one new material per band from its Shader. In both cases it then writes
	/// the shader, textures, colors and any enabled setting groups into every band material. On the
	/// reuse path these are shared materials, so the changes appear on every renderer that uses
	/// them.
	/// </summary>
	private void SetSubMeshMaterials(bool forceMAterialsUpdate = false) 
	{
		var meshRenderer = gameObject.GetComponent<MeshRenderer>();
		if(meshRenderer == null)
			return;
		
		
		if(forceMAterialsUpdate || meshRenderer.sharedMaterials == null || (splineOffsetProperties != null && meshRenderer.sharedMaterials.Length != splineOffsetProperties.Length) || (meshRenderer.sharedMaterials.Length > 0 && meshRenderer.sharedMaterials[0] == null))
		{
			subMeshMaterials = new Material[splineOffsetProperties.Length];
			for(int i = 0; i < splineOffsetProperties.Length; i++)
			{
				subMeshMaterials[i] = new Material(splineOffsetProperties[i].Shader);
			}
			meshRenderer.sharedMaterials = subMeshMaterials;
		}
		else
		{
			subMeshMaterials = meshRenderer.sharedMaterials;
		}
		
		for(int i = 0; i < splineOffsetProperties.Length; i++)
		{
			// Fills any empty slot left in the reused array.
			if(!subMeshMaterials[i])
				subMeshMaterials[i] = new Material(splineOffsetProperties[i].Shader);
			
			// Reassigning the shader lets a changed Shader field take effect on reused materials.
			subMeshMaterials[i].shader = splineOffsetProperties[i].Shader;
			subMeshMaterials[i].SetTexture(ShaderProperyIDs._MainTex, HillTexture);
			subMeshMaterials[i].SetTexture(ShaderProperyIDs._Outline, OutlineTexture);
			subMeshMaterials[i].SetColor(ShaderProperyIDs._OutlineColor, OutlineColor);
			subMeshMaterials[i].SetColor(ShaderProperyIDs._Color, splineOffsetProperties[i].Color);
			
			if(splineOffsetProperties[i].ColorMapperSettings.SetValues)
			{
				subMeshMaterials[i].SetColor(ShaderProperyIDs._Color1, splineOffsetProperties[i].ColorMapperSettings._Color1);
				subMeshMaterials[i].SetColor(ShaderProperyIDs._Color2, splineOffsetProperties[i].ColorMapperSettings._Color2);
				subMeshMaterials[i].SetColor(ShaderProperyIDs._Color3, splineOffsetProperties[i].ColorMapperSettings._Color3);
				subMeshMaterials[i].SetFloat(ShaderProperyIDs._Subtraction, splineOffsetProperties[i].ColorMapperSettings._Subtraction);
			}
			
			if(splineOffsetProperties[i].NoiseDistortionSettings.SetValues)
			{
				subMeshMaterials[i].SetFloat(ShaderProperyIDs._NoiseSpeedX, splineOffsetProperties[i].NoiseDistortionSettings._NoiseSpeedX);
				subMeshMaterials[i].SetFloat(ShaderProperyIDs._NoiseSpeedY, splineOffsetProperties[i].NoiseDistortionSettings._NoiseSpeedY);
				subMeshMaterials[i].SetFloat(ShaderProperyIDs._NoiseScaleX, splineOffsetProperties[i].NoiseDistortionSettings._NoiseScaleX);
				subMeshMaterials[i].SetFloat(ShaderProperyIDs._NoiseScaleY, splineOffsetProperties[i].NoiseDistortionSettings._NoiseScaleY);
				subMeshMaterials[i].SetFloat(ShaderProperyIDs._NoiseOffsetX, splineOffsetProperties[i].NoiseDistortionSettings._NoiseOffsetX);
				subMeshMaterials[i].SetFloat(ShaderProperyIDs._NoiseOffsetY, splineOffsetProperties[i].NoiseDistortionSettings._NoiseOffsetY);
			}
			
			if(splineOffsetProperties[i].RenderSettings.SetValues)
			{
				subMeshMaterials[i].renderQueue = splineOffsetProperties[i].RenderSettings._OverrideRenderQueue;
			}
		}
	}

    /// <summary>
    /// Has an effect only in UserInteractionOnly mode; while it is true, every LateUpdate rebuilds
    /// the mesh.
    /// </summary>
    public void SetBending(bool _bending)
    {
        bending = _bending;
    }

    /// <summary>
    /// Samples the curve over the chosen parameter range, then emits one band per
    /// SplineOffsetProperties entry. Each band is a strip with a top and a bottom vertex per
    /// sample, joined by two triangles per column into submesh s. The normals hold per-vertex data
    /// rather than surface normals: x holds distance along the spline in lockedOverlayWidth units,
    /// y a height ratio against lockedHeight, and z the fade at the ends.
    /// </summary>
    public void UpdateMesh()
    {
        if (updateMode == UpdateMode.UserInteractionOnly && !bending && bentMesh != null)
        {
            return;
        }
		if(!isActiveAndEnabled)
			return;

		if(!outlineParameters)
			return;
		
        SetupMesh();

        float paramStart, paramEnd;
		switch (splitMode) 
		{
			case SplitMode.BySplineSegment:
				SplineSegment[] segments = spline.SplineSegments;
				// The clamped index is written back, so an out-of-range splineSegment stays
				// corrected.
				splineSegment = Mathf.Clamp(splineSegment, 0, segments.Length - 1);
				SplineSegment segment = segments[splineSegment];
				paramStart = segment.StartNode.Parameters [spline].PosInSpline;
				paramEnd = paramStart + segment.NormalizedLength;
				break;
			
			case SplitMode.BySplineParameter:
				paramStart = segmentStart;
				paramEnd = segmentEnd;
				break;

			default:
				paramStart = 0;
				paramEnd = 1;
				break;
		}

        float paramDiff = paramEnd - paramStart;
		// Used only by calculateSegmentCount, to turn the parameter span into a world length.
		float paramLength = spline.ConvertNormalizedParameterToDistance(paramDiff);
        float splineLength = spline.Length;

	  
        // Linear splines get one column per spline segment, with interior samples placed on the
        // nodes; other modes sample evenly.
        bool linear = spline.interpolationMode == Spline.InterpolationMode.Linear;

        SplineSegment[] selectedSegments = spline.SplineSegments;
		
        if (linear)
        {
            int outStartIndex = 0;
            // This finds the segments from the one containing paramStart through the one
            // containing paramEnd. Both indices are clamped to the last segment.
            while (selectedSegments[outStartIndex].EndNode.Parameters [spline].PosInSpline <= paramStart && outStartIndex < selectedSegments.Length - 1)
            {
                outStartIndex++;
            }
            int outEndIndex = outStartIndex; 
			while (selectedSegments[outEndIndex].EndNode.Parameters [spline].PosInSpline < paramEnd && outEndIndex < selectedSegments.Length - 1)
            {
                outEndIndex++;
            }
            // Example: nodes at 0, 0.25, 0.6 and 1 with a range of 0.3..0.9 select segments 1 and
            // 2, so numSegments is 2 and the samples become 0.3, 0.6 and 0.9.
            numSegments = (outEndIndex - outStartIndex +1);
            SplineSegment[] finalSegments = new SplineSegment[numSegments];
            System.Array.Copy(selectedSegments, outStartIndex, finalSegments, 0, numSegments);
            selectedSegments = finalSegments;
        }
        else
        {
            if (calculateSegmentCount)
            {
                // Floored at 0.1 and written back, which keeps the division below from producing
                // huge counts.
                segmentLength = Mathf.Max(segmentLength, 0.1f);
                if (calculatedSegmentCount < 1)
                {
                    // Example: a span of 23 units with segmentLength 5 rounds 4.6 to 5 columns; at
                    // least 1 column is always produced.
                    calculatedSegmentCount = Mathf.Max(Mathf.RoundToInt(paramLength / segmentLength), 1);
                }
                numSegments = calculatedSegmentCount;
            }
            else
            {
                numSegments = segmentCount;
            }
        }

        if (splineOffset == null || splineOffset.Length != numSegments + 1)
        {
            splineOffset = new Vector3[numSegments + 1];
        }

        if (numSegments + 1 > UM_ParamsSize)
        {
            UM_ParamsSize = numSegments + 1;
            UMParams = new float[UM_ParamsSize];
        }

        float[] splineParameters = UMParams;
        // The first and last samples are set to the exact ends of the range, so the loop fills
        // only the interior ones.
        splineParameters[0] = paramStart;

        for (int i = 1; i < numSegments; i++)
        {
            // Non-linear example: a range of 0..1 with 4 columns gives 0, 0.25, 0.5, 0.75 and 1.
            splineParameters[i] = linear ? selectedSegments[i].StartNode.Parameters [spline].PosInSpline : paramStart + paramDiff * i / numSegments;
        }

        splineParameters[numSegments] = paramEnd;
 
        for (int i = 0; i < numSegments; i++)
        {
            // World positions are converted into the spline's local space and then used unchanged
            // as this object's vertex positions.
            splineOffset[i] = spline.transform.InverseTransformPoint(spline.GetPositionOnSpline(splineParameters[i]));
        }
        
        splineOffset[numSegments] = spline.transform.InverseTransformPoint(spline.GetPositionOnSpline(splineParameters[numSegments]));
        
        if(UseNormalsExtrude)
        {
            splineNormals = new Vector2[numSegments+1];
            Vector3 tangent;

            for (int i = 0; i < numSegments; i++)
            {
                // The normal is the tangent flattened to the XY plane and turned a quarter turn
                // counterclockwise; for example, tangent (1,0) gives (0,1), pointing up.
                tangent = spline.GetTangentToSpline(splineParameters[i]);
                tangent.z = 0;
                tangent.Normalize();
                splineNormals[i].x = -tangent.y;
                splineNormals[i].y = tangent.x;
            }
            
            tangent = spline.GetTangentToSpline(splineParameters[numSegments]);
            tangent.z = 0;
            tangent.Normalize();
            splineNormals[numSegments].x = -tangent.y;
            splineNormals[numSegments].y = tangent.x;
        }
        else
        {
            splineNormals = null;
        }
        
        bentMesh.Clear();
        meshBuilder.Clear();
        
        // Reserves capacity for the band rows only; collider rows, when generated, are added
        // beyond this.
        var vertexCount = (numSegments+1) * 2 * (splineOffsetProperties.Length);
        
        meshBuilder.SetCapacityVertices(vertexCount);

        meshBuilder.SetCapacityUVs(vertexCount);
        meshBuilder.SetCapacityNormals(vertexCount);

        // The submesh count follows the band count, so band s draws with material s.
        if (meshBuilder.SubMeshIndices == null || meshBuilder.SubMeshIndices.Count != splineOffsetProperties.Length)
        {
            meshBuilder.SetSubmeshCount(splineOffsetProperties.Length);
        }

        int numIndices = numSegments * 6 * splineOffsetProperties.Length;
        for (int s = 0; s < splineOffsetProperties.Length; s++)
            meshBuilder.SetCapacityIndices(numIndices, s);

        // Index of the last vertex already emitted, or -1 before any; band and collider triangle
        // indices are computed relative to it.
        int zOffset = -1;
        Vector2 uv = Vector2.zero;
        Vector3 normals = Vector3.zero;
		
		float splineScaleRequired = (splineLength / outlineParameters.lockedOverlayWidth);
        float yScaleRatio = xyScale.y / outlineParameters.lockedHeight;
		// Running sum of the Heights of bands already emitted; each band starts this far below the
		// curve.
		float height = 0;
		for(int s = 0; s < splineOffsetProperties.Length; s++)
		{
			if(splineOffsetProperties[s].AutoFillHeight)
			{
				// Example: bands above totalling 0.3 and 0.2 leave this band 0.5, so the stack
				// reaches exactly 1.
				splineOffsetProperties[s].Height = 1 - height;
			}
            if(GenerateCollider)
            {
                // Collider row: one vertex per sample at this band's top height, pushed back along
                // z, reusing whatever uv and normals values the loop last held. Its triangles
                // reach into the band rows emitted next, with the first pair joining columns i-1
                // and i to the band's top vertices and the second pair to its bottom vertices, in
                // opposite winding.
                for (int i = 0; i <= numSegments; i++)
                {
                    meshBuilder.UVs.Add(uv);
                    meshBuilder.Normals.Add(normals);
                    vertex.x = splineOffset[i].x;
                    vertex.y = splineOffset[i].y - height * (xyScale.y);
                    vertex.z = splineOffset[i].z + ColliderTopWidth;
                    meshBuilder.Vertices.Add(vertex);
                    if (i > 0)
                    {
                        int offset0 = zOffset + i;

                        int offset1 = zOffset + numSegments + (i * 2);
                        meshBuilder.AddTriangle(offset0, offset0 + 1, offset1, s);
                        meshBuilder.AddTriangle(offset0 + 1, offset1 + 2, offset1, s);
                        offset0 = zOffset + i;
                        offset1 = zOffset + numSegments + (i * 2) + 1;
                        meshBuilder.AddTriangle(offset0, offset1, offset0 + 1, s);
                        meshBuilder.AddTriangle(offset1, offset1 + 2, offset0 + 1, s);
                    }
                }
                zOffset += numSegments + 1;
            }
            
            for (int i = 0; i <= numSegments; i++)
			{
				uv.x = (float)i / numSegments;
                // End fade for normal z, computed before the inset. With OutlineEdgeFade 0.5 it is
                // 0 at u 0 or 1 and 0.4 at u 0.05, then reaches 1 by u 0.125 and stays 1 across
                // the middle.
                normals.z = Mathf.Clamp01(((1f-Mathf.Abs((uv.x * 2f) - 1f)) + (OutlineEdgeFade * -2f) + 1f) / ((OutlineEdgeFade) * 0.5f));
				
				if(!DisbaleUVInsetX)
					uv.x = Mathf.LerpUnclamped(uvInset.x, (1f-uvInset.x), uv.x);
				
				// Distance value: the segmentStart..segmentEnd span scaled by spline length over
				// lockedOverlayWidth, taken at the inset U. For example, length 40, width 10 and
				// range 0..1 give values just inside 0 to 4.
				normals.x = Mathf.LerpUnclamped(segmentStart * splineScaleRequired, segmentEnd * splineScaleRequired, uv.x);
				
				switch (uvMode) 
				{
					case UVMode.InterpolateU:
						uv.x = Mathf.LerpUnclamped(segmentStart, segmentEnd, uv.x);
						break;
					case UVMode.DontInterpolate:
						uv.x *= numSegments;
						break;
					case UVMode.InterpolateUBetweenEnds:
						break;
				}
				uv.x *= uvScale.x;
				
				
				if(!splineOffsetProperties[s].NormalizeUvY)
				{
					// With uvScale.y 1 this is simply 1 - height, so V runs down the texture as
					// bands stack; a smaller uvScale.y squeezes it toward the top, for example 0.5
					// gives the range 0.5..1.
					uv.y = Mathf.LerpUnclamped(1f-uvScale.y, 1, 1-height);
					// The offsets are added only here, on the top row; the bottom vertex keeps
					// this uv.x and gets only a new V.
					uv.x += uvXOffset;
					uv.y += uvYOffset;
					
					if(!DisbaleUVInsetY)
						uv.y = Mathf.LerpUnclamped(uvInset.y, (1f-uvInset.y), uv.y);
				}
                else
                    uv.y = 1-splineOffsetProperties[s].NormalizeUvYInsetBottom;
                
				if(OverrideUVX)
                    uv.x = Mathf.LerpUnclamped(OverrideUVMinX, OverrideUVMaxX, (float)i/numSegments);
				
				if(FlipUVX) 
				{
					uv.x = 1f - uv.x;
				}
				
				
				if(SpritesheetSprite.IsInUse)
				{
					// Remaps into the sprite rect. V is measured from the top as 1 - v, remapped
					// and flipped back; with MinY 0.5 and MaxY 1, v 1 becomes 0.5 and v 0 stays 0.
					uv.x = Mathf.LerpUnclamped(SpritesheetSprite.MinX, SpritesheetSprite.MaxX, uv.x);
					uv.y = 1f - Mathf.LerpUnclamped(SpritesheetSprite.MinY, SpritesheetSprite.MaxY, 1f-uv.y);
				}
				
				meshBuilder.UVs.Add(uv);
				
                // Height ratio: 1 minus this row's drop below the curve in lockedHeight units; for
                // example, xyScale.y 2, lockedHeight 4 and height 0.2 give 1 - 0.2 * 0.5 = 0.9.
                normals.y = Mathf.LerpUnclamped(1f,1f-yScaleRatio,height);
                meshBuilder.Normals.Add(normals);
                
				vertex.x = splineOffset[i].x;
				vertex.y = splineOffset[i].y - height * (xyScale.y);
				vertex.z = splineOffset[i].z;
                
                // Extrusion replaces the hanging top position: the top sits on the curve itself
                // when ExtrudeNormalsDown is set, and otherwise one xyScale.y out along the
                // normal.
                if (UseNormalsExtrude)
                {
                    if (ExtrudeNormalsDown)
                    {
                        vertex.x = splineOffset[i].x;
                        vertex.y = splineOffset[i].y;
                        vertex.z = splineOffset[i].z;
                    }
                    else
                    {
                        vertex.x = splineOffset[i].x + splineNormals[i].x * (xyScale.y);
                        vertex.y = splineOffset[i].y + splineNormals[i].y * (xyScale.y);
                        vertex.z = splineOffset[i].z;
                    }
                }
					
				meshBuilder.Vertices.Add(vertex);
				
				
				// The bottom row drops by this band's Height; with extrusion it is instead placed
				// one xyScale.y against the normal, ignoring Height.
				vertex.y -= xyScale.y * splineOffsetProperties[s].Height;
				if (UseNormalsExtrude)
				{
					vertex.x = splineOffset[i].x - splineNormals[i].x * (xyScale.y);
					vertex.y = splineOffset[i].y - splineNormals[i].y * (xyScale.y);
					vertex.z = splineOffset[i].z;
				}
				meshBuilder.Vertices.Add(vertex);
				
				if(!splineOffsetProperties[s].NormalizeUvY)
				{
					// Same mapping as the top row, evaluated one band Height lower.
					uv.y =  Mathf.LerpUnclamped(1f-uvScale.y, 1, 1-height - splineOffsetProperties[s].Height);
					uv.y += uvYOffset;
					
					if(!DisbaleUVInsetY)
						uv.y = Mathf.LerpUnclamped(uvInset.y, (1f-uvInset.y), uv.y);
				}
                else
                    uv.y = splineOffsetProperties[s].NormalizeUvYInsetBottom;
                
				
				if(SpritesheetSprite.IsInUse)
				{
					// Only V is remapped here, because uv.x was already remapped for the top row.
					uv.y = 1f - Mathf.LerpUnclamped(SpritesheetSprite.MinY, SpritesheetSprite.MaxY, 1f-uv.y);
				}
				
				meshBuilder.UVs.Add(uv);
				
                normals.y = Mathf.LerpUnclamped(1f,1f-yScaleRatio,height + splineOffsetProperties[s].Height);
                
                // Small bias that separates this bottom row's value from the top row of the next
                // band, which would otherwise be equal.
                normals.y += 0.008f;
				
				meshBuilder.Normals.Add(normals);
				
                if (i > 0)
                {
                    // Vertices interleave top and bottom for each sample. With zOffset -1 and i 1,
                    // the quad uses top 0, bottom 1, top 2 and bottom 3, forming triangles (0,2,3)
                    // and (1,0,3).
                    int offset = zOffset + i * 2;
                    meshBuilder.AddTriangle(offset - 1, offset + 1, offset + 2, s);
                    meshBuilder.AddTriangle(offset, offset - 1, offset + 2, s);
                }
            }
            
            zOffset +=  ((numSegments+1) * 2);
            height += splineOffsetProperties[s].Height;
		}

        // Hands the collected vertices, UVs, normals and per-submesh triangles to bentMesh, which
        // SetupMesh already placed on the MeshFilter.
        meshBuilder.SetMesh(bentMesh);
    }
	
	/// <summary>
	/// Reads only the first band material; SetOutlineAlpha writes the same value to all of them.
	/// </summary>
	public float GetOutlineAlpha()
	{
		if(subMeshMaterials.Length == 0)
			return 0;
		else 
			return subMeshMaterials[0].GetFloat(ShaderProperyIDs._OutlineAlpha);
	}
	
	public void SetOutlineAlpha(float alpha)
	{
		for(int i = 0; i < subMeshMaterials.Length; i++)
			subMeshMaterials[i].SetFloat(ShaderProperyIDs._OutlineAlpha, alpha);
	}
	
	public void SetOutlineColor(Color color)
	{
		for(int i = 0; i < subMeshMaterials.Length; i++)
			subMeshMaterials[i].SetColor(ShaderProperyIDs._OutlineColor, color);
	}
	
	/// <summary>
	/// _OutlineSwitch and _FatOutlineSwitch together pick the outline style: this method sets 0/0,
	/// the locked style sets 1/0, and the fat style raises only _FatOutlineSwitch, keeping the
	/// current _OutlineSwitch.
	/// </summary>
	public void SwitchToOutline()
	{
		for(int i = 0; i < subMeshMaterials.Length; i++)
		{
			subMeshMaterials[i].SetFloat(ShaderProperyIDs._OutlineSwitch, 0);
			subMeshMaterials[i].SetFloat(ShaderProperyIDs._FatOutlineSwitch, 0);
		}
	}
	
	public void SwitchToFatOutline()
	{
		for(int i = 0; i < subMeshMaterials.Length; i++)
			subMeshMaterials[i].SetFloat(ShaderProperyIDs._FatOutlineSwitch, 1);
	}
	
	public void SwitchToLockedOutline()
	{
		for(int i = 0; i < subMeshMaterials.Length; i++)
		{
			subMeshMaterials[i].SetFloat(ShaderProperyIDs._OutlineSwitch, 1);
			subMeshMaterials[i].SetFloat(ShaderProperyIDs._FatOutlineSwitch, 0);
		}
	}
	
    /// <summary>
    /// Creates the generated mesh once, hidden and excluded from scene saving, and attaches it to
    /// the MeshFilter and any MeshCollider; the component lookups are cached on the first call.
    /// </summary>
    private void SetupMesh()
    {
        if (bentMesh == null)
        {
            bentMesh = new Mesh();
            bentMesh.name = "BentMesh";
            bentMesh.hideFlags = HideFlags.HideAndDontSave;
        }

        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
            meshCollider = GetComponent<MeshCollider>();
        }

        if (meshFilter.sharedMesh != bentMesh)
        {
             meshFilter.sharedMesh = bentMesh;
        }

        if (meshCollider != null)
        {
            meshCollider.sharedMesh = null;
            meshCollider.sharedMesh = bentMesh;
        }
    }
	
    private Mesh ReturnMeshReference()
    {
        return bentMesh;
    }
}
