/*
 * Mirrors a child visual horizontally so that it faces the way the MoveOnSpline on the same object
 * is travelling.
 */
using UnityEngine;

public class FlipSprite : MonoBehaviour
{
    private Transform      sprite;
    private MoveOnSpline   moveOnSpline;
    private int            direction;

    void Start ()
    {
        // The "Visuals" child is preferred and "Sprite" is the fallback.
        sprite = transform.Find("Visuals");

        if (sprite == null)
        {
            sprite = transform.Find("Sprite");
        }

        // If neither child exists, moveOnSpline is never cached, so Update returns early and the
        // flip is skipped.
        if (sprite == null)
        {
            return;
        }

        moveOnSpline = GetComponent<MoveOnSpline>();

        if (moveOnSpline != null)
        {
            direction = moveOnSpline.direction;
        }
    }

    void Update ()
    {
        if (moveOnSpline == null)
        {
            return;
        }

        direction = moveOnSpline.direction;

        // A direction of 0 keeps the current facing.
        if (direction != 0)
        {
            Vector3 scale = sprite.localScale;

            // Only the sign of scale.x is flipped, so a scale of 1.5 becomes -1.5 and its size
            // stays the same.
            if ((direction > 0 && scale.x < 0)
                || (direction < 0 && scale.x > 0))
            {
                scale.x *= -1;

                sprite.localScale = scale;
            }
        }
    }
}
