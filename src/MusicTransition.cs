/*
 * Pooled music object that starts its audio once, detached from its parent and kept across scene
 * loads, and later stops and destroys itself. If a FadeAudioParameter sits on the same object,
 * Play fades the mixer parameter up from -80 and Stop fades it back down. Without one, Stop ends
 * the loop or stops the source directly. Destruction waits for the longer of the clip time left
 * and the fade duration, then stops the source, restores the mixer parameter and destroys the
 * object. The static methods apply Play or Stop to each object from GetObjects.
 */
using UnityEngine;

public class MusicTransition : PoolActive<MusicTransition> {
    [Button("Play")]
    public ButtonCallback play = new ButtonCallback(false);
    [Button("Stop")]
    public ButtonCallback stop = new ButtonCallback(false);

    private AudioSource source;
    private AudioObject audioObject;
    private bool played = false;
    private FadeAudioParameter fadeChannel;

    void Awake () {
        played = false;
        play.available = true;
        source = GetComponent<AudioSource>();
        fadeChannel = GetComponent<FadeAudioParameter>();
    }

    /// <summary>
    /// Plays this instance.
    /// </summary>
    public void Play() {
        // played is set only in Awake and here, so each instance plays at most once.
        if (played) {
            return;
        }
        // DontDestroyOnLoad works only on root objects, so the object is unparented first.
        transform.parent = null;
        if (fadeChannel != null) {
            fadeChannel.FadeFrom(-80f);
        }
        audioObject = gameObject.StartAudio(true);
        DontDestroyOnLoad(gameObject);
        played = true;
        play.available = false;
        stop.available = true;
    }

    /// <summary>
    /// Stop this instance.
    /// </summary>
    public void Stop() {
        if (audioObject == null)
            return;
        if (audioObject.IsManaged) {
            audioObject.Stop();
        }
        else if ((fadeChannel == null) && (source != null)) {
            // Clearing loop lets the current pass play out; a source that does not loop is cut
            // off.
            if (source.loop) {
                source.loop = false;
            } else {
                source.Stop();
            }
        }

        if (fadeChannel != null) {
            fadeChannel.FadeTo(-80f);
        }

        // Waits for whichever ends last, the remaining clip or the fade, before the object is torn
        // down.
        float destroyTime = Mathf.Max(audioObject.timeLeft,
            fadeChannel == null ? 0f : fadeChannel.duration);
        audioObject = null;
        stop.available = false;

        // The extra 0.1 s leaves a margin. Invoke by name calls the private Destroy below, not
        // Object.Destroy.
        Invoke("Destroy", destroyTime + 0.1f);
    }

    /// <summary>
    /// Plays all instances.
    /// </summary>
    public static void PlayAllActive() {
        foreach (MusicTransition musicTransition in GetObjects()) {
            musicTransition.Play();
        }
    }

    /// <summary>
    /// Stops all instances.
    /// </summary>
    public static void StopAllActive() {
        foreach (MusicTransition musicTransition in GetObjects()) {
            musicTransition.Stop();
        }
    }

    private void Destroy() {
        if (fadeChannel != null) {
            if (source != null) {
                source.Stop();
            }
            fadeChannel.ResetParameter();
        }
        Destroy(gameObject);
    }
}
