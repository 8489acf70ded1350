/*
 * Plays the attached AudioSource either at once or scheduled on the DSP clock at the next
 * metronome subdivision picked by quantization. Play only raises startToPlay, and the next Update
 * runs DoPlay. DoPlay keeps or restarts a source that is already playing, then starts it directly
 * or through PlayScheduled. Awake takes over the source's own playOnAwake, so enabling the
 * component queues playback and disabling it stops the sound. futureClock keeps the scheduled
 * start so timeLeft can include the wait.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(AudioSource))]
public class MusicAligned : MonoBehaviour, IPlayableAudio
{
    /// <summary>
    /// Values count subdivisions per bar; DoPlay passes 1 divided by the value to NextSubBarClock,
    /// so Quarter gives 0.25.
    /// </summary>
    public enum Quantization
    {
        None = 0,
        Whole = 1,
        Half = 2,
        Quarter = 4,
        Eighth = 8,
        Sixteenth = 16,
        ThirtySecond = 32,
    }

    public Quantization quantization = Quantization.Whole;
    [FormerlySerializedAs("keepPlaying"), Tooltip("If already (scheduled for) playing, keep playing instead of starting new")]
    public bool checkPlaying;

    [Button("Play")]
    public ButtonCallback play;

    private bool playOnAwake;
    private AudioSource source;
    private double futureClock;
    private bool startToPlay;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
        this.playOnAwake = source.playOnAwake;
        // Cleared so the source never starts unaligned by itself; the copied flag drives OnEnable
        // and OnDisable instead.
        source.playOnAwake = false;
        source.dopplerLevel = 0f;
        source.Stop();
    }

    private void OnEnable()
    {
        if (this.playOnAwake)
        {
            this.startToPlay = true;
        }
    }

    private void OnDisable()
    {
        if (this.playOnAwake)
        {
            this.startToPlay = false;
            Stop();
        }
    }

    private void Update()
    {
        if (startToPlay)
        {
            this.DoPlay();
            this.startToPlay = false;
        }
    }

    public void Play()
    {
        this.startToPlay = true;
    }

    private void DoPlay()
    {
        if (this.isPlaying)
        {
            if (this.checkPlaying)
            {
                return;
            }
            this.source.Stop();
        }

        if (this.quantization == Quantization.None)
        {
            this.futureClock = 0;

            source.Play();
        }
        else
        {
            double quantLength = 1d / (int)quantization;
            this.futureClock = SingletonBehavior<Metronome>.Instance.NextSubBarClock(quantLength);
            source.PlayScheduled(this.futureClock);
        }
    }

    public void Stop()
    {
        source.Stop();
    }

    public bool isPlaying
    {
        get { return source.isPlaying; }
    }

    public float timeLeft
    {
        get
        {
            if (!this.isPlaying)
            {
                return 0f;
            }

            // After the scheduled start, or with futureClock 0 from an unquantized play, only the
            // clip's remaining duration counts.
            if (AudioSettings.dspTime > this.futureClock)
            {
                return this.source.RestDuration();
            }

            return (float)(this.futureClock - AudioSettings.dspTime) + this.source.Duration();
        }
    }

    bool IPlayableAudio.enabled
    {
        get
        {
            return this.enabled;
        }
    }
}
