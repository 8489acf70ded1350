/*
 * Sets this object's Image colour once, at start, to the current level's fade-in or fade-out
 * colour, chosen by inOrOut.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickLevelColor : MonoBehaviour
{
    /// <summary>
    /// Picks which level colour Start applies and which alpha it forces.
    /// </summary>
    public enum LevelColorMode
    {
        colorIn,
        colorOut
    }

    public LevelColorMode inOrOut = LevelColorMode.colorOut;

    // Use this for initialization
    void Start()
    {
        Image image = GetComponent<Image>();

        if (image != null)
        {
            Color theColor = image.color;
            // colorIn forces full opacity and colorOut full transparency. Without a
            // GameController, the image keeps its own RGB, and only the alpha changes.
            if (inOrOut == LevelColorMode.colorIn)
            {
                if (SingletonBehavior<GameController>.Instance != null)
                {
                    theColor = GameController.LevelList.GetLevelFadeInColor();
                }
                theColor.a = 1f;
            }
            else
            {
                if (SingletonBehavior<GameController>.Instance != null)
                {
                    theColor = GameController.LevelList.GetLevelFadeOutColor();
                }
                theColor.a = 0f;
            }
            image.color = theColor;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
