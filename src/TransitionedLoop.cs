/*
 * Plays an optional intro, then a looping clip, then an optional outro on stop, using three
 * AudioSources on one object. Awake takes the required AudioSource for the loop and adds two more
 * for intro and outro, so it must run before Play, Stop or timeLeft. Stop either queues the outro
 * after whatever is still sounding, or cuts everything and starts the outro at once when
 * stopDirectly is set.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TransitionedLoop : MonoBehaviour, IPlayableAudio
{
    public AudioClip intro, loop, outro;
    public bool stopDirectly;

    private AudioSource source, sourceIntro, sourceOutro;
    
    [Button("Play")]
    public ButtonCallback play = new ButtonCallback(false);

    [Button("Stop")]
    public ButtonCallback stop = new ButtonCallback(false);

    //IPlayableAudio
    public bool isPlaying { get; private set; }
    bool IPlayableAudio.enabled { get { return enabled; } }
    //IPlayableAudio END

    public float timeLeft
    {
        get
        {
            if (sourceIntro.isPlaying)
                return sourceIntro.RestDuration() + source.Duration() + (outro == null ? 0 : sourceOutro.Duration());
            else
            if (source.isPlaying)
                return source.RestDuration() + (outro == null ? 0 : sourceOutro.Duration());
            else
            if (sourceOutro.isPlaying)
                return sourceOutro.RestDuration();
            else
                return 0;
        }
    }

    void Awake()
    {
        source = GetComponent<AudioSource>();
        sourceIntro = gameObject.AddComponent<AudioSource>().CloneValues(source);
        sourceOutro = gameObject.AddComponent<AudioSource>().CloneValues(source);

        sourceIntro.loop = false;
        sourceOutro.loop = false;
        
        AssignClips();

        isPlaying = false;

        initialized = true;
    }

    bool initialized;
    
    void OnValidate()
    {
        // OnValidate can run in the editor before Awake, while the sources are still null, so
        // clips are assigned only after Awake.
        if (initialized)
            AssignClips();
    }

    void AssignClips()  
    {
        source.clip = loop;
        sourceIntro.clip = intro;
        sourceOutro.clip = outro;

        play.available = true;
        stop.available = true;
    }

    public void Play()
    {
        // Both starts are scheduled on the DSP clock, so the loop follows the intro exactly: with
        // dspTime 10.0 and a 2.5 s intro, the intro starts at 10.05 and the loop at 12.55.
        double time = AudioSettings.dspTime + 0.05;
        
        double scheduledTime = time;
        if (intro != null)
        {
            sourceIntro.PlayScheduled(time);
            scheduledTime += intro.lengthDouble();
        }

        source.loop = true;
        source.PlayScheduled(scheduledTime);
        isPlaying = true;
    }

    public void Stop()
    {
        source.loop = false;

        // While the intro plays, the loop is only scheduled, so stopping it cancels its pending
        // start.
        if (stopDirectly || sourceIntro.isPlaying)
            source.Stop();                      

        if (stopDirectly)
            sourceIntro.Stop();                 

        if (outro != null && isPlaying)         
            if (stopDirectly)
                sourceOutro.Play();
            else
                sourceOutro.PlayScheduled(source.isPlaying ? source.endTime() : (sourceIntro.isPlaying ? sourceIntro.endTime() : 0));
        
        isPlaying = false;                      
    }

}
