/*
 * Blends a color from its value when StartFade runs to targetColor over duration seconds in a
 * coroutine, then invokes fadeFinished. Calling StartFade again stops any running fade and
 * restarts from the current color. Subclasses can override CanFade and Color to fade something
 * other than image.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class FadeImageAlpha : MonoBehaviour
{
    public float duration = 1.0f;
    public Color targetColor = Color.white;
    public bool startOnAwake = true;

    public Image image;
    public UnityEvent fadeFinished;


    private float timer = 0;
    private Color initialColor;
    private Coroutine routine;

    private void Start() {
        if (startOnAwake)
            StartFade();
    }

    [Button("StartFade")]
    public ButtonCallback startFade;

    public void StartFade() {
        timer = 0;
        if (CanFade) {
            if (routine != null) {
                StopCoroutine(routine);
            }
            initialColor = Color;
            routine = StartCoroutine(Fade());
        }
    }

    System.Collections.IEnumerator Fade() {

        while (timer < duration) {
            yield return null;
            // Time advances after the yield, so the first frame keeps the initial color.
            timer += Time.deltaTime;
            Color = Color.Lerp(initialColor, targetColor, timer / duration);
        }
        // With duration zero or less the loop never runs, so the target is set at once.
        Color = targetColor;
        routine = null;
        fadeFinished.Invoke();
    }

    protected virtual bool CanFade {
        get {
            return image != null;
        }
    }

    protected virtual Color Color {
        get {
            return image.color;
        }
        set {
            image.color = value;
        }
    }
}
