/*
 * Simulates an interactive waterfall on the GPU. Each frame a pair of single-channel render
 * textures is ping-ponged through a placement shader, which reads the previous frame's texture
 * plus an array of rectangular colliders. The result is bound as the water mask on the waterfall
 * materials and on the nearby particle renderers. Collider slots are filled first by child rocks
 * under "Collider Rocks", normalized to 0..1 over the waterfall rectangle, and then by pointers,
 * whose screen positions are raycast against the MeshCollider to get a texture coordinate.
 * OnEnable must run Initialize before LoadStaticColliders and CreateWaterfall, because Initialize
 * finds the components, children, materials and textures the others use. Pointer tracking
 * subscribes to the shared InputManager while any pointer is held.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class WaterfallGPUInteractable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Scales both the per-frame pointer size adjuster in Update and the splash width computed in
    /// UpdateColliderPosition.
    /// </summary>
    const float FingerScaler = 1.5f; //don't ask magic number

    /// <summary>
    /// Inspector bundle of textures, colors and floats. SetWaterfallPropertiesInMaterials copies
    /// each field into every waterfall material, so edits show only after Initialize, DoValidation
    /// or CreateSeperateMaterials runs.
    /// </summary>
    [Serializable]
    public class WaterfallProperties
    {
        public Texture2D Background;
        public Texture2D Waterfall;
        public Color BackColor0 = new Color(0.173f, 0.137f, 0.212f, 1f);
        public Color BackColor1 = new Color(0.318f, 0.294f, 0.286f, 1f);
        public Color WaterColorTop = new Color(0.816f, 0.914f, 0.906f, 1f);
        public Color WaterColorBottom = new Color(0.376f, 0.514f, 0.506f, 1f);
        public float Repeats = 3;
        [UnityEngine.Range(0f, 3f)]
        public float AlphaCurve = 1f;
        [UnityEngine.Range(0f, 3f)]
        public float AlphaCurveTwo = 0.35f;
        public float WaterSprayAmount = 2f;
    }

    public WaterfallProperties waterfallProperties = new WaterfallProperties();

    /// <summary>
    /// World-space width and height of the waterfall. It is centered horizontally on the transform,
    /// and its top edge sits at transform.y with the body extending Size.y below.
    /// </summary>
    [SerializeField]
    private Vector2 Size = new Vector2(7f, 10f);
    /// <summary>
    /// Size of each ping-pong render texture, recomputed from Size at about one texel per 0.28
    /// units across and 0.2 units down, plus the offsets, then clamped to 2..256. For example, Size
    /// (7, 10) gives 7/0.28 = 25 and 10/0.2 = 50, matching these defaults.
    /// </summary>
    private int ResolutionX = 25;
    private int ResolutionY = 50;

    /// <summary>
    /// Multiplies the placement texel size sent to the waterfall materials; with ResolutionX 25 and
    /// NoiseDistanceX 1, _PlacementTexelSizeX is 0.04.
    /// </summary>
    [SerializeField]
    [Range(0f, 10f)]
    private float NoiseDistanceX = 1f;
    [SerializeField]
    [Range(0f, 10f)]
    private float NoiseDistanceY = 1f;
    /// <summary>
    /// Fraction of the height given to the top quad (submesh 0); the remaining height goes to the
    /// body quad (submesh 1).
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    private float AlphaSplit = 0.1f;
    [SerializeField]
    private int ResolutionXOffset = 0;
    [SerializeField]
    private int ResolutionYOffset = 0;
    [SerializeField]
    private Shader WaterShader;
    [SerializeField]
    private Shader WaterAlphaShader;
    [SerializeField]
    private Shader WaterPlacementShader;
    [SerializeField]
    private Shader WaterResetPlacementShader;
    /// <summary>
    /// Horizontal range sent to the placement shader as _LeftEdge and _RightEdge.
    /// </summary>
    [SerializeField]
    [MinMaxSlider(0f, 1f)]
    private Vector2 waterCoverage = new Vector2(0f, 1f);
    [SerializeField]
    private bool AutoPlaceEdges = false;
    [SerializeField]
    private bool AutoPlaceCloud = false;

    public GameObject fingerParticlesPrefab;                 // Finger particles
    public float magicParticleWidthFactor = 20;             // Container particle width (can't map it to waterfall width)

    /// <summary>
    /// World-space finger size. LoadStaticColliders divides it by Size to get pointerDimensions,
    /// and StartInteracting multiplies that by ScreenspaceSizeAdjuster.
    /// </summary>
    private float pointerSize = 0.8f;
    private float pointerJitter;
    private Vector2 pointerDimensions = Vector2.zero;

    private MeshFilter meshFilter;
    private MeshCollider meshCollider;

    /// <summary>
    /// One material per submesh. CreateSeperateMaterials puts the alpha shader at 0 and the water
    /// shader at 1, matching the top strip and the body built by AddWaterfallSegment.
    /// </summary>
    private Material[] waterFallMaterials;
    private float startX;
    private float xStep;
    /// <summary>
    /// Shared by the waterfall mesh and the collider mesh; each build clears it first. tmpUV and
    /// tmpPos are scratch values that carry over between corners inside the quad builders.
    /// </summary>
    private MeshBuilder meshBuilder = new MeshBuilder();
    private Vector2 tmpUV = Vector2.zero;
    private Vector3 tmpPos = Vector3.zero;
    private Vector2 placementStepUV = Vector2.one;
    private Matrix4x4 matrix = Matrix4x4.zero;
    private Mesh waterfallMesh;

    private Ray ray;
    private RaycastHit hit;
    private Mesh colliderMesh;
    private Vector2 relativeHit;
    /// <summary>
    /// Recomputed every Update from the waterfall's viewport depth; a depth of 10 gives 10 × 0.03 ×
    /// 1.5 = 0.45, so far-away waterfalls get larger relative pointer footprints.
    /// </summary>
    private float ScreenspaceSizeAdjuster = 1f;

    /// <summary>
    /// Index of the render texture holding the latest result; UpdateWaterTexture flips it between 0
    /// and 1.
    /// </summary>
    private int currentWaterTexture = 0;
    private RenderTexture[] waterTextures;
    private Mesh fullscreenMesh;
    private Material waterUpdateMat;
    private Material waterResetMat;
    private float animationPosition;
    private Renderer waveParticlesRenderer;
    private List<Renderer> fadeOutParticlesRenderers;
    private MaterialPropertyBlock block;
    private MaterialPropertyBlock particleBlock;

    //model data

    //0 = relative x
    //1 = relative y
    //2 = relative half width
    //3 = relative half height
    //4 = test pointer (will be updated within an update or something)
    //5 = test pointer 2
    private Vector4[] waterColliders = new Vector4[] {
        new Vector4(-1f, -1f, 0f, 0f),
        new Vector4(-1f, -1f, 0f, 0f),
        new Vector4(-1f, -1f, 0f, 0f),
        new Vector4(-1f, -1f, 0f, 0f),
        new Vector4(-2f, -2f, 0f, 0f),
        new Vector4(-2f, -2f, 0f, 0f),
    };
    /// <summary>
    /// Slots below numStaticColliders belong to rocks; the rest of the six go to pointers. An idle
    /// pointer slot is parked at (-2, -2).
    /// </summary>
    private int maxNumStaticColliders = 4;

    private GameObject[] colliderParticles;                           //hold and instatiate the particles so we don't have to preload them ourselves
    /// <summary>
    /// Per-slot caches filled by CreateColliderParticles, indexed like waterColliders.
    /// </summary>
    private Transform[] colliderParticlesT;
    private Transform[] colliderParticlesLeftEdgeT;
    private Transform[] colliderParticlesRightEdgeT;
    private ParticleSystem.ShapeModule[] colliderParticlesCloudParticleShapes;

    private int numStaticColliders = 0;
    private Dictionary<int, int> pointerToColliderIds; // pointer ID to collider index

    //--------------- Debugging ------------------ -
    [Space(20)]
    [Button(nameof(CreateSeperateMaterials), "Force Material Update")]
    public ButtonCallback createSeperateMaterials;

    [Space(10)]
    [Button(nameof(EnableShowBackground), "Debug Show Background")]
    public ButtonCallback enableShowBackground;

    [Button(nameof(EnableShowAlpha), "Debug Show Alpha")]
    public ButtonCallback enableShowAlpha;

    [Button(nameof(DisableShowBackground), "Hide Debug")]
    public ButtonCallback disableShowBackground;


    /// <summary>
    /// SHOW_BACKGROUND and SHOW_ALPHA are kept mutually exclusive across every material;
    /// DisableShowBackground clears both.
    /// </summary>
    public void EnableShowBackground()
    {
        for (int i = 0; i < waterFallMaterials.Length; i++)
        {
            waterFallMaterials[i].DisableKeyword("SHOW_ALPHA");
            waterFallMaterials[i].EnableKeyword("SHOW_BACKGROUND");
        }
    }

    public void EnableShowAlpha()
    {
        for (int i = 0; i < waterFallMaterials.Length; i++)
        {
            waterFallMaterials[i].DisableKeyword("SHOW_BACKGROUND");
            waterFallMaterials[i].EnableKeyword("SHOW_ALPHA");
        }
    }

    public void DisableShowBackground()
    {
        for (int i = 0; i < waterFallMaterials.Length; i++)
        {
            waterFallMaterials[i].DisableKeyword("SHOW_BACKGROUND");
            waterFallMaterials[i].DisableKeyword("SHOW_ALPHA");
        }
    }

    /// <summary>
    /// For example, three rocks leave 6 - 3 = 3 pointer slots; with fewer rocks, pointer slots
    /// start lower because StartInteracting searches from numStaticColliders.
    /// </summary>
    private int MaxNumPointers { get { return waterColliders.Length - numStaticColliders; } }
    private int NumPointers { get { return pointerToColliderIds.Count; } }
    private bool CanAddPointer { get { return NumPointers < MaxNumPointers; } }

    #region Mono
    /// <summary>
    /// The property blocks must exist before Initialize, which writes the waterfall bounds through
    /// them. CreateWaterfall needs the meshFilter found by Initialize.
    /// </summary>
    private void OnEnable()
    {
        block = new MaterialPropertyBlock();
        particleBlock = new MaterialPropertyBlock();

        Initialize();
        LoadStaticColliders();
        CreateWaterfall();
    }

    /// <summary>
    /// Resets both render textures again with the reset shader so the simulation starts from its
    /// initial state.
    /// </summary>
    private void Start()
    {
        PrefillWaterfall();
    }

    public void OnDisable()
    {
        // Held pointers are let go, so no input callback reaches a disabled waterfall.
        if (pointerToColliderIds != null && SingletonBehavior<InputManager>.Instance != null)
        {
            SingletonBehavior<InputManager>.Instance.OnPointerUp -= StopInteracting;
            // Keys are copied because StopInteracting removes entries from the dictionary while
            // this loop runs.
            foreach (int pointerId in new List<int>(pointerToColliderIds.Keys))
            {
                StopInteracting(pointerId);
            }
        }

        if (colliderParticles != null)
        {
            for (int i = 0; i < colliderParticles.Length; ++i)
            {
                if (colliderParticles[i] != null)
                {
                    // Stopped, not destroyed: Initialize makes them only once, and they go with
                    // the waterfall's hierarchy.
                    StopColliderParticles(i);
                }
            }
        }
    }

    /// <summary>
    /// Maps each rock into the 0..1 waterfall rectangle. With the transform at x 0 and Size.x 7,
    /// left is -3.5 and right is 3.5, so a rock at x 1.75 gets 0.75. Only the first
    /// maxNumStaticColliders rocks are used, and the "Collider Rocks" child must exist.
    /// </summary>
    private void LoadStaticColliders()
    {
        var colliders = transform.Find("Collider Rocks").GetComponentsInChildren<WaterfallCollider>(false);
        numStaticColliders = Mathf.Min(colliders.Length, maxNumStaticColliders);
        float left = transform.position.x - Size.x * 0.5f;
        float right = left + Size.x;
        float bottom = transform.position.y - Size.y;
        float top = bottom + Size.y;
        for (int i = 0; i < numStaticColliders; ++i)
        {
            waterColliders[i].x = Mathf.InverseLerp(left, right, colliders[i].transform.position.x + colliders[i].PositionOffset.x);
            waterColliders[i].y = Mathf.InverseLerp(bottom, top, colliders[i].transform.position.y + colliders[i].PositionOffset.y);
            waterColliders[i].y = GetAdjustedYForWaterAcceleration(waterColliders[i].y);
            // Works out to rock width divided by Size.y; a 1.4-wide rock on a 7 × 10 waterfall
            // gets 1.4/7/(10/7) = 0.14.
            waterColliders[i].z = colliders[i].Size.x / Size.x / (Size.y / Size.x); // adjust width by the x:y ratio so that the size doesn't change depending on static/dynamic
            waterColliders[i].w = colliders[i].Size.y / Size.y;
        }

        pointerDimensions.x = pointerSize / Size.x;
        pointerDimensions.y = pointerSize / Size.y;
        // Created after numStaticColliders is known, so the capacity equals the number of pointer
        // slots.
        pointerToColliderIds = new Dictionary<int, int>(MaxNumPointers);
    }

    /// <summary>
    /// Spawns one stopped splash prefab for every collider slot, rocks included, and caches its
    /// edge transforms and cloud shape module. This runs inside Initialize before the renderer
    /// scan, so splashes parented under "Visuals Effects" also receive the bounds and the water
    /// mask. The prefab must have a "Cloud Particles" child with a ParticleSystem; the edge
    /// children may be missing.
    /// </summary>
    public void CreateColliderParticles()
    {
        int colliderCount = waterColliders.Length;
        colliderParticles = new GameObject[colliderCount];

        Transform visualEffects = transform.Find("Visuals Effects");
        for (int i = 0; i < colliderCount; ++i)
        {
            colliderParticles[i] = Instantiate(fingerParticlesPrefab, transform);
            colliderParticles[i].name = fingerParticlesPrefab.name + " " + i;

            if (visualEffects != null)
            {
                colliderParticles[i].transform.SetParent(visualEffects);
            }

            StopColliderParticles(i);
        }


        colliderParticlesT = new Transform[colliderCount];
        colliderParticlesLeftEdgeT = new Transform[colliderCount];
        colliderParticlesRightEdgeT = new Transform[colliderCount];
        colliderParticlesCloudParticleShapes = new ParticleSystem.ShapeModule[colliderCount];
        for (int i = 0; i < colliderCount; ++i)
        {
            colliderParticlesT[i] = colliderParticles[i].transform;
            colliderParticlesLeftEdgeT[i] = colliderParticles[i].transform.Find("Left Edge");
            colliderParticlesRightEdgeT[i] = colliderParticles[i].transform.Find("Right Edge");
            colliderParticlesCloudParticleShapes[i] = colliderParticles[i].transform.Find("Cloud Particles").GetComponent<ParticleSystem>().shape;
        }
    }

    /// <summary>
    /// The inner expression reduces to 2^(-10(1 - y)), and the result is blended 30% toward it. For
    /// y 0.5: 2^-5 = 0.03125, so 0.5 + (0.03125 - 0.5) × 0.3 ≈ 0.359. y 1 stays 1 and y 0 becomes
    /// about 0.0003, so mid values are pulled down most.
    /// </summary>
    private float GetAdjustedYForWaterAcceleration(float y, float accelerationFactor = 0.3f)
    {
        return Mathf.Lerp(y, 1f - (-Mathf.Pow(2, -10f * (1f - y)) + 1), accelerationFactor);
    }

    /// <summary>
    /// Public entry point that re-runs the full rebuild; OnValidate is empty, so inspector edits
    /// apply only through this call.
    /// </summary>
    public void ForceUpdate()
    {
        DoValidation();
    }

    private void OnValidate()
    {
    }

    /// <summary>
    /// Recreates the property blocks, re-derives resolution, pushes placement uniforms, rebuilds
    /// the collider quad and assigns it to the MeshCollider, rebuilds the waterfall mesh, then
    /// reapplies properties and placement texel sizes. If no material exists, it stops after
    /// Initialize.
    /// </summary>
    private void DoValidation()
    {
        block = new MaterialPropertyBlock();
        particleBlock = new MaterialPropertyBlock();

        Initialize();

        if (waterFallMaterials == null || waterFallMaterials.Length == 0 || waterFallMaterials[0] == null)
        {
            return;
        }

        ResolutionX = Mathf.RoundToInt(Size.x * (1f / 0.28f));
        ResolutionY = Mathf.RoundToInt(Size.y * (1f / 0.2f));

        ResolutionX += ResolutionXOffset;
        ResolutionY += ResolutionYOffset;

        ResolutionX = Mathf.Clamp(ResolutionX, 2, 256);
        ResolutionY = Mathf.Clamp(ResolutionY, 2, 256);

        UpdateWaterPlacementMaterialUniforms();

        UpdateColliderSize();

        UpdateMeshBuilderCapacity();

        if (waterfallMesh != null)
        {
            // The previous mesh is emptied because CreateWaterfall always assigns a fresh Mesh.
            waterfallMesh.Clear();
        }

        CreateWaterfall();

        SetWaterfallPropertiesInMaterials();

        for (int i = 0; i < waterFallMaterials.Length; i++)
        {
            waterFallMaterials[i].SetFloat(ShaderProperyIDs._PlacementTexelSizeX, 1f / ResolutionX * NoiseDistanceX);
            waterFallMaterials[i].SetFloat(ShaderProperyIDs._PlacementTexelSizeY, 1f / ResolutionY * NoiseDistanceY);
        }
    }

    /// <summary>
    /// Frees the GPU memory of both ping-pong textures and destroys them; each is checked on its
    /// own, so a missing one does not block the other.
    /// </summary>
    private void OnDestroy()
    {
        if (waterTextures != null)
        {
            if (waterTextures[0])
            {
                waterTextures[0].Release();
                DestroyImmediate(waterTextures[0]);
            }

            if (waterTextures[1])
            {
                waterTextures[1].Release();
                DestroyImmediate(waterTextures[1]);
            }

            waterTextures = null;
        }
    }
    #endregion

    #region Input
    /// <summary>
    /// A press that begins on the waterfall is released through OnPointerUp, so no global handler
    /// is added here.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        StartInteracting(eventData.pointerId, eventData.position);
    }

    /// <summary>
    /// Handles a held finger dragged onto the waterfall from elsewhere.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (SingletonBehavior<InputManager>.Instance.IsPointerPressed(eventData.pointerId) && StartInteracting(eventData.pointerId, eventData.position))
        {
            // The release may happen off the waterfall, so the global pointer-up event is used to
            // end it. That handler removes itself once no pointer is held.
            SingletonBehavior<InputManager>.Instance.OnPointerUp += StopInteracting;
        }
    }

    /// <summary>
    /// Returns false when input is locked, all pointer slots are taken, or the pointer is already
    /// tracked. Otherwise it claims the lowest free slot at or above numStaticColliders; with two
    /// rocks and pointers in slots 2 and 3, a new pointer gets 4.
    /// </summary>
    private bool StartInteracting(int pointerId, Vector2 position)
    {
        if (SingletonBehavior<GameController>.Instance != null && SingletonBehavior<GameController>.Instance.LockInput)
        {
            return false;
        }

        if (!CanAddPointer || pointerToColliderIds.ContainsKey(pointerId))
        {
            return false;
        }

        // First available collider
        int colliderIndex = numStaticColliders;
        while (pointerToColliderIds.ContainsValue(colliderIndex))
        {
            colliderIndex++;
            if (colliderIndex >= waterColliders.Length)
            {
                return false;
            }
        }

        // Checked before the mapping is added, so only the first held pointer subscribes to drag
        // updates.
        if (NumPointers == 0)
        {
            SingletonBehavior<InputManager>.Instance.OnPointer += OnPointer;
        }

        pointerToColliderIds[pointerId] = colliderIndex;
        UpdateColliderPosition(colliderIndex, position);
        waterColliders[colliderIndex].z = pointerDimensions.x * ScreenspaceSizeAdjuster;
        waterColliders[colliderIndex].w = pointerDimensions.y * ScreenspaceSizeAdjuster;

        Platform.Android.RumbleController.StartRumble(Platform.RumblePattern.Waterfall, pointerId);

        return true;
    }

    /// <summary>
    /// Moves only pointers this waterfall tracks, offsetting x by a random amount within
    /// ±pointerJitter screen pixels.
    /// </summary>
    private void OnPointer(PointerData pointerData)
    {
        if (SingletonBehavior<GameController>.Instance != null && SingletonBehavior<GameController>.Instance.LockInput)
        {
            return;
        }

        int colliderIndex;
        if (pointerToColliderIds.TryGetValue(pointerData.id, out colliderIndex))
        {
            Vector2 position = pointerData.position;
            position.x += UnityEngine.Random.Range(-pointerJitter, pointerJitter);
            UpdateColliderPosition(colliderIndex, position);
        }
    }

    /// <summary>
    /// The raycast's texture coordinate is the relative hit position, in the same 0..1 space that
    /// LoadStaticColliders uses for rocks. A miss parks the slot at (-2, -2) and stops its splash.
    /// The splash sits 0.1 less in z than the waterfall.
    /// </summary>
    private void UpdateColliderPosition(int colliderIndex, Vector2 screenPosition)
    {
        if (waterUpdateMat == null)
        {
            return;
        }

        ray = Camera.main.ScreenPointToRay(screenPosition);
        if (meshCollider.Raycast(ray, out hit, 1000f))
        {
            relativeHit = hit.textureCoord;
            waterColliders[colliderIndex].x = relativeHit.x;
            waterColliders[colliderIndex].y = GetAdjustedYForWaterAcceleration(relativeHit.y);

            colliderParticlesT[colliderIndex].position = MainCamera.Instance.ScreenToWorldPoint(screenPosition, transform.position.z - 0.1f);

            // Sized only when the splash is not already playing, so the layout is fixed for the
            // length of one contact. A viewport depth of 10 gives 10 × 1.5 × 20 = 300, putting the
            // edges at ±150 and the cloud radius at 150.
            if (!IsColliderParticleEnabled(colliderIndex))
            {
                // Adjust splash particles to match container size
                float width = Camera.main.WorldToViewportPoint(transform.position).z * FingerScaler * magicParticleWidthFactor;

                if (colliderParticlesLeftEdgeT[colliderIndex] != null)
                {
                    tmpPos = colliderParticlesLeftEdgeT[colliderIndex].localPosition;
                    tmpPos.x = -width / 2;
                    colliderParticlesLeftEdgeT[colliderIndex].localPosition = tmpPos;
                }

                if (colliderParticlesRightEdgeT[colliderIndex] != null)
                {
                    tmpPos = colliderParticlesRightEdgeT[colliderIndex].localPosition;
                    tmpPos.x = width / 2;
                    colliderParticlesRightEdgeT[colliderIndex].localPosition = tmpPos;
                }

                // Writes through the cached ShapeModule, which applies the value to its particle
                // system.
                colliderParticlesCloudParticleShapes[colliderIndex].radius = width * 0.5f;

                StartColliderParticles(colliderIndex);
            }
        }
        else
        {
            waterColliders[colliderIndex].x = -2;
            waterColliders[colliderIndex].y = -2;

            StopColliderParticles(colliderIndex);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopInteracting(eventData.pointerId);
    }

    /// <summary>
    /// Exit while hovering without a press does nothing; a held pointer leaving stops, and
    /// OnPointerEnter restarts it if it comes back.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (SingletonBehavior<InputManager>.Instance.IsPointerPressed(eventData.pointerId))
        {
            StopInteracting(eventData.pointerId);
        }
    }

    /// <summary>
    /// Handler for the global pointer-up subscribed in OnPointerEnter.
    /// </summary>
    private void StopInteracting(PointerData pointerData)
    {
        StopInteracting(pointerData.id);
        // Kept until no pointer is held, so another finger's release does not drop a dragged-in one.
        if (NumPointers == 0)
        {
            SingletonBehavior<InputManager>.Instance.OnPointerUp -= StopInteracting;
        }
    }

    /// <summary>
    /// Does nothing for untracked pointers, so a release reported both by OnPointerUp and by the
    /// global event is handled once. Removing the last pointer drops the drag subscription added in
    /// StartInteracting.
    /// </summary>
    private void StopInteracting(int pointerId)
    {
        int colliderIndex;
        if (pointerToColliderIds.TryGetValue(pointerId, out colliderIndex))
        {
            pointerToColliderIds.Remove(pointerId);
            if (NumPointers == 0)
            {
                SingletonBehavior<InputManager>.Instance.OnPointer -= OnPointer;
            }

            waterColliders[colliderIndex].x = -2;
            waterColliders[colliderIndex].y = -2;

            StopColliderParticles(colliderIndex);
            Platform.Android.RumbleController.StopRumble(pointerId);
        }
    }
    #endregion
    #region Runtime
    /// <summary>
    /// The adjuster is computed before the texture step, so pointers started this frame already use
    /// it.
    /// </summary>
    private void Update()
    {
        ScreenspaceSizeAdjuster = Camera.main.WorldToViewportPoint(transform.position).z * 0.03f * FingerScaler;
        UpdateWaterTexture();
    }

    /// <summary>
    /// Uploads colliders, binds the current texture as input, flips the index and blits into the
    /// other texture, so the shader always reads the previous frame. The result is then bound on
    /// the materials and the particle blocks. Does nothing until Initialize has created
    /// waterUpdateMat.
    /// </summary>
    private void UpdateWaterTexture()
    {
        if (waterUpdateMat == null)
        {
            return;
        }

        UpdateWaterfallColliders();

        waterUpdateMat.SetTexture(ShaderProperyIDs._MainTex, waterTextures[currentWaterTexture]);

        currentWaterTexture = 1 - currentWaterTexture;

        waterTextures[currentWaterTexture].DiscardContents();
        Graphics.Blit(null, waterTextures[currentWaterTexture], waterUpdateMat, 0);

        // The source texture's contents are discarded after the blit has consumed them.
        waterTextures[1 - currentWaterTexture].DiscardContents();

        for (int i = 0; i < waterFallMaterials.Length; i++)
        {
            if (waterFallMaterials[i] == null)
            {
                continue;
            }
            waterFallMaterials[i].SetTexture(ShaderProperyIDs._MainTex, waterTextures[currentWaterTexture]);
        }

        waveParticlesRenderer.GetPropertyBlock(block);
        block.SetTexture(ShaderProperyIDs._WaterMask, waterTextures[currentWaterTexture]);
        waveParticlesRenderer.SetPropertyBlock(block);

        for (int i = 0; i < fadeOutParticlesRenderers.Count; i++)
        {
            fadeOutParticlesRenderers[i].GetPropertyBlock(particleBlock);
            particleBlock.SetTexture(ShaderProperyIDs._WaterMask, waterTextures[currentWaterTexture]);
            fadeOutParticlesRenderers[i].SetPropertyBlock(particleBlock);
        }

        // Advances per frame, not per second: ResolutionY 50 adds 0.04, so the phase wraps every
        // 25 frames.
        animationPosition += 1f / ResolutionY * 2f;
        animationPosition %= 1f;
        for (int i = 0; i < waterFallMaterials.Length; i++)
        {
            if (waterFallMaterials[i] == null)
            {
                continue;
            }
            waterFallMaterials[i].SetFloat(ShaderProperyIDs._Phase, animationPosition);
        }
    }

    /// <summary>
    /// Replaces the renderer's materials with fresh ones from the two shaders. If creation throws,
    /// the exception is logged and the failed slot stays null; SetWaterfallPropertiesInMaterials
    /// and UpdateWaterTexture skip null entries.
    /// </summary>
    public void CreateSeperateMaterials()
    {
        CreateWaterfall();
        Material[] newWaterMaterials = new Material[2];
        try
        {
            newWaterMaterials[0] = new Material(WaterAlphaShader);
            newWaterMaterials[1] = new Material(WaterShader);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

        gameObject.GetComponent<MeshRenderer>().sharedMaterials = newWaterMaterials;
        waterFallMaterials = newWaterMaterials;

        SetWaterfallPropertiesInMaterials();
    }

    /// <summary>
    /// Sends the whole slot array, rocks and parked pointers alike, to the placement shader.
    /// </summary>
    private void UpdateWaterfallColliders()
    {
        waterUpdateMat.SetVectorArray(ShaderProperyIDs._Colliders, waterColliders);
    }

    private void SetWaterfallPropertiesInMaterials()
    {
        for (int i = 0; i < waterFallMaterials.Length; i++)
        {
            if (waterFallMaterials[i] == null)
            {
                continue;
            }

            waterFallMaterials[i].SetTexture(ShaderProperyIDs._BackgroundTex, waterfallProperties.Background);
            waterFallMaterials[i].SetTexture(ShaderProperyIDs._WaterTex, waterfallProperties.Waterfall);
            waterFallMaterials[i].SetColor(ShaderProperyIDs._BgColor0, waterfallProperties.BackColor0);
            waterFallMaterials[i].SetColor(ShaderProperyIDs._BgColor1, waterfallProperties.BackColor1);
            waterFallMaterials[i].SetColor(ShaderProperyIDs._WaterColorTop, waterfallProperties.WaterColorTop);
            waterFallMaterials[i].SetColor(ShaderProperyIDs._WaterColorBottom, waterfallProperties.WaterColorBottom);
            waterFallMaterials[i].SetFloat(ShaderProperyIDs._Repeats, waterfallProperties.Repeats);
            waterFallMaterials[i].SetFloat(ShaderProperyIDs._AlphaCurve, waterfallProperties.AlphaCurve);
            waterFallMaterials[i].SetFloat(ShaderProperyIDs._AlphaCurveTwo, waterfallProperties.AlphaCurveTwo);
            waterFallMaterials[i].SetFloat(ShaderProperyIDs._WaterSprayAmount, waterfallProperties.WaterSprayAmount);
        }
    }

    /// <summary>
    /// Derives texel sizes from the resolution; _FlowingWaterHeight sits one texel below the top,
    /// so ResolutionY 50 gives 0.98.
    /// </summary>
    private void UpdateWaterPlacementMaterialUniforms()
    {
        if (waterUpdateMat == null)
        {
            return;
        }

        Vector2 texelSizeUV = new Vector2(1f / ResolutionX, 1f / ResolutionY);

        waterUpdateMat.SetFloat(ShaderProperyIDs._FlowingWaterHeight, 1f - texelSizeUV.y);
        waterUpdateMat.SetFloat(ShaderProperyIDs._TexelSizeX, texelSizeUV.x);
        waterUpdateMat.SetFloat(ShaderProperyIDs._TexelSizeY, texelSizeUV.y);
        waterUpdateMat.SetFloat(ShaderProperyIDs._LeftEdge, waterCoverage.x);
        waterUpdateMat.SetFloat(ShaderProperyIDs._RightEdge, waterCoverage.y);
        waterUpdateMat.SetFloat(ShaderProperyIDs._AspectRatio, 1f);

        UpdateWaterfallColliders();
    }

    /// <summary>
    /// Skipped entirely for objects without a parent. Resolution is recomputed on every call, but
    /// the setup below runs once, since meshFilter is set on the first pass. It requires "Visuals
    /// Main/Waves" and "Visuals Effects" children.
    /// </summary>
    private void Initialize()
    {
        if (transform.parent == null)
        {
            return;
        }

        ResolutionX = Mathf.RoundToInt(Size.x * (1f / 0.28f));
        ResolutionY = Mathf.RoundToInt(Size.y * (1f / 0.2f));

        ResolutionX += ResolutionXOffset;
        ResolutionY += ResolutionYOffset;

        ResolutionX = Mathf.Clamp(ResolutionX, 2, 256);
        ResolutionY = Mathf.Clamp(ResolutionY, 2, 256);

        if (meshFilter != null)
        {
            return;
        }

        meshFilter = gameObject.GetComponent<MeshFilter>();
        meshCollider = gameObject.GetComponent<MeshCollider>();

        if (Application.isPlaying)
        {
            CreateColliderParticles();
        }

        Transform visualEffects = transform.Find("Visuals Effects");

        fadeOutParticlesRenderers = new List<Renderer>();

        waveParticlesRenderer = transform.Find("Visuals Main").Find("Waves").GetComponent<ParticleSystemRenderer>();

        Renderer[] renderers = visualEffects.GetComponentsInChildren<ParticleSystemRenderer>(true);

        for (int i = 0; i < renderers.Length; ++i)
        {
            fadeOutParticlesRenderers.Add(renderers[i]);
        }

        //particles within visual effects, as children of visual effects
        for (int i = 0; i < visualEffects.childCount; ++i)
        {
            Renderer[] childRenderers = visualEffects.GetChild(i).GetComponentsInChildren<ParticleSystemRenderer>(true);

            for (int j = 0; j < childRenderers.Length; ++j)
            {
                fadeOutParticlesRenderers.Add(childRenderers[j]);
            }
        }

        // Accessing materials gives this renderer its own material copies, so the values set here
        // stay off the shared assets.
        waterFallMaterials = gameObject.GetComponent<MeshRenderer>().materials;

        Vector3 position = transform.position;
        // Packed as left, right, top, bottom in world space; a transform at (0, 5) with Size 7 ×
        // 10 gives (-3.5, 3.5, 5, -5).
        Vector4 bounds = new Vector4((Size.x * -0.5f) + position.x, (Size.x * 0.5f) + position.x, position.y, position.y - Size.y);
        waveParticlesRenderer.GetPropertyBlock(block);
        block.SetVector(ShaderProperyIDs._WaterfallBounds, bounds);
        waveParticlesRenderer.SetPropertyBlock(block);

        for (int i = 0; i < fadeOutParticlesRenderers.Count; i++)
        {
            particleBlock = new MaterialPropertyBlock();
            fadeOutParticlesRenderers[i].GetPropertyBlock(particleBlock);
            particleBlock.SetVector(ShaderProperyIDs._WaterfallBounds, bounds);
            fadeOutParticlesRenderers[i].SetPropertyBlock(particleBlock);
        }

        UpdateMeshBuilderCapacity();

        colliderMesh = new Mesh();

        waterUpdateMat = new Material(WaterPlacementShader);
        waterResetMat = new Material(WaterResetPlacementShader);

        // Textures need waterResetMat and waterFallMaterials, and both must exist before the
        // uniforms and the first texture update below.
        ConfigureWaterfallTextures();
        SetFullscreenMesh();

        UpdateWaterPlacementMaterialUniforms();

        SetWaterfallPropertiesInMaterials();

        UpdateWaterTexture();

        // Sizes the box collider to the waterfall rectangle, centered half the height below the
        // origin.
        Transform blockHide = transform.Find("Spline/Block & Hide Collider");

        if (blockHide != null)
        {
            BoxCollider invisibleWall = blockHide.GetComponent<BoxCollider>();
            invisibleWall.center = new Vector3(0, -Size.y / 2);
            invisibleWall.size = new Vector3(Size.x, Size.y, 0.05f);
        }
    }

    /// <summary>
    /// Single-channel textures without mips, clamped at the edges. Both are filled with the reset
    /// shader before first use.
    /// </summary>
    private void ConfigureWaterfallTextures()
    {
        waterTextures = new RenderTexture[2];
        for (int i = 0; i < 2; i++)
        {
            waterTextures[i] = new RenderTexture(ResolutionX, ResolutionY, 0, RenderTextureFormat.R8);
            waterTextures[i].autoGenerateMips = false;
            waterTextures[i].wrapMode = TextureWrapMode.Clamp;
            waterTextures[i].Create();
        }

        for (int i = 0; i < waterFallMaterials.Length; i++)
        {
            if (waterFallMaterials[i] == null)
            {
                continue;
            }
            waterFallMaterials[i].SetFloat(ShaderProperyIDs._PlacementTexelSizeX, 1f / ResolutionX * NoiseDistanceX);
            waterFallMaterials[i].SetFloat(ShaderProperyIDs._PlacementTexelSizeY, 1f / ResolutionY * NoiseDistanceY);
        }

        PrefillWaterfall();
    }

    /// <summary>
    /// A quad covering -1..1 with UVs 0..1, built from two triangles; uploading with true drops the
    /// CPU copy, so the mesh stops being readable.
    /// </summary>
    private void SetFullscreenMesh()
    {
        fullscreenMesh = new Mesh();
        fullscreenMesh.vertices = new Vector3[]{new Vector3(-1, -1, 0), new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, -1, 0)};
        fullscreenMesh.uv = new Vector2[]{new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0)};
        fullscreenMesh.SetIndices(new int[]{0,1,2,0,2,3}, MeshTopology.Triangles, 0);
        fullscreenMesh.UploadMeshData(true);
    }

    /// <summary>
    /// Builds one UV-only quad matching the waterfall rectangle, with UV (0,1) at the top left, so
    /// a raycast texture coordinate equals the relative position. Does nothing until Initialize
    /// creates colliderMesh.
    /// </summary>
    private void UpdateColliderSize()
    {
        if (colliderMesh == null)
        {
            return;
        }

        meshBuilder.Clear();
        meshBuilder.GrowIfNeededVertices(4);
        meshBuilder.GrowIfNeededSingleIndices(6);

        GenerateCollider((Size.x * -0.5f), Size.x, Size.y);
        meshBuilder.SetMesh(colliderMesh, MeshTopology.Triangles);
        meshCollider.sharedMesh = colliderMesh;
    }

    private void UpdateMeshBuilderCapacity()
    {
        int numVertices = 6;
        int maxNumIndices = 6;

        meshBuilder.GrowIfNeededVertices(numVertices);
        meshBuilder.GrowIfNeededUVs(numVertices);
        meshBuilder.GrowIfNeededUVs2(numVertices);
        meshBuilder.GrowIfNeededSingleIndices(maxNumIndices);
    }

    /// <summary>
    /// Both sides of the ping-pong pair are reset, so either one can be the first input.
    /// </summary>
    private void PrefillWaterfall()
    {
        waterTextures[0].DiscardContents();
        Graphics.Blit(null, waterTextures[0], waterResetMat, 0);

        waterTextures[1].DiscardContents();
        Graphics.Blit(null, waterTextures[1], waterResetMat, 0);
    }

    /// <summary>
    /// Builds the two-submesh waterfall from one full-width segment and assigns it to the
    /// MeshFilter. Bounds are recalculated before the upload drops the CPU copy.
    /// </summary>
    private void CreateWaterfall()
    {
        meshBuilder.Clear();
        meshBuilder.SetSubmeshCount(2);

        startX = Size.x * -0.5f;
        xStep = Size.x;
        placementStepUV.x = (1f / ResolutionX);
        placementStepUV.y = (1f / ResolutionY);

        AddWaterfallSegment(0);

        waterfallMesh = new Mesh();
        meshBuilder.SetMesh(waterfallMesh, MeshTopology.Triangles);
        waterfallMesh.RecalculateBounds();
        waterfallMesh.UploadMeshData(true);

        meshFilter.sharedMesh = waterfallMesh;
    }

    /// <summary>
    /// With Size.y 10 and AlphaSplit 0.1, the top quad spans y 0 to -1 with UV y 0.995 to 0.895,
    /// and the body spans -1 to -10 with UV y 0.895 to 0. ResolutionX 25 gives UV2 x = 0.5/26 ≈
    /// 0.019.
    /// </summary>
    private void AddWaterfallSegment(int index)
    {
        float i = index;

        AddWaterfallQuad(startX + i * xStep, xStep, 0, Size.y * AlphaSplit, (0.5f + i) / (ResolutionX + 1), placementStepUV.x * i, 0.995f, 0.995f - AlphaSplit, 0);
        AddWaterfallQuad(startX + i * xStep, xStep, -Size.y * AlphaSplit, Size.y * (1f - AlphaSplit), (0.5f + i) / (ResolutionX + 1), placementStepUV.x * i, 0.995f - AlphaSplit, 0, 1);
    }

    /// <summary>
    /// Emits corners clockwise from the top left, moving down by height from yStart. UV x runs 0 to
    /// 1 and UV2 keeps a constant x with the same y. Triangles (0,1,3) and (3,1,2) share the
    /// diagonal from top right to bottom left.
    /// </summary>
    private void AddWaterfallQuad(float xStart, float width, float yStart, float height, float uvX, float innterpolatedUvX,
        float uvTop = 1, float uvBottom = 0, int submeshIndex = 0)
    {
        // Top left
        tmpUV.x = 0;
        tmpUV.y = uvTop;
        meshBuilder.UVs.Add(tmpUV);

        tmpUV.x = uvX;
        meshBuilder.UVs2.Add(tmpUV);

        tmpPos.x = xStart;
        tmpPos.y = yStart;
        meshBuilder.Vertices.Add(tmpPos);

        // Top right
        tmpUV.x = 1;
        meshBuilder.UVs.Add(tmpUV);

        tmpUV.x = uvX;
        meshBuilder.UVs2.Add(tmpUV);

        tmpPos.x += width;
        meshBuilder.Vertices.Add(tmpPos);

        // Bottom right
        tmpUV.x = 1;
        tmpUV.y = uvBottom;
        meshBuilder.UVs.Add(tmpUV);

        tmpUV.x = uvX;
        meshBuilder.UVs2.Add(tmpUV);

        tmpPos.y -= height;
        meshBuilder.Vertices.Add(tmpPos);

        // Bottom left
        tmpUV.x = 0;
        meshBuilder.UVs.Add(tmpUV);

        tmpUV.x = uvX;
        meshBuilder.UVs2.Add(tmpUV);

        tmpPos.x -= width;
        meshBuilder.Vertices.Add(tmpPos);

        int vertexIndex = meshBuilder.Vertices.Count - 4;
        meshBuilder.AddTriangle(vertexIndex, vertexIndex + 1, vertexIndex + 3, submeshIndex);
        meshBuilder.AddTriangle(vertexIndex + 3, vertexIndex + 1, vertexIndex + 2, submeshIndex);
    }

    /// <summary>
    /// Uses the same corner order as AddWaterfallQuad, from y 0 down to -height, with full 0..1
    /// UVs, no UV2 and the default submesh.
    /// </summary>
    private void GenerateCollider(float xStart, float width, float height)
    {
        // Top left
        tmpUV.x = 0;
        tmpUV.y = 1;
        meshBuilder.UVs.Add(tmpUV);

        tmpPos.x = xStart;
        tmpPos.y = 0;
        meshBuilder.Vertices.Add(tmpPos);

        // Top right
        tmpUV.x = 1;
        meshBuilder.UVs.Add(tmpUV);

        tmpPos.x += width;
        meshBuilder.Vertices.Add(tmpPos);

        // Bottom right
        tmpUV.x = 1;
        tmpUV.y = 0;
        meshBuilder.UVs.Add(tmpUV);

        tmpPos.y -= height;
        meshBuilder.Vertices.Add(tmpPos);

        // Bottom left
        tmpUV.x = 0;
        meshBuilder.UVs.Add(tmpUV);

        tmpPos.x -= width;
        meshBuilder.Vertices.Add(tmpPos);

        int vertexIndex = meshBuilder.Vertices.Count - 4;
        meshBuilder.AddTriangle(vertexIndex, vertexIndex + 1, vertexIndex + 3);
        meshBuilder.AddTriangle(vertexIndex + 3, vertexIndex + 1, vertexIndex + 2);
    }
    #endregion

    #region Colliders
    /// <summary>
    /// Checks only the first ParticleSystem found in the splash hierarchy.
    /// </summary>
    private bool IsColliderParticleEnabled(int index)
    {
        ParticleSystem colliderParticle = colliderParticles[index].GetComponentInChildren<ParticleSystem>();
        if (colliderParticle != null)
        {
            return colliderParticle.isPlaying;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Every system stops emitting, but only "Cloud Particles" is also cleared; the others keep
    /// their live particles until those expire.
    /// </summary>
    private void StopColliderParticles(int index)
    {
        ParticleSystem[] particleSystems = colliderParticles[index].GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; ++i)
        {
            particleSystems[i].Stop();
            if (particleSystems[i].gameObject.name == "Cloud Particles")
            {
                particleSystems[i].Clear();
            }
        }

        DynamicSound dynamicSound = colliderParticles[index].GetComponentInChildren<DynamicSound>();
        if (dynamicSound != null)
        {
            dynamicSound.Stop();
        }
    }

    private void StartColliderParticles(int index)
    {
        ParticleSystem[] particleSystems = colliderParticles[index].GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleSystems.Length; ++i)
        {
            particleSystems[i].Play();
        }

        DynamicSound dynamicSound = colliderParticles[index].GetComponentInChildren<DynamicSound>();
        if (dynamicSound != null)
        {
            dynamicSound.PlayFull();
        }
    }
    #endregion Colliders
}
