/*
 * Plays a random clip from a list as a one-shot on the attached AudioSource and reports playback
 * through IPlayableAudio. Because one-shots can overlap, isPlaying and timeLeft come from
 * playTimeout, the latest end time of any clip started, rather than from the source itself.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundPool : MonoBehaviour, IPlayableAudio
{
    public bool preventRepeat = true;
    public AudioClip[] clips;
    public bool randomizeOnce;

    [Button("PlayRandom")]
    public ButtonCallback play;

    private AudioSource _audioSource;
    protected int lastIndex;
    private float playTimeout;

    private AudioSource audioSource
    {
        get
        {
            if (_audioSource == null)
            {
                _audioSource = GetComponent<AudioSource>();
            }
            return _audioSource;
        }
    }

    protected virtual void Start()
    {
        this.lastIndex = -1;
        this.playTimeout = float.MinValue;
        _audioSource = GetComponent<AudioSource>();
    }

    public void PlayRandom()
    {
        if (!enabled || !audioSource.isActiveAndEnabled)
        {
            return;
        }

        if (this.clips.Length > 0)
        {
            int index;
            if (!this.randomizeOnce || this.lastIndex < 0)
            {
                // Draws from one fewer slot and shifts values at or above the last index up by
                // one. With 4 clips and lastIndex 1, a draw of 0 stays 0, and draws of 1 or 2
                // become 2 or 3.
                if (this.preventRepeat && this.clips.Length >= 2 && this.lastIndex >= 0)
                {
                    index = UnityEngine.Random.Range(0, this.clips.Length - 1);
                    if (index >= this.lastIndex)
                    {
                        index++;
                    }
                }
                else
                {
                    index = UnityEngine.Random.Range(0, this.clips.Length);
                }
            }
            else
            {
                // With randomizeOnce, only the first call picks at random; later calls replay that
                // index.
                index = this.lastIndex;
            }

            var clip = this.clips[index];
            if (clip != null)
            {
                this.audioSource.PlayOneShot(clip);
                // End time accounts for pitch: a 2 s clip at pitch 2 ends 1 s from now. Max keeps
                // the later end of a longer overlapping clip.
                this.playTimeout = Math.Max(Time.time + clip.length / this.audioSource.pitch, this.playTimeout);
            }
            this.lastIndex = index;
        }
    }

    public void Play()
    {
        PlayRandom();
    }

    public void Stop()
    {
        audioSource.Stop();
        this.playTimeout = float.MinValue;
    }

    public bool isPlaying
    {
        get
        {
            return Time.time <= this.playTimeout;
        }
    }

    public float timeLeft
    {
        get
        {
            return isPlaying ? this.playTimeout - Time.time : 0f;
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
