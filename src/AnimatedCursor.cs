/*
 * Draws a UI image as a cursor that follows the mouse. It fades out when the pointer has barely
 * moved over the last few frames, fades back in when it moves again or is pressed, and scales up
 * while the left button is held. Each frame, Update writes the pointer's travel into a small ring
 * buffer and averages it. When hideCursor is set, it compares that average with two thresholds and
 * calls ShowCursor or CursorDown. Each of those cancels the running tween of its kind, starts a
 * new Go tween and clears the stored reference when it completes.
 */
using UnityEngine;

public class AnimatedCursor : SingletonBehavior<AnimatedCursor>
{
    public bool hideCursor = true;
    public Vector3 offset = Vector3.zero;
    [Tooltip("First threshold is when the curso will be hidden and 2nd when it will be shown again")]
    public Vector2 hideCursorThresholds = new Vector2(5f, 7f);
    [Tooltip("how long should the cursor still be visible although it's unmoved?")]
    public float hideDelay = 2f;
    public float hideCursorDuration = 0.2f;
    public GoEaseType hideEasing = GoEaseType.SineOut;

    /// <summary>
    /// Start sizes the ring buffer from this value, and Update uses it for both the write position
    /// and the averaging loop.
    /// </summary>
    public int distancesBufferSize = 5;

    public float scaleDuration = 0.3f;
    public Vector3 scaleOnDown = new Vector3(1.5f, 1.5f, 1f);
    public GoEaseType scaleEasing = GoEaseType.BackOut;

    private Vector2 lastMousePosition;
    private float[] mouseDistances;
    /// <summary>
    /// Pre-incremented before each write, so the first sample lands in slot 1; the modulo keeps
    /// every write inside the buffer.
    /// </summary>
    private uint bufferIndex;

    private bool cursorDown;
    private bool cursorHidden = true;

    private UnityEngine.UI.Image image;
    private Color fadeOutColor, fadeInColor;
    private float cursorScaleFinishedTime;

    private GoTweenChain showCursorTween;
    private GoTween cursorDownTween;

    void Start()
    {
        mouseDistances = new float[distancesBufferSize];
        image = GetComponent<UnityEngine.UI.Image>();
        // Keeps the image's authored colour as the shown colour and a fully transparent copy of it
        // as the hidden colour.
        fadeInColor = fadeOutColor = image.color;
        fadeOutColor.a = 0f;

        // The cursor object is deactivated right after caching, so it stays hidden until something
        // activates it.
        gameObject.SetActive(false);
    }

    void OnApplicationFocus(bool hasFocus)
    {
    }

    void Update()
    {
        transform.position = Input.mousePosition + offset;

        // Example with five slots: moves of 20, 0, 0, 0 and 0 pixels average 4, which is at or
        // below the hide threshold of 5.
        mouseDistances[++bufferIndex % distancesBufferSize] = Vector2.Distance(lastMousePosition, Input.mousePosition);
        lastMousePosition = Input.mousePosition;

        if (hideCursor)
        {
            if (Platform.Native.PlatformInput.EscapePressed)
            {
                // Escape restores full colour at once instead of waiting for the fade-in tween.
                image.color = fadeInColor;
                ShowCursor(true);
            }

            float averageDistance = 0;
            for (int i = 0; i < distancesBufferSize; i++)
                averageDistance += mouseDistances[i];

            averageDistance /= distancesBufferSize;

            if (!cursorHidden)
            {
                // A held button keeps the cursor visible however still the pointer is.
                if (!cursorDown && averageDistance <= hideCursorThresholds[0])
                {
                    ShowCursor(false);
                }
            }
            else
            {
                if (cursorDown || averageDistance > hideCursorThresholds[1])
                {
                    ShowCursor(true);
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                CursorDown(true);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                CursorDown(false);
            }
        }
    }

    public static void SystemCursor(bool show)
    {
    }

    void ShowCursor(bool show)
    {
        if (showCursorTween != null)
        {
            showCursorTween.pause();
            Go.removeTween(showCursorTween);
        }

        // Set before the tween runs, so Update's branch flips at once even while the fade, and
        // when hiding the hideDelay wait, is still in progress.
        cursorHidden = !show;

        Color toColor = show ? fadeInColor : fadeOutColor;

        var config = new GoTweenConfig()
            .colorProp("color", toColor);
        var fadeTween = new GoTween(image, hideCursorDuration, config);
        fadeTween.easeType = hideEasing;

        showCursorTween = new GoTweenChain();
        // Only hiding waits hideDelay first, so a still cursor stays visible for a while, but
        // showing starts immediately.
        if(!show)
            showCursorTween.appendDelay(hideDelay);

        showCursorTween.append(fadeTween);

        showCursorTween.setOnCompleteHandler((t) => { SetShowCursorTweenNull(); });

        showCursorTween.play();
    }

    void CursorDown(bool down)
    {
        if (cursorDownTween != null)
        {
            cursorDownTween.pause();
            Go.removeTween(cursorDownTween);
        }
        
        cursorDown = down;
                            
        // Scales toward scaleOnDown on press and back to unit scale on release.
        Vector3 toScale = down ? scaleOnDown : Vector3.one;

        var config = new GoTweenConfig().scale(toScale);

        cursorDownTween = new GoTween(transform, scaleDuration, config);
        cursorDownTween.easeType = scaleEasing;

        cursorDownTween.setOnCompleteHandler((t) => { SetCursorDownTweenNull(); });

        Go.addTween(cursorDownTween);
    }

    void SetShowCursorTweenNull()
    {
        showCursorTween.complete();
        // Runs from the completion handler, so the next ShowCursor call finds no tween to cancel.
        showCursorTween = null;
    }

    void SetCursorDownTweenNull()
    {
        cursorDownTween.complete();
        cursorDownTween = null;
    }
}
