/*
 * Holds cached integer IDs for shader property names, each obtained once from Shader.PropertyToID.
 * Callers that set or read material and global shader values can then pass an int instead of a
 * string. Every field is static readonly and filled by the class's static initialization, which
 * runs no later than the first access to any field.
 */
using UnityEngine;

public static class ShaderProperyIDs {

    /// <summary>
    /// An ID stays fixed for its name for the whole run but may differ between runs. These values
    /// must not be saved to disk or hard-coded elsewhere.
    /// </summary>
    public static readonly int _MainTex = Shader.PropertyToID("_MainTex");
    public static readonly int _NoiseTex = Shader.PropertyToID("_NoiseTex");
    public static readonly int _Alpha = Shader.PropertyToID("_Alpha");

    /// <summary>
    /// The ID depends only on the name string, not on any shader, so one field serves every
    /// material, MaterialPropertyBlock and global property that uses that name.
    /// </summary>
    public static readonly int _Color = Shader.PropertyToID("_Color");
    public static readonly int _FrontColor = Shader.PropertyToID("_FrontColor");
    public static readonly int _BackColor = Shader.PropertyToID("_BackColor");

    /// <summary>
    /// The value type is decided by the shader and by the setter called, not here; the same int
    /// works with SetFloat, SetVector, SetColor or SetTexture.
    /// </summary>
    public static readonly int _Phase = Shader.PropertyToID("_Phase");
    public static readonly int _Wave = Shader.PropertyToID("_Wave");
    public static readonly int _OffsetDistance = Shader.PropertyToID("_OffsetDistance");
    public static readonly int _BaseOffset = Shader.PropertyToID("_BaseOffset");
    public static readonly int _OffsetFrequency = Shader.PropertyToID("_OffsetFrequency");

    public static readonly int _Outline = Shader.PropertyToID("_Outline");
    public static readonly int _OutlineColor = Shader.PropertyToID("_OutlineColor");

    /// <summary>
    /// Names are case-sensitive and must match the shader's property exactly; _Color1 and _color1
    /// would give two different IDs.
    /// </summary>
    public static readonly int _Color1 = Shader.PropertyToID("_Color1");
    public static readonly int _Color2 = Shader.PropertyToID("_Color2");
    public static readonly int _Color3 = Shader.PropertyToID("_Color3");

    public static readonly int _Subtraction = Shader.PropertyToID("_Subtraction");

    public static readonly int _OutlineAlpha = Shader.PropertyToID("_OutlineAlpha");

    public static readonly int _OutlineSwitch = Shader.PropertyToID("_OutlineSwitch");
    public static readonly int _FatOutlineSwitch = Shader.PropertyToID("_FatOutlineSwitch");

    public static readonly int _LineWeightAnimation = Shader.PropertyToID("_LineWeightAnimation");

    public static readonly int _SideMovementSpeed = Shader.PropertyToID("_SideMovementSpeed");
    public static readonly int _SideMovementDistance = Shader.PropertyToID("_SideMovementDistance");

    /// <summary>
    /// PropertyToID accepts any string and returns an ID for it. A misspelt name here still yields
    /// a valid ID that no shader reads, and no error is raised.
    /// </summary>
    public static readonly int _GerstnerShape = Shader.PropertyToID("_GerstnerShape");
    public static readonly int _GerstnerFreq = Shader.PropertyToID("_GerstnerFreq");
    public static readonly int _GerstnerHeight = Shader.PropertyToID("_GerstnerHeight");
    public static readonly int _GerstnerSpeed = Shader.PropertyToID("_GerstnerSpeed");

    public static readonly int _BaseSineFreq = Shader.PropertyToID("_BaseSineFreq");
    public static readonly int _BaseSineHeight = Shader.PropertyToID("_BaseSineHeight");
    public static readonly int _BaseSineSpeed = Shader.PropertyToID("_BaseSineSpeed");
    public static readonly int _ReduceJitter = Shader.PropertyToID("_ReduceJitter");

    public static readonly int _DisplaceRepeats = Shader.PropertyToID("_DisplaceRepeats");
    public static readonly int _DisplaceSpeed = Shader.PropertyToID("_DisplaceSpeed");
    public static readonly int _DisplaceDistance = Shader.PropertyToID("_DisplaceDistance");

    public static readonly int _WaveOffset = Shader.PropertyToID("_WaveOffset");
    public static readonly int _FadeWave = Shader.PropertyToID("_FadeWave");

    public static readonly int _LineMainTex = Shader.PropertyToID("_LineMainTex");
    public static readonly int _LineColor = Shader.PropertyToID("_LineColor");

    public static readonly int _ReflectionMainTex = Shader.PropertyToID("_ReflectionMainTex");
    public static readonly int _ReflectionColor = Shader.PropertyToID("_ReflectionColor");

    public static readonly int _SprayMainTex = Shader.PropertyToID("_SprayMainTex");
    public static readonly int _SprayColor = Shader.PropertyToID("_SprayColor");

    public static readonly int _WaterMask = Shader.PropertyToID("_WaterMask");
    public static readonly int _Colliders = Shader.PropertyToID("_Colliders");
    public static readonly int _WaterfallBounds = Shader.PropertyToID("_WaterfallBounds");
    public static readonly int _PlacementTexelSizeX = Shader.PropertyToID("_PlacementTexelSizeX");
    public static readonly int _PlacementTexelSizeY = Shader.PropertyToID("_PlacementTexelSizeY");

    public static readonly int _BackgroundTex = Shader.PropertyToID("_BackgroundTex");
    public static readonly int _WaterTex = Shader.PropertyToID("_WaterTex");

    public static readonly int _BgColor0 = Shader.PropertyToID("_BgColor0");
    public static readonly int _BgColor1 = Shader.PropertyToID("_BgColor1");
    public static readonly int _WaterColorTop = Shader.PropertyToID("_WaterColorTop");
    public static readonly int _WaterColorBottom = Shader.PropertyToID("_WaterColorBottom");

    public static readonly int _Repeats = Shader.PropertyToID("_Repeats");
    public static readonly int _AlphaCurve = Shader.PropertyToID("_AlphaCurve");
    public static readonly int _AlphaCurveTwo = Shader.PropertyToID("_AlphaCurveTwo");
    public static readonly int _WaterSprayAmount = Shader.PropertyToID("_WaterSprayAmount");
    public static readonly int _FlowingWaterHeight = Shader.PropertyToID("_FlowingWaterHeight");
    public static readonly int _TexelSizeX = Shader.PropertyToID("_TexelSizeX");
    public static readonly int _TexelSizeY = Shader.PropertyToID("_TexelSizeY");
    public static readonly int _LeftEdge = Shader.PropertyToID("_LeftEdge");
    public static readonly int _RightEdge = Shader.PropertyToID("_RightEdge");

    /// <summary>
    /// Adding a property takes one line here with its exact shader name. Because initialization is
    /// static, the lookup cost is paid once rather than on every use.
    /// </summary>
    public static readonly int _AspectRatio = Shader.PropertyToID("_AspectRatio");
    public static readonly int _NoiseXScale = Shader.PropertyToID("_NoiseXScale");
    public static readonly int _NoiseYScale = Shader.PropertyToID("_NoiseYScale");
    public static readonly int _NoiseSpeed = Shader.PropertyToID("_NoiseSpeed");

    /// <summary>
    /// These names differ from _NoiseXScale and _NoiseSpeed above, so the two noise groups never
    /// share IDs even where they read alike.
    /// </summary>
    public static readonly int _NoiseSpeedX = Shader.PropertyToID("_NoiseSpeedX");
    public static readonly int _NoiseSpeedY = Shader.PropertyToID("_NoiseSpeedY");
    public static readonly int _NoiseScaleX = Shader.PropertyToID("_NoiseScaleX");
    public static readonly int _NoiseScaleY = Shader.PropertyToID("_NoiseScaleY");
    public static readonly int _NoiseOffsetX = Shader.PropertyToID("_NoiseOffsetX");
    public static readonly int _NoiseOffsetY = Shader.PropertyToID("_NoiseOffsetY");
    public static readonly int _NoiseOffsetScaler = Shader.PropertyToID("_NoiseOffsetScaler");

    /// <summary>
    /// This field uses the same string as _DisplaceDistance, so both hold the same ID, and writing
    /// through either sets the same shader property.
    /// </summary>
    public static readonly int _DrawnAnimationDisplaceDistance = Shader.PropertyToID("_DisplaceDistance");
}
