/*
 * Fades a mixer parameter between two values over a set duration instead of setting it at once,
 * shaping progress with an animation curve. Apply, FadeTo and FadeFrom all go through Fade, which
 * runs at most one fade coroutine at a time. ResetParameter stops a running fade before the base
 * class restores the original value.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class FadeAudioParameter : SetAudioParameter {
    public float duration = 1f;
    public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public bool linearizeDB = false;

    /// <summary>
    /// Holds the running fade; while it is non-null, further Fade calls are ignored until DoFade
    /// clears it at the end or ResetParameter stops it.
    /// </summary>
    private Coroutine fading = null;

    public override void Apply() {
        Fade(Parameter, targetParameter);
    }

    public void FadeTo(float value) {
        Fade(Parameter, value);
    }

    public void FadeFrom(float value) {
        Fade(value, Parameter);
    }

    public void Fade(float from, float to) {
        if ((mixer != null) && (fading == null)) {
            fading = StartCoroutine(DoFade(from, to));
        }
    }

    public override void ResetParameter() {
        if (fading != null) {
            StopCoroutine(fading);
            fading = null;
        }
        base.ResetParameter();
    }

    private IEnumerator DoFade(float startValue, float targetValue) {
        // With linearizeDB the curve blends linear gain and converts each step back to decibels,
        // so a fade from -80 dB spends most of its time near silence rather than rising evenly in
        // dB.
        if (linearizeDB) {
            startValue = startValue.DecibelToLinear();
            targetValue = targetValue.DecibelToLinear();
        }
        float timeRunning = 0f;
        // The do-while writes at least one value even when duration is already used up, and each
        // step sets the parameter before waiting a frame.
        do {
            float factor = curve.Evaluate(timeRunning / duration);
            float value = Mathf.Lerp(startValue, targetValue, factor);
            Parameter = linearizeDB ? value.LinearToDecibel() : value;
            yield return null;
            timeRunning += Time.deltaTime;
        } while (timeRunning < duration);

        // The last sample in the loop falls short of time 1, so the exact target is written after
        // the loop.
        Parameter = linearizeDB ? targetValue.LinearToDecibel() : targetValue;
        fading = null;
    }
}
