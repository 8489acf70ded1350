// Stand-in for the engine's audio playback (UnityEngine AudioSource, AudioClip, AudioSettings...): play state over simulated time, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Custom = 2
    }

    public enum AudioSourceCurveType
    {
        CustomRolloff = 0,
        SpatialBlend = 1,
        ReverbZoneMix = 2,
        Spread = 3
    }

    public static class AudioSettings
    {
        // The audio clock follows the host's frame steps (unscaled time).
        public static double dspTime { get { return Time.unscaledTime; } }
    }

    public sealed class AudioClip : Object
    {
        AudioClip()
        {
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>
        /// No sample data is made and stream is ignored; only the sizes are kept so length can be
        /// worked out, e.g. 88200 samples at 44100 Hz give 2 seconds.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip();
            clip.name = name;
            clip.samples = lengthSamples;
            clip.channels = channels;
            clip.frequency = frequency;
            return clip;
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip currentClip;
        float currentPitch = 1f;
        bool playing;
        bool looping;
        double startDsp;          // when the playback (re)starts advancing
        double startPos;          // clip position in seconds at startDsp
        double endDsp = double.PositiveInfinity;
        double oneShotEnd = double.NegativeInfinity;
        double seek;              // position the next Play starts from
        Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();

        public bool playOnAwake { get; set; } = true;
        // Changing it mid-play keeps the position, so turning looping off lets the current pass play out.
        public bool loop
        {
            get { return looping; }
            set
            {
                KeepPosition();
                looping = value;
            }
        }

        // Restarts the position count from where playback is now, so a changed setting applies from here on.
        void KeepPosition()
        {
            double pos;
            if (Active(out pos) && AudioSettings.dspTime >= startDsp)
            {
                startPos = pos;
                startDsp = AudioSettings.dspTime;
            }
        }

        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public AudioClip clip
        {
            get { return currentClip; }
            set
            {
                if (value != currentClip)
                {
                    playing = false;
                    seek = 0;
                }
                currentClip = value;
            }
        }

        public float pitch
        {
            get { return currentPitch; }
            set
            {
                KeepPosition();
                currentPitch = value;
            }
        }

        // True from Play/PlayScheduled (also while waiting for a scheduled start) until the clip
        // has played through at the pitch, the scheduled end, or Stop; one-shots count too.
        public bool isPlaying
        {
            get
            {
                double pos;
                return Active(out pos) || AudioSettings.dspTime < oneShotEnd;
            }
        }

        public float time
        {
            get
            {
                double pos;
                return (float)(Active(out pos) ? pos : seek);
            }
            set { Seek(value); }
        }

        public int timeSamples
        {
            get { return currentClip != null ? (int)(time * currentClip.frequency) : 0; }
            set { Seek(currentClip != null && currentClip.frequency > 0 ? (double)value / currentClip.frequency : 0); }
        }

        public void Play()
        {
            PlayScheduled(AudioSettings.dspTime);
        }

        public void PlayScheduled(double time)
        {
            if (currentClip == null)
            {
                return;
            }
            playing = true;
            startDsp = System.Math.Max(time, AudioSettings.dspTime);
            startPos = seek;
            seek = 0;
            endDsp = double.PositiveInfinity;
        }

        public void SetScheduledEndTime(double time)
        {
            endDsp = time;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        /// <summary>
        /// volumeScale is ignored and nothing is mixed: a one-shot only keeps isPlaying true until
        /// its clip would end at the current pitch, e.g. a 2 s clip at pitch 2 for 1 s, whereas
        /// Unity plays it alongside the main clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || currentPitch <= 0f)
            {
                return;
            }
            double end = AudioSettings.dspTime + clip.length / currentPitch;
            if (end > oneShotEnd)
            {
                oneShotEnd = end;
            }
        }

        public void Stop()
        {
            playing = false;
            seek = 0;
            oneShotEnd = double.NegativeInfinity;
        }

        public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
        {
            AnimationCurve curve;
            return curves.TryGetValue(type, out curve) ? curve : new AnimationCurve();
        }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
        {
            var copy = new Dictionary<AudioSourceCurveType, AnimationCurve>(curves);
            copy[type] = curve;
            curves = copy;
        }

        void OnEnable()
        {
            if (playOnAwake && currentClip != null)
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }

        void Seek(double position)
        {
            double pos;
            if (Active(out pos))
            {
                startPos = position;
                if (startDsp < AudioSettings.dspTime)
                {
                    startDsp = AudioSettings.dspTime;
                }
            }
            else
            {
                seek = position;
            }
        }

        // Whether the main playback is still going, and its clip position in seconds.
        bool Active(out double pos)
        {
            pos = 0;
            if (!playing || currentClip == null)
            {
                return false;
            }
            double now = AudioSettings.dspTime;
            if (now >= endDsp)
            {
                playing = false;
                return false;
            }
            double length = currentClip.length;
            pos = startPos + System.Math.Max(0, now - startDsp) * currentPitch;
            if (loop && length > 0)
            {
                pos %= length;
            }
            else if (pos >= length)
            {
                playing = false;
                pos = 0;
                return false;
            }
            return true;
        }
    }
}
