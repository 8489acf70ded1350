/*
 * Tints a UI Image by blending between a start and a final colour, with Fade(t) picking the point
 * between them; the Image is only looked up in Start, so the StartColor setter and Fade both have
 * no visible effect before then.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeImageColor : MonoBehaviour
{
    private Image image;

    private Color startColor = new Color(0.109f, 0.109f, 0.207f);
    private Color finalColor = new Color(0.691f, 0.808f, 1f);

    public Color StartColor
    {
        get
        {
            return startColor;
        }
        set
        {
            startColor = value;
            // Setting StartColor after Start also repaints the image at once, so a new start
            // colour shows without waiting for the next Fade call.
            if (image != null)
            {
                image.color = startColor;
            }
        }
    }

    public Color FinalColor
    {
        get
        {
            return finalColor;
        }
        set
        {
            finalColor = value;
        }
    }

    void Start()
    {
        image = GetComponent<Image>();
    }

    public void Fade(float t)
    {
        if (image == null)
        {
            return;
        }

        // Color.Lerp clamps t to 0..1, so t = 0.5 gives the midpoint of each channel, and t = 2
        // gives finalColor.
        image.color = Color.Lerp(startColor, finalColor, t);
    }
}
