/*
 * Points the inherited alpha fade at a SpriteRenderer instead of an image, and allows fading only
 * while a sprite is assigned.
 */
using UnityEngine;

public class FadeSpriteAlpha : FadeImageAlpha
{
    public SpriteRenderer sprite;

    protected override bool CanFade
    {
        get
        {
            return sprite != null;
        }
    }

    protected override Color Color
    {
        get
        {
            return sprite.color;
        }

        set
        {
            sprite.color = value;
        }
    }
}
