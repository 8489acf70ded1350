/*
 * xUnit tests that drive the engine host by DSP time and check the project's audio components:
 * bar-aligned music sections, intro/loop/outro loops, mixer fades, sound pools, speed-driven
 * sounds, listener placement, and sounds fired by animation, video, particle and shaping events.
 * Each test first calls Fresh.Start and then builds its objects in code. It advances time through
 * StepTo or EngineHost.Step and reads AudioSource state or mixer values. Where a Metronome is
 * used, the timing in the assertions assumes the 2-second bar noted in the first test.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class SoundTests
{
    static AudioClip Clip(string name, float seconds)
    {
        // Makes a silent mono clip at 1000 Hz with one sample per millisecond, so its length in
        // seconds equals the given seconds; for example 8f gives 8000 samples and an 8 s clip.
        return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
    }

    /// <summary>
    /// Steps whole engine frames until the DSP clock reaches the target, so it can land up to one
    /// frame past it. The 1e-6 tolerance stops a value that rounds just below the target from
    /// adding one more frame.
    /// </summary>
    static void StepTo(double dsp)
    {
        while (AudioSettings.dspTime < dsp - 1e-6)
            EngineHost.Step();
    }

    /// <summary>
    /// Finds the AudioSource on the animator's object that holds the given clip, or returns null if
    /// there is none. The tests need this because the section components add their own sources to
    /// that object and do not hand them back.
    /// </summary>
    static AudioSource Source(Animator animator, AudioClip clip)
    {
        foreach (var s in animator.GetComponents<AudioSource>())
            if (s.clip == clip) return s;
        return null;
    }

    [Fact]
    public void SectionsStartOnTheBarAndFollowEachOther()
    {
        Fresh.Start();
        new GameObject("Metronome").AddComponent<Metronome>();   // 120 bpm, 4/4: a bar is 2 s
        var animator = new GameObject("Music").AddComponent<Animator>();
        animator.AddParameter("Next", AnimatorControllerParameterType.Trigger);
        var sequencer = ScriptableObject.CreateInstance<MusicSequencer>();
        animator.AddBehaviour(sequencer);
        var a = ScriptableObject.CreateInstance<MusicSection>();
        a.audioClip = Clip("A", 8f);
        var b = ScriptableObject.CreateInstance<MusicSection>();
        b.audioClip = Clip("B", 8f);
        b.barsOffset = 1;
        var info = animator.GetCurrentAnimatorStateInfo(0);

        // The sequencer enters at 0.5 s, mid-bar, so section A must wait for the next bar line at
        // 2.0 s: its source is still at 0 at 1.9 and has run 0.5 s at 2.5.
        StepTo(0.5);
        sequencer.OnStateEnter(animator, info, 0);
        a.OnStateEnter(animator, info, 0);
        var sa = Source(animator, a.audioClip);
        StepTo(1.9);
        Assert.Equal(0f, sa.time);
        StepTo(2.5);
        Assert.Equal(0.5f, sa.time, 2);

        // At 3.0 the trigger is set, then exit and enter are called in the order the animator
        // would use. The asserts check that the trigger was consumed and that the next loop point
        // is the next bar line, 4.0.
        StepTo(3.0);
        animator.SetTrigger("Next");
        a.OnStateExit(animator, info, 0);
        sequencer.OnStateExit(animator, info, 0);
        sequencer.OnStateEnter(animator, info, 0);
        b.OnStateEnter(animator, info, 0);
        Assert.False(animator.GetBool("Next"));
        Assert.Equal(4.0, sequencer.nextLoopClock, 3);
        var sb = Source(animator, b.audioClip);
        // A keeps playing up to the 4.0 bar line and stops after it, while B starts there at its
        // barsOffset of one bar (2 s into its clip).
        StepTo(3.9);
        Assert.True(sa.isPlaying);
        StepTo(4.5);
        Assert.False(sa.isPlaying);
        Assert.Equal(2.5f, sb.time, 2);   // one bar in, plus 0.5 s
    }

    /// <summary>
    /// Adds a component while the object is inactive, so that its Awake/OnEnable run only after
    /// setup has filled its fields, then restores the earlier active state. An object that was
    /// inactive stays inactive, and its component's callbacks wait until the test activates it.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> setup) where T : Component
    {
        bool active = go.activeSelf;
        go.SetActive(false);
        var c = go.AddComponent<T>();
        setup(c);
        go.SetActive(active);
        return c;
    }

    [Fact]
    public void TransitionedLoopPlaysIntroLoopThenOutro()
    {
        Fresh.Start();
        var go = new GameObject("Loop");
        // Intro 1 s, loop 2 s, outro 1 s. The asserts show sources[0] playing the loop, sources[1]
        // the intro and sources[2] the outro, beside the source added first.
        AudioClip intro = Clip("intro", 1f), loop = Clip("loop", 2f), outro = Clip("outro", 1f);
        go.AddComponent<AudioSource>().playOnAwake = false;
        var tl = Add<TransitionedLoop>(go, t => { t.intro = intro; t.loop = loop; t.outro = outro; });
        // Started at 0.5 s, the intro is expected at 0.45 s by 1.0, so it began at 0.55. Time left
        // is then 0.55 of intro plus the 2 s loop plus the 1 s outro.
        StepTo(0.5);
        var audio = go.StartAudio();
        var sources = go.GetComponents<AudioSource>();
        Assert.True(audio.IsManaged);
        StepTo(1.0);
        Assert.True(sources[1].isPlaying);
        Assert.Equal(0.45f, sources[1].time, 2);
        Assert.Equal(0.55f + 2f + 1f, audio.timeLeft, 2);
        // The intro ends at 1.55 and the loop takes over, so it is 0.45 in at 2.0 and again at
        // 4.0, after wrapping at 3.55.
        StepTo(2.0);
        Assert.False(sources[1].isPlaying);
        Assert.Equal(0.45f, sources[0].time, 2);
        StepTo(4.0);
        Assert.Equal(0.45f, sources[0].time, 2);
        // EndAudio clears isPlaying at once, but the loop plays out its pass to 5.55. The outro
        // follows then: it has not started at 5.5, is 0.05 in at 5.6, and is over by 6.6.
        go.EndAudio();
        Assert.False(tl.isPlaying);
        StepTo(5.5);
        Assert.True(sources[0].isPlaying);
        Assert.False(sources[2].isPlaying && sources[2].time > 0f);
        StepTo(5.6);
        Assert.False(sources[0].isPlaying);
        Assert.Equal(0.05f, sources[2].time, 2);
        StepTo(6.6);
        Assert.False(sources[2].isPlaying);
    }

    [Fact]
    public void MusicTransitionPlaysUntilTheFirstBarThenFadesOutAndGoes()
    {
        Fresh.Start();
        new GameObject("Metronome").AddComponent<Metronome>();
        var mixer = new AudioMixer();
        // The mixer's starting value of -5 is what the fade returns to and what the value is
        // expected to be once the transition is gone.
        mixer.SetFloat("Music", -5f);
        var parent = new GameObject("Ending");
        var go = new GameObject("Transition");
        go.transform.SetParent(parent.transform);
        var src = go.AddComponent<AudioSource>();
        src.playOnAwake = false;
        src.clip = Clip("t", 10f);
        src.loop = true;
        // A 1 s fade on the "Music" parameter. The transition object is then expected to leave its
        // parent, drop the parameter to -80 and fade it back up.
        Add<FadeAudioParameter>(go, f => { f.mixer = mixer; f.parameterName = "Music"; f.duration = 1f; });
        go.AddComponent<MusicTransition>();
        // One frame lets the new components start before the end controller asks for the
        // transition.
        EngineHost.Step();
        new GameObject("End").AddComponent<EndTransitionController>().StartMusicTransition();
        Assert.Null(go.transform.parent);
        float v; mixer.GetFloat("Music", out v);
        Assert.Equal(-80f, v);
        StepTo(0.5);
        mixer.GetFloat("Music", out v);
        Assert.True(v > -80f && v < -5f);
        Assert.True(src.isPlaying);

        // Starting the sequencer at about 0.5 s puts the first bar line at 2.0. By 1.9 the 1 s
        // fade-in has finished at -5, and after the bar the fade goes down again.
        var animator = new GameObject("Music").AddComponent<Animator>();
        var sequencer = ScriptableObject.CreateInstance<MusicSequencer>();
        animator.AddBehaviour(sequencer);
        sequencer.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        StepTo(1.9);
        mixer.GetFloat("Music", out v);
        Assert.Equal(-5f, v);
        StepTo(2.5);
        mixer.GetFloat("Music", out v);
        Assert.True(v < -5f);
        // The transition object still exists at 10.0 and is destroyed by 10.2, with the parameter
        // back at its -5 start. The check uses Unity's overloaded == for destroyed objects.
        StepTo(10.0);
        Assert.True(go != null);
        StepTo(10.2);
        Assert.True(go == null);
        mixer.GetFloat("Music", out v);
        Assert.Equal(-5f, v);
    }

    [Fact]
    public void AlignedMusicStartsOnTheNextQuarterBar()
    {
        Fresh.Start();
        new GameObject("Metronome").AddComponent<Metronome>();
        var go = new GameObject("Drums");
        go.SetActive(false);
        var src = go.AddComponent<AudioSource>();
        src.clip = Clip("drums", 1f);
        // Quantization.Quarter cuts the 2 s bar into 0.5 s steps. Activated at 0.6, the drums wait
        // for the 1.0 step, so time left is the 0.4 s wait plus the 1 s clip, less the frame that
        // has already passed.
        Add<MusicAligned>(go, m => m.quantization = MusicAligned.Quantization.Quarter);
        StepTo(0.6);
        go.SetActive(true);
        // The scheduled source already reports isPlaying before its start time, while its time
        // stays at 0 until 1.0.
        EngineHost.Step();
        Assert.True(src.isPlaying);
        Assert.Equal(0.4f + 1f - (float)(AudioSettings.dspTime - 0.6), go.GetComponent<MusicAligned>().timeLeft, 1);
        StepTo(1.0);
        Assert.Equal(0f, src.time);
        StepTo(1.5);
        Assert.Equal(0.5f, src.time, 2);
    }

    [Fact]
    public void SoundPoolNeverRepeatsAndTakesThePoolOfTheSplineMaterial()
    {
        Fresh.Start();
        var bridge = new GameObject("Bridge");
        var spline = bridge.AddComponent<Spline>();
        spline.AddSplineNode();
        spline.AddSplineNode();
        bridge.AddComponent<SplineMaterial>().material = "wood";
        var walker = new GameObject("Walker").AddComponent<MoveOnSpline>();
        var go = new GameObject("Steps");
        go.AddComponent<AudioSource>();
        // Every clip length differs (1, 1.1, 1.2 s and 0.5, 0.6 s), so timeLeft after a start
        // shows which clip was chosen.
        AudioClip[] grass = { Clip("g1", 1f), Clip("g2", 1.1f), Clip("g3", 1.2f) };
        AudioClip[] wood = { Clip("w1", 0.5f), Clip("w2", 0.6f) };
        var pool = Add<SoundPoolMulti>(go, p =>
        {
            p.clips = grass;
            p.variants = new[] { new SoundPoolMulti.ClipPool { name = "wood", clips = wood } };
        });
        Add<PickPoolFromMaterial>(go, p => p.moveOnSpline = walker);
        EngineHost.Step();
        // Starts at 0, which no clip length matches, so the first pass cannot fail. Each later
        // pass fails if the pool picks the same clip twice in a row.
        float last = 0f;
        for (int i = 0; i < 20; i++)
        {
            go.EndAudio();
            go.StartAudio();     // the pool is the managed sound of the object
            Assert.True(pool.isPlaying);
            Assert.NotEqual(last, pool.timeLeft);     // the clip's length tells which one played
            last = pool.timeLeft;
        }
        Assert.Same(grass, pool.clips);
        // The walker now reports the bridge spline, whose material is "wood". Invoking switched
        // makes PickPoolFromMaterial swap the pool to the variant of that name.
        walker.Spline = spline;
        walker.switched.Invoke();
        Assert.Same(wood, pool.clips);
        go.EndAudio();
        go.StartAudio();
        // Only the wood clips, 0.5 and 0.6 s, are shorter than 0.7, so this shows a wood clip
        // played.
        Assert.True(pool.timeLeft < 0.7f);
    }

    [Fact]
    public void DynamicSoundFollowsTheSpeedAndFadesOutWhenItStops()
    {
        Fresh.Start();
        var boat = new GameObject("Boat");
        var body = boat.AddComponent<Rigidbody>();
        body.useGravity = false;
        var velocity = boat.AddComponent<Velocity>();
        var go = new GameObject("Engine Sound");
        go.SetActive(false);
        var src = go.AddComponent<AudioSource>();
        src.clip = Clip("engine", 1f);
        src.loop = true;
        src.playOnAwake = false;
        var sound = go.AddComponent<DynamicSound>();
        sound.autoPlay = true;
        sound.Attack = 0.5f;   // 0 to 1 in 0.5 s
        sound.Release = 0.25f;
        // The update subscription feeds the velocity's moveSpeed into the sound, and the stop
        // subscription hears stoppedMoving.
        sound.events = new DynamicSound.Events { update = new SubscriptionFloat(), stop = new Subscription() };
        sound.events.update.Initialize(velocity, "moveSpeed");
        sound.events.stop.Initialize(velocity, "stoppedMoving");
        go.SetActive(true);
        EngineHost.Step();

        // After three frames at speed 20 the attack has only begun, so the volume sits between 0
        // and 0.3. After 0.6 s more (longer than the 0.5 s attack) it is at 1.
        body.velocity = new Vector3(20f, 0f, 0f);
        EngineHost.Step(3);
        Assert.True(src.isPlaying);
        Assert.True(src.volume > 0f && src.volume < 0.3f);
        StepTo(AudioSettings.dspTime + 0.6);
        Assert.Equal(1f, src.volume);
        // The test expects a speed of 10.5 to settle at half volume within 0.5 s.
        body.velocity = new Vector3(10.5f, 0f, 0f);
        StepTo(AudioSettings.dspTime + 0.5);
        Assert.Equal(0.5f, src.volume, 3);
        // Stopping starts the 0.25 s release: the source still plays after three frames, and by
        // 0.3 s the volume is 0 and it has stopped.
        body.velocity = Vector3.zero;
        EngineHost.Step(3);
        Assert.True(src.isPlaying);
        StepTo(AudioSettings.dspTime + 0.3);
        Assert.Equal(0f, src.volume);
        Assert.False(src.isPlaying);
    }

    [Fact]
    public void ListenerAndEmittersKeepTheirDepth()
    {
        Fresh.Start();
        new GameObject("Game").AddComponent<GameController>();
        var cam = new GameObject("Camera");
        cam.AddComponent<MainCamera>();
        // The listener is expected halfway between camera and character in x and y with z at 0:
        // (10+2)/2 = 6 and (4+0)/2 = 2 give (6, 2, 0).
        cam.transform.position = new Vector3(10f, 4f, -20f);
        var character = new GameObject("Boy");
        character.tag = "Character";
        character.transform.position = new Vector3(2f, 0f, 0f);
        new GameObject("Listener").AddComponent<MagicListener>();
        var bird = new GameObject("Bird");
        bird.transform.position = new Vector3(1f, 2f, 7f);
        bird.AddComponent<SoundEmitter>();
        EngineHost.Step(2);
        var listener = UnityEngine.Object.FindObjectOfType<MagicListener>().transform.position;
        Assert.Equal(new Vector3(6f, 2f, 0f), listener);
        Assert.Equal(new Vector3(1f, 2f, 1f), bird.transform.position);

        // Moving the tag to a new character at (-2, 0, 0) and announcing the change moves the
        // listener to the new midpoint, (10-2)/2 = 4, which gives (4, 2, 0).
        var other = new GameObject("Girl");
        character.tag = "Untagged";
        other.tag = "Character";
        other.transform.position = new Vector3(-2f, 0f, 0f);
        UnityEngine.Object.FindObjectOfType<GameController>().AnnounceCharacterChanged();
        EngineHost.Step(2);
        Assert.Equal(new Vector3(4f, 2f, 0f), UnityEngine.Object.FindObjectOfType<MagicListener>().transform.position);
    }

    [Fact]
    public void SpeedChangePlaysOncePerCrossing()
    {
        Fresh.Start();
        var boat = new GameObject("Boat");
        var body = boat.AddComponent<Rigidbody>();
        body.useGravity = false;
        var velocity = boat.AddComponent<Velocity>();
        var go = new GameObject("Splash");
        go.SetActive(false);
        var src = go.AddComponent<AudioSource>();
        src.clip = Clip("splash", 0.2f);
        src.playOnAwake = false;
        var speed = go.AddComponent<SpeedChangeSound>();
        speed.reference = new PropertyFloat();
        speed.reference.Initialize(velocity, "Speed");
        int played = 0;
        speed.onPlay.AddListener(() => played++);
        go.SetActive(true);
        // Two frames at rest let Velocity record a speed of zero before the first crossing.
        EngineHost.Step(2);
        body.velocity = new Vector3(6f, 0f, 0f);
        EngineHost.Step(2);
        Assert.Equal(1, played);
        Assert.True(src.isPlaying);
        // Going down to 3 and back to 6 plays nothing more, so 3 does not re-arm the sound. The
        // drop to 0.5 does, and the next rise to 6 plays it a second time.
        body.velocity = new Vector3(3f, 0f, 0f);
        EngineHost.Step(2);
        body.velocity = new Vector3(6f, 0f, 0f);
        EngineHost.Step(2);
        Assert.Equal(1, played);
        body.velocity = new Vector3(0.5f, 0f, 0f);
        EngineHost.Step(2);
        body.velocity = new Vector3(6f, 0f, 0f);
        EngineHost.Step(2);
        Assert.Equal(2, played);
    }

    [Fact]
    public void AnimationEventsPlayAndStopChildSounds()
    {
        Fresh.Start();
        var boy = new GameObject("Boy");
        boy.AddComponent<AnimationSound>();
        var step = new GameObject("Step Sound");
        step.transform.SetParent(boy.transform);
        var src = step.AddComponent<AudioSource>();
        src.playOnAwake = false;
        src.clip = Clip("step", 0.3f);
        EngineHost.Step();
        // RequireReceiver makes SendMessage fail if no component has the method. PlayEvent picks
        // the child by the Sound enum value and StopEvent by the child's name.
        boy.SendMessage("PlayEvent", new AnimationEvent { intParameter = (int)AnimationSound.Sound.Step }, SendMessageOptions.RequireReceiver);
        Assert.True(src.isPlaying);
        boy.SendMessage("StopEvent", new AnimationEvent { stringParameter = "Step Sound" }, SendMessageOptions.RequireReceiver);
        Assert.False(src.isPlaying);
    }

    [Fact]
    public void VideoSoundsPlayWhenTheVideoPassesTheirTime()
    {
        Fresh.Start();
        var screen = new GameObject("Video");
        var player = screen.AddComponent<UnityEngine.Video.VideoPlayer>();
        var video = screen.AddComponent<Platform.VideoPlayerPlatform>();
        var mpmp = screen.AddComponent<monoflow.MPMP>();
        var a = new GameObject("Thunder");
        var srcA = a.AddComponent<AudioSource>();
        srcA.playOnAwake = false;
        srcA.clip = Clip("thunder", 0.3f);
        var videoSound = a.AddComponent<VideoSound>();
        videoSound.video = video;
        // Both components share a trigger time of 0.5 s, one read from the engine video player and
        // the other from MPMP's CurrentPosition, which the test sets by hand.
        videoSound.playTime = 0.5f;
        var b = new GameObject("Bell");
        var srcB = b.AddComponent<AudioSource>();
        srcB.playOnAwake = false;
        srcB.clip = Clip("bell", 0.3f);
        var mpmpSound = b.AddComponent<MPMPSound>();
        mpmpSound.video = mpmp;
        mpmpSound.playTime = 0.5f;
        video.Play();
        mpmp.Playing = true;
        mpmp.CurrentPosition = 0.4;
        StepTo(0.4);
        Assert.False(srcA.isPlaying || srcB.isPlaying);
        mpmp.CurrentPosition = 0.6;
        StepTo(0.6);     // the video's own clock passes 0.5 too
        Assert.True(srcA.isPlaying && srcB.isPlaying);
        // The 0.3 s clips started near 0.6 have ended by 1.0, so the replay asserted next can only
        // come from the video going past 0.5 again.
        StepTo(1.0);
        Assert.False(srcA.isPlaying || srcB.isPlaying);
        player.time = 0.55;      // looped: through its end and on past 0.5 again
        mpmp.CurrentPosition = 0.55;
        EngineHost.Step();
        Assert.True(srcA.isPlaying && srcB.isPlaying);
    }

    [Fact]
    public void EmissionPlaysItsSoundAfterTheDelay()
    {
        Fresh.Start();
        var sound = new GameObject("Splash");
        var src = sound.AddComponent<AudioSource>();
        src.playOnAwake = false;
        src.clip = Clip("splash", 1f);
        var fountain = new GameObject("Fountain");
        var ps = fountain.AddComponent<ParticleSystem>();
        var main = ps.main;
        main.maxParticles = 10;
        var emission = fountain.AddComponent<PlaySoundOnEmission>();
        emission.soundObject = sound;
        // The asserts show the sound waiting 0.5 s after Play: silent at 0.4 and playing at 0.6.
        emission.delay = 0.5f;
        EngineHost.Step();
        ps.Play();
        StepTo(0.4);
        Assert.False(src.isPlaying);
        StepTo(0.6);
        Assert.True(src.isPlaying);
    }

    [Fact]
    public void AudioParameterIsSetByItsEventAndResetOnDestroy()
    {
        Fresh.Start();
        var mixer = new AudioMixer();
        mixer.SetFloat("Reverb", -10f);
        var trigger = new GameObject("Cave Trigger").AddComponent<Velocity>();
        var go = new GameObject("Cave");
        go.SetActive(false);
        var set = go.AddComponent<SetAudioParameter>();
        set.mixer = mixer;
        set.parameterName = "Reverb";
        set.targetParameter = 0f;
        // apply listens to the trigger's stoppedMoving event, which the test invokes by hand to
        // set Reverb to targetParameter.
        set.apply.Initialize(trigger, "stoppedMoving");
        go.SetActive(true);
        EngineHost.Step();
        trigger.stoppedMoving.Invoke();
        float v;
        mixer.GetFloat("Reverb", out v);
        Assert.Equal(0f, v);
        // Destroy only takes effect at the end of the frame, so a step runs before checking that
        // Reverb is back at -10.
        UnityEngine.Object.Destroy(go);
        EngineHost.Step();
        mixer.GetFloat("Reverb", out v);
        Assert.Equal(-10f, v);
    }

    [Fact]
    public void ShapingSoundsFollowTheShaping()
    {
        Fresh.Start();
        new GameObject("Game").AddComponent<GameController>();
        var hill = new GameObject("Hill");
        hill.SetActive(false);
        hill.AddComponent<Spline>();
        var events = hill.AddComponent<SplineEvents>();
        hill.AddComponent<TerraformPoint>();
        var sound = hill.AddComponent<ShapingSound>();
        sound.start = Clip("start", 0.1f);
        sound.stop = Clip("stop", 0.2f);
        sound.shaping = Clip("shaping", 1f);
        sound.clicks = new[] { Clip("click", 0.05f) };
        sound.shapingFadeOutTime = 0.5f;
        // The spline events call the sound's Started and Stopped by name as persistent listeners,
        // in the same way as if they were set up in the editor.
        SetEvent(events, "shapingStarted", sound, "Started");
        SetEvent(events, "shapingStopped", sound, "Stopped");
        hill.SetActive(true);
        EngineHost.Step();
        // As the asserts use them, sources[0] plays the one-shot start and stop clips and
        // sources[1] the shaping loop.
        var sources = hill.GetComponents<AudioSource>();
        events.ShapingStarted();
        Assert.True(sources[0].isPlaying && sources[1].isPlaying);
        EngineHost.Step();
        Assert.Equal(1f, sources[1].volume);      // the loop starts loud
        StepTo(AudioSettings.dspTime + 0.5);
        Assert.Equal(0f, sources[1].volume);      // and fades out while nothing changes
        events.ShapingStopped();
        Assert.False(sources[1].isPlaying);
        // The 0.2 s stop clip is still playing 0.15 s later and has ended 0.1 s after that. Had
        // the second ShapingStopped restarted it at 0.15, it would still be playing at 0.25.
        StepTo(AudioSettings.dspTime + 0.15);
        events.ShapingStopped();                  // not shaping any more: no second stop sound
        Assert.True(sources[0].isPlaying);
        StepTo(AudioSettings.dspTime + 0.1);
        Assert.False(sources[0].isPlaying);
    }

    /// <summary>
    /// Reads a UnityEvent field by name through Fresh.Field, because the field is not reachable
    /// from here, and adds a persistent listener that calls the target's method by name.
    /// </summary>
    static void SetEvent(object owner, string field, UnityEngine.Object target, string method)
    {
        var e = (UnityEngine.Events.UnityEventBase)Fresh.Field(owner, field).GetValue(owner);
        e.AddPersistentListener(target, method);
    }

    [Fact]
    public void SectionSteersItsAnimationToTheNearestGridPoint()
    {
        Fresh.Start();
        new GameObject("Metronome").AddComponent<Metronome>();
        var animator = new GameObject("Music").AddComponent<Animator>();
        var sequencer = ScriptableObject.CreateInstance<MusicSequencer>();
        animator.AddBehaviour(sequencer);
        var a = ScriptableObject.CreateInstance<MusicSection>();
        a.audioClip = Clip("A", 8f);
        sequencer.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        a.OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);   // music starts at 2 s, a 1 s state loops once per 2 s bar
        // The state is restarted at 3.15 so that, at 4.1, its phase (0.95) and the music's phase
        // in the bar (0.05) lie 0.1 apart across the wrap.
        StepTo(3.15);
        animator.Play("A");
        StepTo(4.1);     // music 0.05 into the bar, the animation at 0.95: behind by 0.1, not ahead by 0.9
        a.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(animator.speed > 0.5f);
        StepTo(5.85);
        // Speed is reset to 1 and the state restarted at 5.85, so the earlier steering does not
        // carry into the second case. At 5.9 the music is 1.9 s into the bar that began at 4.0.
        animator.speed = 1f;
        animator.Play("A");
        StepTo(5.9);     // music at 0.95, the animation wrapped to 0.05: ahead by 0.1
        a.OnStateUpdate(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(animator.speed < 0.5f);
    }
}
