/*
 * Tints a character's sprite toward a color as its parameter nears either limit of the current
 * spline and keeps the original color at the midpoint. Start finds the sprite, records its color
 * and subscribes to switch events. OnSwitched then turns tinting on or off for each new spline,
 * and Update applies it every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Character))]
public class TintCharacterAtLimits : MonoBehaviour {
    public SpriteRenderer sprite;
    public Color tint;

    private Character character;

    Color initialTint;
    Vector2 currentLimits;
    float currentCenter;
    bool shouldTint;

    void Start () {
        if(sprite == null) {
            var visual = transform.Find("Visuals");
            if(visual != null) {
                sprite = visual.GetComponent<SpriteRenderer>();
            }
        }
        if(sprite == null) {
            // Without a sprite the component disables itself, so Update never runs.
            enabled = false;
            return;
        }

        initialTint = sprite.color;

        character = GetComponent<Character>();
        character.switched.AddListener(OnSwitched);
        OnSwitched();
    }
	
	void Update () {
        if (sprite == null) {
            return;
        }

        if (!shouldTint) {
            return;
        }

        Color sTint;
        // With limits 0.2 to 0.8 the center is 0.5; parameter 0.35 gives an InverseLerp of 0.5,
        // halfway between the tint and the original color.
        if (character.Parameter < currentCenter) {
            sTint = Color.Lerp(tint, initialTint, Mathf.InverseLerp(currentLimits[0], currentCenter, character.Parameter));
        } else {
            sTint = Color.Lerp(initialTint, tint, Mathf.InverseLerp(currentCenter, currentLimits[1], character.Parameter));
        }

        sprite.color = sTint;
    }

    public void OnSwitched() {
        if(character.Spline != null) {
            var sm = character.Spline.GetComponent<SplineMeshHill>();
            // Tints only on splines with a SplineMeshHill whose OutlineEdgeFade is positive; a
            // null spline leaves the current state unchanged.
            if(sm && sm.OutlineEdgeFade > 0) {
                shouldTint = true;
                currentLimits = character.Spline.GetComponent<SplineIntersector>().limits;
                currentCenter = currentLimits[0] + (currentLimits[1] - currentLimits[0]) / 2;
            } else {
                shouldTint = false;
                sprite.color = initialTint;
            }
        }
    }
}
