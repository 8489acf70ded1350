/*
 * Shared timing hub for the MusicSection states on one animator. It holds nextLoopClock, the DSP
 * time at which the next section should start, and tracks which section is active. Initialize
 * seeds that clock from the metronome's next bar and starts a coroutine that stops every active
 * MusicTransition once the DSP clock reaches nextLoopClock.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityDebugger;

public class MusicSequencer : InitializedBehavior
{
    public bool stateChangeResetsTriggers = true;
    public AudioMixerGroup audioGroup;

    public double nextLoopClock { get; private set; }

    private MusicSection currentSection;

    protected override void Initialize()
    {
        this.nextLoopClock = SingletonBehavior<Metronome>.Instance.NextBarClock;
        this.currentSection = null;
        SingletonBehaviorLazy<CoroutineDummy>.Instance.StartCoroutine(this.StopMusicTransition());
    }

    private IEnumerator StopMusicTransition()
    {
        yield return new WaitWhile(() => AudioSettings.dspTime < nextLoopClock);

        MusicTransition.StopAllActive();
    }

    public void OnLoopEnter(MusicSection musicSection, AnimatorStateInfo stateInfo)
    {
        if (this.currentSection != null)
        {
            Debugger.LogError("Attention: Music States have a Transition Duration > 0; this must not be!");
        }
        this.currentSection = musicSection;
    }

    public void OnLoopExit(MusicSection musicSection, AnimatorStateInfo stateInfo)
    {
        // Stored first because the exiting section reads nextLoopClock right after this call to
        // end its clip and start its outro.
        this.nextLoopClock = musicSection.NextGridTime;

        if (stateChangeResetsTriggers)
        {
            foreach (var param in this.animator.parameters)
            {
                if (param.type == AnimatorControllerParameterType.Trigger)
                {
                    this.animator.ResetTrigger(param.nameHash);
                }
            }
        }

        this.currentSection = null;
    }
}
