/*
 * Animator state behaviour that plays one music section's clip on its own AudioSource and leaves
 * transition timing to the MusicSequencer on the same animator. On entry it creates its sources
 * once, registers with the sequencer, seeks the clip by barsOffset bars, and starts it at once or
 * at the sequencer's nextLoopClock. During the state it drives animator.speed so the state's
 * normalized time follows the position inside the transition grid. On exit the sequencer stores
 * this section's NextGridTime, where the clip then ends and any outro begins.
 */
using UnityEngine;
using UnityDebugger;

public class MusicSection : StateMachineBehaviour
{
    private MusicSequencer sequencer;
    public AudioClip audioClip;
    [Tooltip("If this is set, it is played as a one shot when the Audio Clip is stopped")]
    public AudioClip outroClip;
    private AudioSource source;
    private AudioSource sourceOutro;

    public bool loop = true;
    [Range(0f, 1f)] public float volume = 1f;

    /// <summary>
    /// The type of quantization that is used for transitions
    /// </summary>
    [Tooltip("The type of quantization that is used for transitions")]
    public TransitionType transition = TransitionType.Bar;

    /// <summary>
    /// Transition can happen every x transition units
    /// </summary>
    [Tooltip("Transition can happen every x transition units")]
    public int transitionGrid = 1;

    [Tooltip("How many bars to skip when starting the loop")]
    public int barsOffset = 0;

    [Tooltip("if set the music will be played OnStateEnter isntead of waiting for transition")]
    public bool startInstantly = false;

    public enum TransitionType
    {
        Beat,
        Bar,
        End
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Runs first because the first entry is what fills sequencer and source, both used just
        // below.
        Initialize(animator);

        this.sequencer.OnLoopEnter(this, stateInfo);

        if (this.audioClip != null)
        {
            int samples = SingletonBehavior<Metronome>.Instance.GetBarSamples(source.clip.frequency, barsOffset);

            source.volume = this.volume;
            source.timeSamples = samples;
            if (startInstantly)
            {
                source.Play();
            }
            else
            {
                // nextLoopClock is the grid time left by the previous section's exit, or the bar
                // clock set when the sequencer initialized, so sections join without a gap.
                source.PlayScheduled(this.sequencer.nextLoopClock);
            }
            Debugger.Log("Entering Music State: " + this.sequencer.nextLoopClock + " playing from " + samples);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        float gridLength = (float)this.GridLength;

        // modulo is the fractional part of the state's normalized time and current is the fraction
        // of the grid already elapsed. With a 2 s grid and 0.5 s left, current is 0.75, and a
        // modulo of 0.7 gives distanceR 0.05 and distanceL -0.95, so difference becomes 0.05.
        var modulo = stateInfo.normalizedTime - (int)stateInfo.normalizedTime;
        var current = 1 - (float)this.TimeLeft / gridLength;
        float distanceL;
        float distanceR;
        if (current > modulo)
        {
            distanceR = current - modulo;
            distanceL = current - 1 - modulo;
        }
        else
        {
            distanceL = current - modulo;
            distanceR = current + 1 - modulo;
        }

        float difference = Mathf.Abs(distanceL) < distanceR ? distanceL : distanceR;

        var stateLength = stateInfo.length * animator.speed;

        var stateRatio = stateLength / gridLength;

        // speed = stateRatio * strength(difference)
        var change = Mathf.Clamp(1 + difference * 10, 0.01f, 3);
        var speed = stateRatio * change;

        animator.speed = speed;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        this.sequencer.OnLoopExit(this, stateInfo);

        this.source.SetScheduledEndTime(this.sequencer.nextLoopClock);
        if (this.outroClip != null)
        {
            this.sourceOutro.PlayScheduled(this.sequencer.nextLoopClock);
        }
    }

    private double GridLength
    {
        get
        {
            // The grid is transitionGrid bars long whatever the transition type, e.g. 2 s bars and
            // a grid of 4 give 8 s.
            return SingletonBehavior<Metronome>.Instance.BarDuration * this.transitionGrid;
        }
    }

    private double TimeLeft
    {
        get
        {
            return this.NextGridTime - AudioSettings.dspTime;
        }
    }

    public int UnitIndex
    {
        get
        {
            if (this.transition == TransitionType.End)
            {
                return 0;
            }

            var transitionUnitDuration = this.transition == TransitionType.Beat ? SingletonBehavior<Metronome>.Instance.BeatDuration : SingletonBehavior<Metronome>.Instance.BarDuration;
            // With bar units of 2 s, transitionGrid 4 and source.time 5 s, the index is 2 % 4 = 2.
            int index = (int)(this.source.time / transitionUnitDuration) % this.transitionGrid;

            return index;
        }
    }

    public double NextGridTime
    {
        get
        {
            switch (this.transition)
            {
                case TransitionType.Beat:
                    // Counts the units left to the next grid boundary, so index 2 of 4 asks for
                    // the clock 2 units ahead; a stopped source takes the next single unit.
                    var beat = this.source.isPlaying ? (this.transitionGrid - this.UnitIndex) : 1;
                    return SingletonBehavior<Metronome>.Instance.NextBeatsClock(beat);
                case TransitionType.Bar:
                    var bar = this.source.isPlaying ? (this.transitionGrid - this.UnitIndex) : 1;
                    return SingletonBehavior<Metronome>.Instance.NextBarsClock(bar);
                case TransitionType.End:
                    return this.source.endTime();
                default:
                    Debugger.LogError("Unsupported TransitionType: " + this.transition.ToString(), this);
                    return -1;
            }
        }
    }

    private void Initialize(Animator animator)
    {
        if (this.sequencer == null)
        {
            this.sequencer = animator.GetBehaviour<MusicSequencer>();
        }
        if (source == null)
        {
            source = animator.gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;

            source.loop = this.loop;
            source.clip = this.audioClip;
            source.outputAudioMixerGroup = this.sequencer.audioGroup;
            source.reverbZoneMix = 0f;
        }

        if (sourceOutro == null && outroClip != null)
        {
            sourceOutro = animator.gameObject.AddComponent<AudioSource>().CloneValues(source);
            sourceOutro.playOnAwake = false;

            sourceOutro.loop = false;
            sourceOutro.clip = this.outroClip;
            sourceOutro.outputAudioMixerGroup = this.sequencer.audioGroup;
            source.reverbZoneMix = 0f;
        }
    }
}
