/*
 * Plays the intro, ending, tutorial and on-screen hint sequences through to their ends. All but
 * the hint-fading test first build a level with Level: a game controller, stats objects, a main
 * camera and a straight ground spline. They then call each sequence's entry points as triggers,
 * animation events and input would, and advance frames with Fresh.Frames. After that they check
 * camera position, input permission, animator parameters and the active scene. Walker and Spot
 * place objects on the shared ground spline, so they only work after Level has set the fields.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using DigitalRuby.ThunderAndLightning;
using Xunit;

/// <summary>
/// Intro, ending and tutorial (job 15): the scripted sequences run from their starts (trigger,
/// level and animation events, the player's input) to their ends, on a level built as the scenes
/// hold it.
/// </summary>
public class SequencesTests
{
    /// <summary>
    /// Set by Level; the tests read input permission, camera-move events and pause and shaping
    /// calls through it.
    /// </summary>
    GameController gc;
    /// <summary>
    /// Main camera from Level; the intro and ending tests compare its position against camera
    /// targets.
    /// </summary>
    Camera cam;
    /// <summary>
    /// Ground spline from Level; Walker, Spot and the SplinePosition targets all refer to it.
    /// </summary>
    Spline ground;

    /// <summary>Game controller with the level list, level stats, the main camera and the ground spline.</summary>
    void Level()
    {
        // Gives every build scene index its own non-null colour entry, so the list is as long as
        // the scene list.
        var list = Fresh.LevelListOfTheBuildScenes();
        list.levelColors = new LevelList.LevelColors[Scenes.BuildScenes.Length];
        for (int i = 0; i < list.levelColors.Length; i++)
            list.levelColors[i] = new LevelList.LevelColors();
        // The controller stays inactive until its tag, component and level list are set, so
        // GameController wakes with its level list already assigned.
        var controller = Fresh.Inactive("Game Controller");
        controller.tag = "GameController";
        gc = controller.AddComponent<GameController>();
        Fresh.SetField(gc, "levelList", list);
        controller.SetActive(true);
        var stats = new GameObject("Stats");
        stats.AddComponent<StatsManager>();
        stats.AddComponent<AnalyticsManagerDummy>();
        stats.AddComponent<LevelStats>();
        // At z = -20 the camera looks down the spline from in front. MoveCameraTo and Follow are
        // the components the ending hands the camera between.
        cam = Fresh.MainCamera(new Vector3(0, 0, -20));
        cam.gameObject.AddComponent<MoveCameraTo>();
        cam.gameObject.AddComponent<Follow>();
        // Runs from x = -10 to x = 10, and the assertions read positions as x = -10 + 20 ×
        // parameter. For example, 0.5 gives x = 0 and 0.8 gives x = 6.
        ground = Fresh.StraightSpline("Ground", new Vector3(-10, 0, 0), new Vector3(10, 0, 0));
    }

    /// <summary>
    /// Builds a character tagged "Character" with a box collider and a kinematic rigidbody, so it
    /// can set off trigger colliders. It moves along the ground at speed 10, starting from the
    /// given parameter.
    /// </summary>
    MoveOnSpline Walker(string name, float parameter)
    {
        var body = new GameObject(name);
        body.tag = "Character";
        body.AddComponent<BoxCollider>();
        body.AddComponent<Rigidbody>().isKinematic = true;
        body.AddComponent<Animator>();
        var walker = body.AddComponent<MoveOnSpline>();
        walker.speed = 10;
        walker.Set(ground, parameter);
        return walker;
    }

    /// <summary>
    /// A SplineAligned marker on the ground, used as a teleport target or walking goal.
    /// </summary>
    SplineAligned Spot(float parameter)
    {
        var spot = new GameObject("Spot").AddComponent<SplineAligned>();
        spot.Set(ground, parameter);
        return spot;
    }

    [Fact]
    public void IntroHandsTheCameraFromTheIntroCameraToTheGameAndFreesInput()
    {
        Fresh.Start();
        Level();
        var root = new GameObject("Level");
        var intro = Fresh.Child(root, "Intro");
        var introCamera = Fresh.Child(intro, "Intro Camera");
        var introCam = intro.AddComponent<IntroCamera>();
        var controller = intro.AddComponent<IntroController>();
        var start = Fresh.Child(Fresh.Child(root, "Camera Targets"), "01 Start Game").AddComponent<CameraTarget>();
        start.transform.position = new Vector3(4, 1, -15);
        var actor = Walker("Old Man", 0.1f);
        var acting = actor.gameObject.AddComponent<IntroCharacterActing>();
        acting.armWithPost = Fresh.Child(actor.gameObject, "Arm With Post").AddComponent<MeshRenderer>();
        acting.armWithoutPost = Fresh.Child(actor.gameObject, "Arm").AddComponent<MeshRenderer>();
        acting.teleportTarget = Spot(0.5f);
        acting.nextActor = new GameObject("Next Actor");
        acting.nextActor.SetActive(false);
        var nextAnimator = acting.nextActor.AddComponent<Animator>();
        // Counts cameraMoveDone events; the intro is expected to raise two by its end.
        int cameraDone = 0;
        gc.cameraMoveDone.AddListener(() => cameraDone++);
        // Input is turned off first, so that EndIntro turning movement and terraforming back on
        // can be seen.
        gc.DisablePuzzleInput();
        Fresh.Frames(1);
        Assert.False(acting.armWithPost.enabled);

        // While following, the main camera copies every move of the intro camera; after
        // CameraFollowStop it goes to the "01 Start Game" target and ignores them.
        introCam.CameraFollowStart();
        introCamera.transform.position = new Vector3(-3, 2, -30);
        Fresh.Frames(1);
        Assert.Equal(new Vector3(-3, 2, -30), cam.transform.position);

        // GetPost only sets the animator flag; the arm holding the post is swapped in once the
        // "Get Post" state actually plays.
        acting.GetPost();
        Fresh.Frames(2);
        Assert.True(actor.GetComponent<Animator>().GetBool("get post"));
        Assert.True(acting.armWithoutPost.enabled);
        actor.GetComponent<Animator>().Play("Get Post");
        Fresh.Frames(1);
        Assert.True(acting.armWithPost.enabled);
        Assert.False(acting.armWithoutPost.enabled);

        // The first call activates the next actor and the second sets its "start" flag.
        acting.ActivateNextActor();
        Assert.True(acting.nextActor.activeSelf);
        acting.ActivateNextActor();
        Assert.True(nextAnimator.GetBool("start"));
        // The walk toward 0.9 is cut short: TeleportHome stops the movement and puts the actor on
        // Spot(0.5), at x = 0.
        actor.MoveTo(new SplinePosition(ground, 0.9f));
        Fresh.Frames(10);
        acting.TeleportHome();
        Assert.False(actor.moving);
        Assert.Equal(0f, actor.transform.position.x, 3);

        introCam.CameraFollowStop();
        introCamera.transform.position = new Vector3(9, 9, -9);
        Fresh.Frames(1);
        Assert.Equal(new Vector3(4, 1, -15), cam.transform.position);
        controller.EndIntro();
        Assert.True(gc.AllowMovement && gc.AllowTerraforming);
        Assert.Equal(2, cameraDone);
    }

    [Fact]
    public void EndingWalksToItsSpotPlaysStrikesAndOffersTheNextLevelOnATap()
    {
        Fresh.Start();
        // Boots into the saved level, so tapping after the ending should load the scene after "01
        // Meadow".
        Fresh.BootIntoTheSavedLevel();
        Assert.Equal("01 Meadow", SceneManager.GetActiveScene().name);
        Level();
        var character = Walker("Character", 0.1f);
        var zoom = cam.gameObject.AddComponent<SpeedZoom>();
        // Maps speed 0..10 to zoom 1..3. The ending later scales the upper bound by
        // speedZoomFactor.
        zoom.speedToZoomFactor = new MapFloat(0, 10, 1, 3);
        var winCanvas = new GameObject("WinCanvas").AddComponent<Canvas>();
        winCanvas.enabled = false;
        new GameObject("Tap To Continue").AddComponent<TapToContinue>();

        // The ending is built inactive, so every field is assigned before its components wake.
        var ending = new GameObject("End Transition");
        ending.SetActive(false);
        ending.AddComponent<BoxCollider>().isTrigger = true;
        var animator = ending.AddComponent<Animator>();
        animator.enabled = false;
        var controller = ending.AddComponent<EndTransitionController>();
        controller.animator = animator;
        // The character walks to parameter 0.8, which is x = 6.
        ending.AddComponent<MoveOnSplineTo>().targets = new[] { Spot(0.8f) };
        // The waggon's camera position is the point the camera should reach when speedZoomFactor
        // is 1.
        Fresh.Child(Fresh.Child(ending, "Waggon 1"), "Camera Position").transform.position = new Vector3(6, 0, -10);
        // In manual mode the thunder strikes only when called, so exactly one strike can be
        // counted.
        var thunder = Fresh.Child(ending, "Thunder And Lightning").AddComponent<ThunderAndLightning>();
        thunder.manualMode = true;
        thunder.startPoint = Fresh.Child(thunder.gameObject, "Start").transform;
        thunder.endPoint = Fresh.Child(thunder.gameObject, "End").transform;
        thunder.endPoint.position = new Vector3(0, -10, 0);
        thunder.LightningBoltScript = Fresh.Child(thunder.gameObject, "Bolt").AddComponent<LightningBoltPrefabScript>();
        var video = Fresh.Child(ending, "Video");
        video.AddComponent<VideoPlayer>();
        controller.videoPlayer = video.AddComponent<Platform.VideoPlayerPlatform>();
        ending.SetActive(true);
        int started = 0, animationStarted = 0;
        controller.started.AddListener(() => started++);
        controller.startedAnimation.AddListener(() => animationStarted++);
        Fresh.Frames(1);

        // The walk from x = -8 to x = 0 enters the trigger box at the origin. The ending then
        // takes input away and disables its trigger so it cannot start twice. Afterwards it walks
        // the character on to x = 6 and starts the animator.
        character.MoveTo(new SplinePosition(ground, 0.5f));
        Fresh.Frames(60);
        Assert.Equal(1, started);
        Assert.False(gc.AllowMovement || gc.AllowTerraforming);
        Assert.False(ending.GetComponent<BoxCollider>().enabled);
        Assert.Equal(0, animationStarted);
        Fresh.Frames(40);
        Assert.Equal(6f, character.transform.position.x, 2);
        Assert.Equal(1, animationStarted);
        Assert.True(animator.enabled);

        // The ending animation's events, in their order.
        controller.ContinueWithRoutine();
        Fresh.Frames(3);
        // The pause lasts a single frame, and the animator runs again on the next one.
        controller.PauseAnimator();
        Assert.True(controller.IsPaused());
        Fresh.Frames(1);
        Assert.False(controller.IsPaused());
        var pose = character.GetComponent<Animator>();
        // Each call sets its own animator flag and clears the previous one, so only one pose is
        // active at a time.
        controller.OldManStartAnimation(EndTransitionController.OldManAnimations.sitStrokeBeard);
        Assert.True(pose.GetBool("sit stroke beard"));
        controller.OldManStartAnimation(EndTransitionController.OldManAnimations.getUp);
        Assert.True(pose.GetBool("get up"));
        Assert.False(pose.GetBool("sit stroke beard"));

        // The animation drives speedZoomFactor: the camera goes over to the waggon and the zoom flattens.
        controller.speedZoomFactor = 0.5f;
        Fresh.Frames(1);
        Assert.False(cam.GetComponent<Follow>().enabled);
        // At factor 0.5 the camera sits halfway between its start (0, 0, -20) and the waggon (6,
        // 0, -10), at (3, 0, -15), with Follow turned off.
        Assert.Equal(new Vector3(3, 0, -15), cam.transform.position);
        // The zoom range's upper bound goes from 3 toward 1: 1 + (3 - 1) × 0.5 = 2.
        Assert.Equal(new[] { 1f, 2f }, zoom.speedToZoomFactor.to);
        controller.speedZoomFactor = 1f;
        Fresh.Frames(1);
        Assert.Equal(new Vector3(6, 0, -10), cam.transform.position);
        controller.LightningStrike();
        Assert.Equal(1, thunder.LightningBoltScript.StrikeCount);
        controller.PlayVideo();
        Fresh.Frames(3);
        Assert.True(controller.videoPlayer.isPlaying);
        Fresh.Frames(60);
        // A tap before ReadyForNextLevel must not change the scene.
        Fresh.Tap();
        Assert.Equal("01 Meadow", SceneManager.GetActiveScene().name);
        controller.ReadyForNextLevel();
        Assert.True(winCanvas.enabled);

        // Once the win canvas is showing, a tap loads the next build scene within 300 frames.
        Fresh.Tap();
        Fresh.Frames(300);
        Assert.Equal("02 River", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TutorialBouncesShowsTheDragHintLaterAndStopsAfterALongDrag()
    {
        Fresh.Start();
        Level();
        new GameObject("Input").AddComponent<InputManager>();
        var body = new GameObject("Character");
        body.tag = "Character";
        body.AddComponent<BoxCollider>();
        body.AddComponent<Character>().Set(ground, 0.1f);
        var hill = new GameObject("Hill");
        // The hill is inactive while the tutorial is wired, so bounceEverySeconds and the hint
        // canvas are in place when it wakes.
        hill.SetActive(false);
        hill.AddComponent<TerraformPoint>();
        var animator = hill.AddComponent<Animator>();
        var tutorial = hill.AddComponent<TutorialController>();
        tutorial.bounceEverySeconds = 1;
        var canvas = Fresh.Child(hill, "Drag Hint Canvas");
        var icon = Fresh.Child(canvas, "Drag Hint Icon").AddComponent<Image>();
        hill.SetActive(true);
        Fresh.Frames(1);
        // The animator stays off until the bounce is started.
        Assert.False(animator.enabled);

        var played = new System.Collections.Generic.List<string>();
        tutorial.StartHillBounce();
        // Bounces once a second, for up to 600 frames or until three triggers are seen. Each
        // trigger is reset as soon as it is read, so every firing is counted once.
        for (int frame = 0; frame < 600 && played.Count < 3; frame++)
        {
            Fresh.Frames(1);
            foreach (var name in new[] { "Tutorial1", "Tutorial2" })
            {
                if (animator.GetBool(name))
                {
                    played.Add(name);
                    animator.ResetTrigger(name);
                    Assert.True(animator.enabled);
                    canvas.SetActive(true); // the bounce animation shows the hint
                }
            }
            // A short drag in between leaves the tutorial running.
            if (frame == 80)
                gc.AnnounceShaping();
            if (frame == 100)
                gc.AnnounceShapingDone();
        }
        Assert.Equal(new[] { "Tutorial1", "Tutorial1", "Tutorial2" }, played);
        // Pausing hides the drag hint icon, and resuming shows it again.
        gc.PauseGame(gc, true);
        Assert.False(icon.enabled);
        gc.PauseGame(gc, false);
        Assert.True(icon.enabled);

        // This 40-frame drag, unlike the 20-frame one above, ends the tutorial. The animator goes
        // off, the hint closes, and no trigger fires over the next 300 frames.
        gc.AnnounceShaping();
        Fresh.Frames(40);
        gc.AnnounceShapingDone();
        Assert.False(animator.enabled);
        Assert.False(canvas.activeSelf);
        Fresh.Frames(300);
        Assert.False(animator.GetBool("Tutorial1") || animator.GetBool("Tutorial2"));
        Assert.False(animator.enabled);
    }

    [Fact]
    public void DragHintFadesOnADragAndTapHintOnATap()
    {
        Fresh.Start();
        var dragHint = new GameObject("Drag Hint").AddComponent<FadeOutUIOnDrag>();
        var dragImage = Fresh.Child(dragHint.gameObject, "Icon").AddComponent<Image>();
        var tapHint = new GameObject("Tap Hint").AddComponent<FadeOutUIOnTap>();
        var tapImage = tapHint.gameObject.AddComponent<Image>();
        // The pointer starts at (500, 500), so the later move to (520, 500) is a 20-pixel drag.
        Input.SetMousePosition(new Vector3(500, 500, 0));
        Fresh.Frames(1);

        // A tap fades the tap hint out completely within 40 frames and leaves the drag hint fully
        // visible.
        Fresh.Tap();
        Fresh.Frames(40);
        Assert.True(dragImage.enabled);
        Assert.Equal(1f, dragImage.color.a);
        Assert.False(tapImage.enabled);
        Assert.Equal(0f, tapImage.color.a);

        // With the button held, the pointer moves 20 pixels. The drag hint is part-faded after 15
        // frames and disabled at zero alpha after 20 more.
        Input.SetMouseButton(0, true);
        Fresh.Frames(1);
        Input.SetMousePosition(new Vector3(520, 500, 0));
        Fresh.Frames(15);
        Assert.InRange(dragImage.color.a, 0.1f, 0.9f);
        Fresh.Frames(20);
        Assert.False(dragImage.enabled);
        Assert.Equal(0f, dragImage.color.a);
    }

    [Fact]
    public void EndSwitchStateExitReportsTheSwitchFinished()
    {
        Fresh.Start();
        Level();
        var walker = Walker("Character", 0.5f);
        var movement = walker.gameObject.AddComponent<MovementController>();
        movement.animator = walker.GetComponent<Animator>();
        int finished = 0;
        movement.switchFinished.AddListener(() => finished++);
        Fresh.Frames(1);
        // OnStateExit reports switchFinished only for the animator of a MovementController. The
        // second call, on an unrelated animator, leaves the count at 1.
        var state = ScriptableObject.CreateInstance<EndSwitchBehaviour>();
        state.OnStateExit(walker.GetComponent<Animator>(), new AnimatorStateInfo(), 0);
        state.OnStateExit(new GameObject("Other").AddComponent<Animator>(), new AnimatorStateInfo(), 0);
        Assert.Equal(1, finished);
    }
}
