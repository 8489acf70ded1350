/*
 * Runs a level's end transition: it locks puzzle input, brings the character to the transition
 * point, then turns on a scripted Animator. Public methods let that animation or UnityEvents pause
 * and resume, drive the bus, pose, hide or move the character, play a video, strike lightning, and
 * set camera and input state. Start caches the main camera, the character tagged "Character" with
 * its Animator, and the starting zoom settings. OnCharacterChanged refreshes the character
 * references. StartTransition either starts the animation at once or sends the character along a
 * spline and starts it on arrival. While speedZoomFactor is positive, Update blends the camera's
 * zoom and position toward cameraTarget.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityDebugger;
using DigitalRuby.ThunderAndLightning;

public class EndTransitionController : MonoBehaviour
{
	public Animator animator;
	public Platform.VideoPlayerPlatform videoPlayer;
    Camera cam;
    MoveOnSpline characterMovement;
    Animator characterAnimator;
    SpeedZoom speedZoom;
    Vector2 initalSpeedZoomTo;
    Follow follow;
    float initialLookAheadFactor;
    Vector3 initialFollowOffset;
    Transform cameraTarget;
    Collider trigger;
    public UnityEvent started;
    public UnityEvent startedAnimation;
    /// <summary>
    /// Set the first frame speedZoomFactor is positive and never cleared, so the follow offset is
    /// captured only once.
    /// </summary>
    bool speedZoomAnimated;
    [Button("StartAnimation")]
    public ButtonCallback startAnimation;
    [Button("StartAnimationNoPauses")]
    public ButtonCallback startAnimationWithoutPauses;
    bool skipPauses = false;
    /// <summary>
    /// At zero or below Update leaves the camera alone. Above zero it is the blend weight, where 1
    /// puts the camera exactly on cameraTarget.
    /// </summary>
    public float speedZoomFactor = -1f;

    public enum OldManAnimations
    {
        rest, getUp, sitStrokeBeard, sitLeanBack, sitLookUp, sitLookBack, sitBreatheDeep, sitHeadInHands, sitLookForward, sitStrokeBeardHappy, sitLookUpHappy
    }

    void Start()
    {
        cam = Camera.main;
        characterMovement = GameObject.FindGameObjectWithTag("Character").GetComponent<MoveOnSpline>();
        characterAnimator = characterMovement.GetComponent<Animator>();
        if (videoPlayer != null)
        {
            videoPlayer.Prepare();
        }
        else
            Debug.LogWarning(gameObject.GetPath() + " has no videoplayer set so can't prepare and or play it");

        SingletonBehavior<GameController>.Instance.characterChanged.AddListener(OnCharacterChanged);
        speedZoom = MainCamera.Instance.GetComponent<SpeedZoom>();
        if (speedZoom != null)
        {
            // Copies the two elements into a new Vector2, because Update writes into the same
            // array and would otherwise overwrite the baseline it lerps from.
            initalSpeedZoomTo = new Vector2(speedZoom.speedToZoomFactor.to[0], speedZoom.speedToZoomFactor.to[1]);
        }
        follow = MainCamera.Instance.GetComponent<Follow>();
        cameraTarget = transform.Find("Waggon 1/Camera Position");
        Transform trTrigger = transform.Find("Trigger");
        if (trTrigger != null)
        {
            trigger = trTrigger.GetComponent<Collider>();
        }
    }

    void Update()
    {
        if (speedZoomFactor > 0f)
        {
            if (!speedZoomAnimated)
            {
                follow.enabled = false;
                // Taken once, before any blending, so the lerp always starts from where Follow
                // left the camera.
                initialFollowOffset = MainCamera.Instance.transform.position - cameraTarget.position;
                speedZoomAnimated = true;
            }
            // For example, with speedZoomFactor 0.5 and initial zoom targets (0.2, 0.6), the zoom
            // targets become (0.6, 0.8).
            Vector2 scale = Vector2.Lerp(initalSpeedZoomTo, Vector2.one, speedZoomFactor);
            speedZoom.speedToZoomFactor.to[0] = scale[0];
            speedZoom.speedToZoomFactor.to[1] = scale[1];
            // For example, a starting offset of (0, 2, -10) at factor 0.5 becomes (0, 1, -5), so
            // the camera closes half the distance to the target.
            Vector3 offset = Vector3.Lerp(initialFollowOffset, Vector3.zero, speedZoomFactor);
            MainCamera.Instance.transform.position = cameraTarget.position + offset;
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        StartTransition();

        Collider transitionColl = GetComponent<Collider>();
        if (transitionColl != null)
        {
            transitionColl.enabled = false;
        }
    }

    public void StartTransition()
    {
        MoveOnSplineTo moveTo = GetComponent<MoveOnSplineTo>();
        // With no targets there is nothing to walk to, so the animation starts at once. In this
        // case the Trigger child collider is left enabled.
        if (moveTo.targets.Length == 0)
        {
            GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().DisablePuzzleInput();
            started.Invoke();
            StartAnimation();
            return;
        }
        if (moveTo.mover == null)
        {
            moveTo.mover = characterMovement;
        }
        moveTo.Move();

        // If the move fails, the method returns without locking input or raising started, so the
        // transition can be attempted again.
        if (!moveTo.success)
        {
            Debugger.LogWarning(gameObject.GetPath() + " couldn't send character to target ");
            return;
        }

        // StartAnimation removes this listener itself, so arriving at a target starts the
        // animation only once.
        moveTo.targetReached.AddListener(StartAnimation);

        if (trigger != null)
        {
            trigger.enabled = false;
        }

        GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().DisablePuzzleInput();
        started.Invoke();
    }

    public void MoveOn()
    {
        SingletonBehavior<GameController>.Instance.AnnouceCameraChanged();
        MoveOnSplineTo moveTo = GetComponent<MoveOnSplineTo>();
        if (moveTo.mover == null)
        {
            moveTo.mover = characterMovement;
        }
        // Lets the character walk off screen as the transition moves on.
        characterMovement.navigator.stayOnScreen = false;
        moveTo.Move();
    }

    public void BusDriving(bool driving)
    {
        Animator busAnimator = transform.Find("Bus").GetComponent<Animator>();
        busAnimator.SetBool("driving", driving);
    }

    public void BusStartDriving()
    {
        BusDriving(true);
    }

    public void BusStopDriving()
    {
        BusDriving(false);
    }

    public void StartAnimation()
    {
        // Every route into the animation passes through here, whether from the no-target branch,
        // the targetReached listener or the inspector buttons, so the level stats are notified
        // each time.
        SingletonBehavior<LevelStats>.Instance.EndTransitionStarted();
        animator.enabled = true;
        MoveOnSplineTo moveTo = GetComponent<MoveOnSplineTo>();
        moveTo.targetReached.RemoveListener(StartAnimation);
        startedAnimation.Invoke();
    }

    public void StartAnimationNoPauses()
    {
        // Only ever set to true in this class. After this call, PauseAnimator does nothing and
        // ContinueRoutine does not wait for a pause.
        skipPauses = true;
        StartAnimation();
    }

    public void SwapBackground()
    {
        Debugger.LogWarning("SwapBackground is deprecated and empty. You should remove it wherever it's used");
    }

    public void ReadyForNextLevel()
    {
        GameObject.Find("WinCanvas").GetComponent<Canvas> ().enabled = true;
    }

    public void transitToMemory()
    {
        Debugger.LogWarning("transitToMemory is deprecated and empty. You should remove it wherever it's used");
    }

    public void EndMemory()
    {
        Debugger.LogWarning("EndMemory is deprecated and empty. You should remove it wherever it's used");
    }

    public void StopAnimatingCamera()
    {
        cam.GetComponent<Follow>().Target = null;
    }

    public void PauseAnimator()
    {
        if (!skipPauses)
        {
            animator.speed = 0f;
        }
    }

    public void Continue()
    {
        animator.speed = 1f;
    }

    public void ContinueWithRoutine()
    {
        StartCoroutine(ContinueRoutine());
    }

    /// <summary>
    /// Waits until the animator is actually paused before resuming. This way a continue that
    /// arrives before its pause is not lost. With pauses skipped there is nothing to wait for.
    /// </summary>
    IEnumerator ContinueRoutine()
    {
        while (!skipPauses && animator.speed > 0f)
        {
            Debugger.Log("wanting to conintue but the animator wasn't paused. checking again next frame. t: " + Time.time);
            yield return null;
        }

        animator.speed = 1f;
    }

    public bool IsPaused()
    {
        // Speed is only ever set to 0 or 1 in this class, so exact comparison is enough.
        return animator.speed == 0f;
    }

    public void PlayVideo()
    {
        if (videoPlayer == null)
            return;

        if (videoPlayer.isPrepared)
        {
            videoPlayer.Play();
        }
        else
        {
            // The handler is subscribed before Prepare is called, so a prepare that completes
            // immediately still triggers playback.
            videoPlayer.prepareCompleted += OnVideoLoaded;
            videoPlayer.Prepare();
        }
    }

    public void OnVideoLoaded(Platform.VideoPlayerPlatform player)
    {
        // Unsubscribing first means each prepare started by PlayVideo leads to at most one Play.
        videoPlayer.prepareCompleted -= OnVideoLoaded;
        player.Play();
    }

    void OldManRest()
    {
        OldManStartAnimation(OldManAnimations.rest);
    }

    public void SendCameraMoveDone()
    {
        SingletonBehavior<GameController>.Instance.AnnouceCameraChanged();
    }

    public void StartMusicTransition()
    {
        MusicTransition.PlayAllActive();
    }

    public void TurnOffAnimator()
    {
        animator.enabled = false;
    }

    public void OldManStartAnimation(OldManAnimations value)
    {
        if (characterAnimator == null)
        {
            return;
        }

        // Clears every pose bool first, so at most one sit pose is active after this call.
        OldManResetAnimationParameters();
        string stringValue = string.Empty;
        switch (value)
        {
            // Rest and get-up are fired as triggers. Every other value is a bool parameter that
            // stays true until the next reset.
            case OldManAnimations.rest:
            case OldManAnimations.getUp:
                // Animator parameter names are the spaced forms, for example getUp becomes "get
                // up".
                stringValue = AddSpacesToString(value.ToString());
                characterAnimator.SetTrigger(stringValue);
                break;

            default:
                stringValue = AddSpacesToString(value.ToString());
                characterAnimator.SetBool(stringValue, true);
                break;
        }
    }

    public void HideOldMan()
    {
        Transform visuals = characterAnimator.transform.Find("Visuals");
        if (visuals != null)
        {
            visuals.gameObject.SetActive(false);
        }
    }
    public void ShowOldMan()
    {
        Transform visuals = characterAnimator.transform.Find("Visuals");
        if (visuals != null)
        {
            visuals.gameObject.SetActive(true);
        }
    }

    public void ResetPitchOldMan()
    {
        Transform audioSourceTr = characterAnimator.transform.Find("Step Sound");
        if (audioSourceTr != null)
        {
            AudioSource audioSource = audioSourceTr.GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.pitch = 1f;
            }
        }
    }

    void OldManResetAnimationParameters()
    {
        foreach (OldManAnimations value in Enum.GetValues(typeof(OldManAnimations)))
        {
            switch (value)
            {
                case OldManAnimations.rest:
                case OldManAnimations.getUp:
                    break;

                default:
                    string stringValue = AddSpacesToString(value.ToString());
                    characterAnimator.SetBool(stringValue, false);
                    break;
            }
        }
    }

    void TeleportOldManToLake()
    {
        Transform newSpline = transform.Find("The Dive/Layer (13)/Lake Beach Spline");
        if (newSpline != null)
        {
            Spline spline = newSpline.GetComponent<Spline>();
            if (spline != null)
            {
                // Places the character at 0.49 on the lake spline, then sends it to 0.51.
                float from = 0.49f;
                characterMovement.Set(spline, from);
                characterMovement.MoveTo(new SplinePosition(spline, from + 0.02f), true);
            }
        }
        Transform sitDownSoundTr = characterAnimator.transform.Find("Sit Down Sound");
        if (sitDownSoundTr != null)
        {
            sitDownSoundTr.GetComponent<AudioSource>().enabled = false;
        }
        HideOldMan();
    }

    /// <summary>
    /// Puts a space before each character that is not lowercase and lowercases it. For example,
    /// "sitStrokeBeardHappy" becomes "sit stroke beard happy" and "rest" stays "rest". A leading
    /// uppercase letter or a digit would also get a space in front.
    /// </summary>
    public string AddSpacesToString(string s)
    {
        string retVal = string.Empty;
        for (int i = 0; i < s.Length; i++)
        {
            if (char.IsLower(s[i]))
            {
                retVal += s[i];
            }
            else
            {
                retVal += " " + s[i].ToString().ToLower();
            }
        }
        return retVal;
    }

    void OnCharacterChanged()
    {
        // Start caches the tagged character once, so these references must be refreshed whenever
        // the game swaps characters.
        characterMovement = GameObject.FindGameObjectWithTag("Character").GetComponent<MoveOnSpline>();
        characterAnimator = characterMovement.GetComponent<Animator>();
    }

    public void LightningStrike()
    {
        Transform thunderTrans = transform.Find("Thunder And Lightning");
        if (thunderTrans != null)
        {
            ThunderAndLightning thunder = thunderTrans.GetComponent<ThunderAndLightning>();
            if (thunder != null)
            {
                thunder.Strike();
            }
        }
    }

    public void MagicListenerCameraOnly()
    {
        MagicListener listener = GameObject.FindObjectOfType<MagicListener>();
        // A factor of 1 makes the listener take its influence from the camera only.
        listener.cameraInfluenceFactor = 1f;
    }

    public void LockInput()
    {
        if (SingletonBehavior<GameController>.Instance != null)
        {
            SingletonBehavior<GameController>.Instance.LockInput = true;
        }
    }

    public void UnlockInput()
    {
        if (SingletonBehavior<GameController>.Instance != null)
        {
            SingletonBehavior<GameController>.Instance.LockInput = false;
        }
    }
}
