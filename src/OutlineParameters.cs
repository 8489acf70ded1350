/*
 * Fades a shared walls material between opaque and fully transparent in response to GameController
 * events. Start takes the material's colour, makes it transparent, builds one tween per direction
 * and subscribes ShowOutline and HideOutline to the shaping and outline events. Each call rewinds
 * a running opposite fade, then starts a fresh tween toward its target colour, so a fade can
 * reverse partway through.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class OutlineParameters : MonoBehaviour {
    public Color normal;
    public Color selected;
    public Texture2D outline;
    public Texture2D lockedOverlay;
    public Material wallsOutlineMaterial;

    public float fadeDuration = .3f;

    [Tooltip("height of outline in world space")]
    [Range(0,3)]
    public float height = 0.2f;
    [Tooltip("height of ocked overlay in world space")]
    public float lockedHeight = 1;
    [FormerlySerializedAs("lockedOverlayXTilingFactor")]
    public float lockedOverlayWidth = 2.5f;

    private GoTween fadeInTween;
    private GoTween fadeOutTween;

    /// <summary>
    /// Both keep the RGB of the material's starting colour; shownColor is fully opaque and
    /// hiddenColor fully transparent.
    /// </summary>
    private Color shownColor;
    private Color hiddenColor;

    void Start() {
        if (wallsOutlineMaterial != null) {
            shownColor = wallsOutlineMaterial.color;
            shownColor.a = 1f;
            hiddenColor = shownColor;
            hiddenColor.a = 0.0f;
            // The material starts hidden, so outlines appear only after a show event.
            wallsOutlineMaterial.color = hiddenColor;
            // These tweens give the state checks in ShowOutline and HideOutline objects to read,
            // so Start must run before either is called.
            fadeInTween = GoKitTweenExtensions.colorTo(wallsOutlineMaterial, fadeDuration, shownColor, "_Color");
            fadeOutTween = GoKitTweenExtensions.colorTo(wallsOutlineMaterial, fadeDuration, hiddenColor, "_Color");
        }
        GameController gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        if (gameController != null){
            gameController.shapingStarted.AddListener(ShowOutline);
            gameController.shapingDone.AddListener(HideOutline);
            gameController.showOutlines.AddListener(ShowOutline);
            gameController.hideOutlines.AddListener(HideOutline);
        }
    }

    public void ShowOutline() {
        if (wallsOutlineMaterial != null) {
            // Rewinding a running fade-out first keeps the two tweens from driving the colour at
            // the same time.
            if (fadeOutTween.state == GoTweenState.Running) {
                fadeOutTween.rewind(true);
            }
            // A new tween is built on each show so it begins from whatever colour the material has
            // now, such as partway through a fade-out. A running fade-in is left alone, so
            // repeated calls don't restart it.
            if (fadeInTween.state != GoTweenState.Running) {
                fadeInTween = GoKitTweenExtensions.colorTo(wallsOutlineMaterial, fadeDuration, shownColor, "_Color");
                fadeInTween.play();
            }
        }
    }
    public void HideOutline() {
        if (wallsOutlineMaterial != null) {
            if (fadeInTween.state == GoTweenState.Running) {
                fadeInTween.rewind(true);
            }
            if (fadeOutTween.state != GoTweenState.Running) {
                fadeOutTween = GoKitTweenExtensions.colorTo(wallsOutlineMaterial, fadeDuration, hiddenColor, "_Color");
                fadeOutTween.play();
            }
        }
    }

}
