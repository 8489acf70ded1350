/*
 * Each test resets the engine with Fresh.Start, builds only the pieces it needs, steps frames with
 * Fresh.Frames and then checks camera and character positions, controller flags and how often
 * events fired. Level fills the shared fields, which the tests and Spot then read, so Level must
 * run after Fresh.Start and before Spot. Objects whose settings must be in place before their
 * start-up code runs are built inactive and switched on afterwards. Tests step one or two frames
 * after wiring so that start-up has run before anything moves.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The camera (job 13): trigger areas, camera targets and their moves, player and scripted
/// cameras, following, zooming and shaking, on a level built as the scenes hold it.
/// </summary>
public class CameraTests
{
    /// <summary>
    /// Filled by Level; Fresh.Start begins with no objects, so each test calls Level after it.
    /// </summary>
    GameController gc;
    Camera cam;
    MoveCameraTo mover;
    MoveOnSpline character;
    /// <summary>
    /// Straight from x = -10 to x = 30, so parameter p lies at x = -10 + 40p: 0.25 is 0, 0.35 is 4,
    /// 0.375 is 5, 0.5 is 10, 0.65 is 16, 0.75 is 20.
    /// </summary>
    Spline ground;

    /// <summary>Game controller, level stats, the main camera with its mover, and the character on the ground spline.</summary>
    void Level(Vector3 cameraPosition)
    {
        // Tagged as the scenes hold it; tests listen to this controller's camera events and read
        // its AllowMovement and LockInput.
        var controller = new GameObject("Game Controller");
        controller.tag = "GameController";
        gc = controller.AddComponent<GameController>();
        // LevelStats.Instance is read later to check which camera target is current.
        var stats = new GameObject("Stats");
        stats.AddComponent<StatsManager>();
        stats.AddComponent<AnalyticsManagerDummy>();
        stats.AddComponent<LevelStats>();
        cam = Fresh.MainCamera(cameraPosition);
        // The mover does the smooth moves that camera targets and trigger areas start; its
        // isMoving and Duration are asserted.
        mover = cam.gameObject.AddComponent<MoveCameraTo>();
        ground = Fresh.StraightSpline("Spline", new Vector3(-10, 0, 0), new Vector3(30, 0, 0));
        var body = new GameObject("Character");
        body.tag = "Character";
        // A collider with a kinematic rigidbody lets trigger areas register the character while
        // MoveOnSpline, not physics, moves it.
        body.AddComponent<BoxCollider>();
        body.AddComponent<Rigidbody>().isKinematic = true;
        character = body.AddComponent<MoveOnSpline>();
        character.speed = 10;
        character.Set(ground, 0.25f);
    }

    /// <summary>
    /// Creates a named object at the position and adds T; used for targets, trigger boxes and plain
    /// transforms.
    /// </summary>
    static T Place<T>(string name, Vector3 position) where T : Component
    {
        var go = new GameObject(name);
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A marker on the ground spline used as the place a trigger area sends the character after a
    /// camera move; 0.65 gives x = 16.
    /// </summary>
    SplineAligned Spot(float parameter)
    {
        var spot = new GameObject("Character Target").AddComponent<SplineAligned>();
        spot.Set(ground, parameter);
        return spot;
    }

    [Fact]
    public void TriggerAreaEnteredByTheCharacterMovesTheCameraToTheSideItLeadsTo()
    {
        Fresh.Start();
        Level(new Vector3(0, 0, -10));
        var left = Place<CameraTarget>("Left", new Vector3(0, 0, -10));
        var right = Place<CameraTarget>("Right", new Vector3(20, 0, -10));
        // Trigger box centred at x = 10 and 2 wide, so the character reaches it walking from x = 0
        // to x = 10.
        var area = Place<BoxCollider>("Camera Trigger", new Vector3(10, 0, 0));
        area.isTrigger = true;
        area.size = new Vector3(2, 10, 10);
        var trigger = area.gameObject.AddComponent<CameraTriggerArea>();
        trigger.toRightUpCameraTarget = right.transform;
        trigger.toLeftDownCameraTarget = left.transform;
        // After a move right the character goes to 0.65 (x = 16), after a move left to 0.35 (x =
        // 4).
        trigger.toRightUpCharacterTarget = Spot(0.65f).transform;
        trigger.toLeftDownCharacterTarget = Spot(0.35f).transform;
        int entered = 0, started = 0, done = 0, movedRight = 0, movedLeft = 0;
        gc.cameraTriggerEntered.AddListener(() => entered++);
        gc.cameraMoveStarted.AddListener(() => started++);
        gc.cameraMoveDone.AddListener(() => done++);
        trigger.movedRight.AddListener(() => movedRight++);
        trigger.movedLeft.AddListener(() => movedLeft++);
        Fresh.Frames(2);

        // Walk to x = 10 and stop inside the box; the move starts there and movement is locked
        // while the camera travels.
        character.MoveTo(new SplinePosition(ground, 0.5f));
        Fresh.Frames(70);
        Assert.Equal(1, entered);
        Assert.True(mover.isMoving);
        Assert.True(started > 0);
        Assert.False(gc.AllowMovement);
        // Mid-move the camera is strictly between the two targets at x = 0 and x = 20.
        Assert.InRange(cam.transform.position.x, 0.5f, 19.5f);
        Fresh.Frames(60);
        // The camera ends exactly on the right target, movement is allowed again and LevelStats
        // records that target.
        Assert.Equal(new Vector3(20, 0, -10), cam.transform.position);
        Assert.Equal((1, 1, 0), (done, movedRight, movedLeft));
        Assert.True(gc.AllowMovement);
        Assert.Same(right, LevelStats.Instance.CameraTarget);
        // The character then walks on its own to the right character target.
        Fresh.Frames(120);
        Assert.Equal(16f, character.transform.position.x, 1);

        // Walking back from x = 16 enters the box from the right, so the camera goes to the left
        // target and the character to x = 4; entered and done reach 2.
        character.MoveTo(new SplinePosition(ground, 0.5f));
        Fresh.Frames(200);
        Assert.Equal(new Vector3(0, 0, -10), cam.transform.position);
        Assert.Equal((2, 2, 1, 1), (entered, done, movedRight, movedLeft));
        Assert.Equal(4f, character.transform.position.x, 1);
    }

    [Fact]
    public void TriggerAreaWaitsForTheCharacterToStopAndForgetsOneThatLeft()
    {
        Fresh.Start();
        Level(new Vector3(0, 0, -10));
        var right = Place<CameraTarget>("Right", new Vector3(20, 0, -10));
        // No size is set, so the box keeps its default size at x = 10; only the right-up camera
        // target is given.
        var area = Place<BoxCollider>("Camera Trigger", new Vector3(10, 0, 0));
        area.isTrigger = true;
        var trigger = area.gameObject.AddComponent<CameraTriggerArea>();
        trigger.toRightUpCameraTarget = right.transform;
        Fresh.Frames(2);

        // Walking through: the character is still moving inside and then leaves, so nothing moves.
        character.MoveTo(new SplinePosition(ground, 0.75f));
        // The walk from x = 0 to x = 20 passes through the box without stopping in it.
        Fresh.Frames(150);
        Assert.Equal(20f, character.transform.position.x, 1);
        Assert.Equal(new Vector3(0, 0, -10), cam.transform.position);

        // Without mustStayInside the pending move happens once it stops outside.
        trigger.mustStayInside = false;
        // The walk back to x = 0 crosses the box again while moving.
        character.MoveTo(new SplinePosition(ground, 0.25f));
        Fresh.Frames(200);
        Assert.Equal(new Vector3(20, 0, -10), cam.transform.position);
    }

    [Fact]
    public void TwosidedTriggerReachedTurnsTheCameraAndTheCharacterToTheOtherSide()
    {
        Fresh.Start();
        Level(new Vector3(0, 0, -10));
        // LookAtOtherSide on the camera performs the turn; IsTransitioning marks its span.
        var look = cam.gameObject.AddComponent<LookAtOtherSide>();
        // The front road is at z = 0; the back road is moved to z = 10 and rebuilt with
        // UpdateSpline after the move.
        var front = ground.gameObject.AddComponent<Twosided>();
        var backRoad = Fresh.StraightSpline("Back Road", new Vector3(-10, 0, 0), new Vector3(30, 0, 0));
        backRoad.transform.position = new Vector3(0, 0, 10);
        backRoad.UpdateSpline();
        var back = backRoad.gameObject.AddComponent<Twosided>();
        // front = false marks the back road, and the check after two frames shows it starts
        // disabled.
        back.front = false;
        front.tag = back.tag = "Road";
        var frontTarget = Place<CameraTargetTwoSided>("Front", new Vector3(0, 0, -10));
        // The back target stands behind the back road, turned 180 degrees; each two-sided target
        // names the other.
        var backTarget = Place<CameraTargetTwoSided>("Back", new Vector3(10, 0, 20));
        backTarget.transform.rotation = Quaternion.Euler(0, 180, 0);
        frontTarget.other = backTarget;
        backTarget.other = frontTarget;
        var area = Place<BoxCollider>("Twosided Trigger", new Vector3(10, 0, 0));
        area.isTrigger = true;
        // The trigger is a child of the front road, and other names the road it switches the
        // character to.
        area.transform.SetParent(ground.transform);
        area.gameObject.AddComponent<TwosidedTrigger>().other = back;
        // Offset z of 1 puts the character at z = 1 on the front road; after the turn it is -1, so
        // on the back road at z = 10 the character stands at z = 9.
        character.offset.z = 1;
        Fresh.Frames(2);
        Assert.False(back.enabled);

        // Reaching x = 10 starts the turn: movement is locked and the enabled flags of the two
        // roads swap while the camera turns.
        character.MoveTo(new SplinePosition(ground, 0.5f));
        Assert.True(WalkingTests.Until(() => look.IsTransitioning));
        Assert.False(gc.AllowMovement);
        Assert.True(back.enabled);
        Assert.False(front.enabled);
        Assert.True(WalkingTests.Until(() => !look.IsTransitioning));
        Assert.Equal(backTarget.transform.position, cam.transform.position);
        Assert.Same(backTarget, LevelStats.Instance.CameraTarget);
        Assert.Same(backRoad, character.Spline);
        Assert.Equal(new Vector3(10, 0, 9), character.transform.position);
        Assert.Equal(-1f, character.CurrentOffset.z);
        Assert.True(gc.AllowMovement);
    }

    [Fact]
    public void CameraTurnsToTheTargetItMovesToAndSetsAtOnce()
    {
        Fresh.Start();
        Level(Vector3.zero);
        // The camera starts exactly on First, which LevelStats reports as current after two
        // frames.
        var first = Place<CameraTarget>("First", Vector3.zero);
        var turned = Place<CameraTarget>("Turned", new Vector3(20, 0, -10));
        turned.transform.rotation = Quaternion.Euler(0, 30, 0);
        var straight = Place<CameraTarget>("Straight", new Vector3(40, 0, -10));
        int done = 0;
        gc.cameraMoveDone.AddListener(() => done++);
        Fresh.Frames(2);
        Assert.Same(first, LevelStats.Instance.CameraTarget);

        // The 0.5 is handed to the mover, as its Duration shows; the camera takes the target's
        // position and its 30-degree turn.
        turned.MoveCameraSmoothly(0.5f);
        Fresh.Frames(40);
        Assert.Equal(new Vector3(20, 0, -10), cam.transform.position);
        Assert.Equal(30f, cam.transform.rotation.eulerAngles.y, 1);
        Assert.Equal(0.5f, mover.Duration);

        // DeltaAngle compares the yaw so that 360 and 0 count the same; the camera ends turned
        // straight again.
        straight.MoveCameraSmoothly(-1);
        Fresh.Frames(40);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, cam.transform.rotation.eulerAngles.y), 1);
        Assert.Same(straight, LevelStats.Instance.CameraTarget);

        // SetCameraPosition places the camera within the call, with no frame stepped, and still
        // raises cameraMoveDone: done counts two smooth moves plus this one.
        first.SetCameraPosition();
        Assert.Equal(Vector3.zero, cam.transform.position);
        Assert.False(mover.isMoving);
        Assert.True(gc.AllowMovement);
        Assert.Equal(3, done);

        var front = Place<CameraTargetTwoSided>("Front", new Vector3(0, 0, -10));
        var back = Place<CameraTargetTwoSided>("Back", new Vector3(0, 0, 10));
        front.other = back;
        back.other = front;
        // The camera is on neither two-sided target, so the first toggle puts it on front and the
        // second on front's other.
        front.ToggleCamera();
        Assert.Equal(front.transform.position, cam.transform.position);
        front.ToggleCamera();
        Assert.Equal(back.transform.position, cam.transform.position);
    }

    [Fact]
    public void CameraTakesItsSplineToASplineAlignedTargetOrGoesStraightWithoutOne()
    {
        Fresh.Start();
        Level(Vector3.zero);
        // Rail from x = 0 to 40 at z = -10, so the Station marker at 0.5 lies at x = 20, where the
        // target also stands.
        var rail = Fresh.StraightSpline("Rail", new Vector3(0, 0, -10), new Vector3(40, 0, -10));
        // Built inactive so the speed, rail placement and mover are all set before any of its
        // components start.
        var railCamera = Fresh.Inactive("Rail Camera");
        railCamera.AddComponent<Camera>();
        var onRail = railCamera.AddComponent<MoveOnSpline>();
        onRail.speed = 5;
        onRail.Set(rail, 0);
        var railMover = railCamera.AddComponent<MoveCameraTo>();
        railCamera.SetActive(true);
        var target = Place<CameraTarget>("Station", new Vector3(20, 0, -10));
        target.gameObject.AddComponent<SplineAligned>().Set(rail, 0.5f);
        Fresh.Frames(2);

        // The main camera has no spline of its own and reaches the target within 70 frames.
        mover.MoveTo(target);
        Fresh.Frames(70);
        Assert.Equal(target.transform.position, cam.transform.position);

        // The rail camera travels its rail at speed 5; it is still moving after 120 frames and
        // movement stays locked until it arrives.
        railMover.MoveTo(target);
        Fresh.Frames(120);
        Assert.True(railMover.isMoving);
        Assert.False(gc.AllowMovement);
        Assert.True(WalkingTests.Until(() => !railMover.isMoving, 300));
        Assert.Equal(20f, railCamera.transform.position.x, 1);
        Assert.True(gc.AllowMovement);
    }

    [Fact]
    public void CameraTargetJumpSetsTheCameraAndPutsTheCharacterThere()
    {
        Fresh.Start();
        Level(Vector3.zero);
        // An Animator on the character lets the test check the state the jump leaves it in.
        var animator = character.gameObject.AddComponent<Animator>();
        var jump = new GameObject("Camera Targets").AddComponent<CameraTargetJump>();
        var a = Place<CameraTarget>("A", new Vector3(5, 0, -10));
        var b = Place<CameraTarget>("B", new Vector3(25, 0, -10));
        // A and B are children of the jump object in that order; JumpTo(1, ...) lands on B.
        a.transform.SetParent(jump.transform);
        b.transform.SetParent(jump.transform);
        // B carries the character's spline and parameter, so jumping to B also puts the character
        // at 0.75.
        b.characterSpline = ground;
        b.splineParameter = 0.75f;
        int jumps = 0;
        jump.onJump.AddListener(() => jumps++);
        Fresh.Frames(2);
        // Locked beforehand, so the assert after the jump shows the jump releases input.
        gc.LockInput = true;

        jump.JumpTo(1, true, false);
        Assert.Equal(new Vector3(25, 0, -10), cam.transform.position);
        Assert.Equal(0.75f, character.Parameter, 3);
        Assert.Equal(Animator.StringToHash("Idle"), animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
        Assert.False(gc.LockInput);
        // Index 2 is past the two children; jumps stays at 1 after this call.
        jump.JumpTo(2, false, false);
        Assert.Equal(1, jumps);
        jump.SetToFirst();
        Assert.Equal(new Vector3(5, 0, -10), cam.transform.position);
    }

    [Fact]
    public void MoveMultipleToTweensEachObjectAndFinishesAfterItsDuration()
    {
        Fresh.Start();
        var move = new GameObject("Move").AddComponent<MoveMultipleTo>();
        // B already stands on its target, so only A travels, 4 units up y.
        var a = Place<Transform>("A", Vector3.zero);
        var b = Place<Transform>("B", new Vector3(3, 0, 0));
        move.objects = new[] { a, b };
        move.targets = new[] { Place<Transform>("To A", new Vector3(0, 4, 0)), Place<Transform>("To B", new Vector3(3, 0, 0)) };
        int finished = 0;
        move.finishEvent.AddListener(() => finished++);
        Fresh.Frames(2);

        // The move ends within 62 frames with each object on its target and finishEvent raised
        // once.
        Assert.True(move.StartMove());
        Assert.True(move.isMoving);
        Fresh.Frames(30);
        Assert.InRange(a.position.y, 0.5f, 3.5f);
        Fresh.Frames(32);
        Assert.Equal(new Vector3(0, 4, 0), a.position);
        Assert.Equal(new Vector3(3, 0, 0), b.position);
        Assert.Equal(1, finished);
        Assert.False(move.isMoving);

        // One target for two objects: StartMove returns false.
        move.targets = new[] { move.targets[0] };
        Assert.False(move.StartMove());
    }

    [Fact]
    public void InterpolateCameraAlongMoveToFollowsTheMoveAndEndsOnItsTarget()
    {
        Fresh.Start();
        Level(Vector3.zero);
        var to = Place<CameraTarget>("To", new Vector3(10, 0, -10));
        var boat = new GameObject("Boat");
        var move = boat.AddComponent<MoveTo>();
        move.target = Place<Transform>("Dock", new Vector3(10, 0, 0));
        // The interpolation starts when the MoveTo raises its startedEvent, bound by name to
        // startEvent.
        var interpolate = boat.AddComponent<InterpolateCameraAlongMoveTo>();
        interpolate.to = to;
        interpolate.startEvent.Initialize(move, "startedEvent");
        Fresh.Frames(2);

        move.StartMove();
        // Mid-move the camera lies between 0 and 10 and behind the boat in x; it ends on To.
        Fresh.Frames(30);
        float x = cam.transform.position.x;
        Assert.InRange(x, 0.1f, 9f);
        Assert.True(x < boat.transform.position.x);
        Fresh.Frames(32);
        Assert.Equal(new Vector3(10, 0, -10), cam.transform.position);
        Assert.False(move.isMoving);
    }

    [Fact]
    public void PlayerControlledCameraDragsWithinLimitsFlicksAndZooms()
    {
        Fresh.Start();
        Level(new Vector3(0, 0, -10));
        var player = cam.gameObject.AddComponent<PlayerControlledCamera>();
        player.pixelToWorldUnits = 40;
        player.dampFactor = 1;
        player.flickFactor = 2;
        player.zoomSpeed = 200;
        Fresh.Frames(1);

        // Press at the screen centre, then drag 192 pixels right: the camera moves to x = 4.
        Input.SetMousePosition(new Vector3(960, 540, 0));
        Input.SetMouseButton(0, true);
        Fresh.Frames(1);
        Input.SetMousePosition(new Vector3(1152, 540, 0));
        Fresh.Frames(1);
        Assert.Equal(4f, cam.transform.position.x, 3);
        // 768 more pixels at 4 units per 192 would reach x = 20; the camera holds at 11.14, so the
        // drag is clamped there.
        Input.SetMousePosition(new Vector3(1920, 540, 0));
        Fresh.Frames(1);
        Assert.Equal(11.14f, cam.transform.position.x, 3);
        // Released while moving back a tenth of the screen: flicked twice that far, eased.
        Input.SetMousePosition(new Vector3(1728, 540, 0));
        Input.SetMouseButton(0, false);
        Fresh.Frames(10);
        Assert.InRange(cam.transform.position.x, 3.2f, 11f);
        Fresh.Frames(30);
        // The flick settles at 3.14, 8 units left of where it was released.
        Assert.Equal(3.14f, cam.transform.position.x, 3);

        // Pinches either way end at the zoom limits; fully out, x is held at the middle.
        var zs = new float[2];
        // The two passes move the second finger opposite ways; the sorted results show one pass
        // ends at z = -30 and the other at -5.
        for (int i = 0; i < 2; i++)
        {
            var one = new Touch { fingerId = 0, position = new Vector2(760, 540), phase = TouchPhase.Stationary };
            var two = new Touch { fingerId = 1, position = new Vector2(1160, 540), phase = TouchPhase.Began };
            Input.SetTouches(one, two);
            Fresh.Frames(1);
            two.phase = TouchPhase.Moved;
            two.deltaPosition = new Vector2(i == 0 ? -960 : 300, 0);
            Input.SetTouches(one, two);
            Fresh.Frames(1);
            zs[i] = cam.transform.position.z;
            // At z = -30, fully out, x is 0; otherwise x keeps the 3.14 the flick left.
            Assert.Equal(zs[i] == -30f ? 0f : 3.14f, cam.transform.position.x, 3);
            // Clearing the touches makes the next pass begin a new pinch.
            Input.SetTouches();
        }
        Assert.Equal(new[] { -30f, -5f }, zs.OrderBy(z => z));
    }

    [Fact]
    public void SpeedZoomNarrowsTheViewWithTheCharactersSpeed()
    {
        Fresh.Start();
        Level(Vector3.zero);
        // Inactive while SpeedZoom is added and set up, so its start-up already sees the mapping
        // and the listener.
        cam.gameObject.SetActive(false);
        var zoom = cam.gameObject.AddComponent<SpeedZoom>();
        // The character's speed of 10 gives the factor 2 that the listener reports.
        zoom.speedToZoomFactor = new MapFloat(0, 10, 1, 2);
        float reported = 0;
        zoom.zoomFactorChanged.AddListener(f => reported = f);
        cam.gameObject.SetActive(true);
        Fresh.Frames(1);
        // 30 degrees at factor 2 and 40 at speed 5; both equal 60 divided by the factor, 2 and
        // then 1.5.
        Assert.Equal(30f, cam.fieldOfView, 3);
        Assert.Equal(2f, reported);
        character.speed = 5;
        Fresh.Frames(1);
        Assert.Equal(40f, cam.fieldOfView, 3);
    }

    [Fact]
    public void ScreenShakeBouncesTheCameraAndReturnsIt()
    {
        Fresh.Start();
        Level(new Vector3(3, 2, -10));
        var shake = new GameObject("Shake").AddComponent<ScreenShake>();
        // The shake starts on the controller's showOutlines event, raised below by
        // AnnounceShowOutlines.
        shake.startEvent.Initialize(gc, "showOutlines");
        Fresh.Frames(1);

        gc.AnnounceShowOutlines();
        float furthest = 0;
        // Tracks the camera's furthest distance from rest over 30 frames; it must fall between 0.5
        // and just over 1.
        for (int i = 0; i < 30; i++)
        {
            Fresh.Frames(1);
            furthest = Mathf.Max(furthest, Vector3.Distance(cam.transform.position, new Vector3(3, 2, -10)));
        }
        Assert.InRange(furthest, 0.5f, 1.0001f);
        Fresh.Frames(30);
        Assert.Equal(new Vector3(3, 2, -10), cam.transform.position);

        // A second start three frames into a shake still leaves the camera back at rest.
        gc.AnnounceShowOutlines();
        Fresh.Frames(3);
        gc.AnnounceShowOutlines();
        Fresh.Frames(60);
        Assert.Equal(new Vector3(3, 2, -10), cam.transform.position);
    }

    [Fact]
    public void FollowKeepsItsOffsetNeverMovesBackAndClosesInOnATarget()
    {
        Fresh.Start();
        Level(new Vector3(0, 2, -10));
        var follow = cam.gameObject.AddComponent<Follow>();
        follow.neverMoveBack = true;
        // With the character at x = 0, the camera keeps the offset (0, 2, -10) from it.
        follow.Target = character.gameObject;
        character.MoveTo(new SplinePosition(ground, 0.5f));
        // Walk to x = 10: the camera keeps its offset and ends at (10, 2, -10).
        Fresh.Frames(90);
        Assert.Equal(new Vector3(10, 2, -10), cam.transform.position);
        // Walking back to x = 5 leaves the camera at x = 10, held by neverMoveBack.
        character.MoveTo(new SplinePosition(ground, 0.375f));
        Fresh.Frames(60);
        Assert.Equal(5f, character.transform.position.x, 3);
        Assert.Equal(10f, cam.transform.position.x, 3);

        follow.neverMoveBack = false;
        // With moveToTarget the camera closes in: after 30 frames it is halfway from (10, 2, -10)
        // to the character at (5, 0, 0), at (7.5, 1, -5).
        follow.moveToTarget = true;
        follow.Target = character.gameObject;
        Fresh.Frames(30);
        Assert.Equal(new Vector3(7.5f, 1, -5), cam.transform.position);
        // The last frame before the end leaves a frame's share of the offset.
        Fresh.Frames(40);
        Assert.InRange(Vector3.Distance(character.transform.position, cam.transform.position), 0f, 0.2f);
    }

    [Fact]
    public void MainCameraReportsANewScreenSize()
    {
        Fresh.Start();
        Level(Vector3.zero);
        var sizes = new System.Collections.Generic.List<(int, int)>();
        // Added before the resize; the single change to 1024 x 768 is reported exactly once.
        MainCamera.Behaviour.onResolutionChange += (w, h) => sizes.Add((w, h));
        Fresh.Frames(2);
        Screen.SetSize(1024, 768);
        Fresh.Frames(2);
        Assert.Equal(new[] { (1024, 768) }, sizes);
        Assert.Same(cam, MainCamera.Instance);
    }

    [Fact]
    public void SelectCameraTargetOnAspectMovesToTheTargetForTheScreen()
    {
        Fresh.Start();
        Level(Vector3.zero);
        var select = new GameObject("Select").AddComponent<SelectCameraTargetOnAspect>();
        // The wide target is used on the 16:9 screen the test starts with, the narrow one after
        // the switch to 1024 x 768.
        select.target16_9 = Place<CameraTarget>("Wide", new Vector3(10, 0, -10));
        select.target4_3 = Place<CameraTarget>("Narrow", new Vector3(10, 0, -20));
        // The override sets each move's duration to 0.5; both moves arrive within 40 frames.
        select.overrideDuration = true;
        select.duration = 0.5f;
        int reached = 0;
        select.targetReached.AddListener(() => reached++);
        Fresh.Frames(1);

        select.SetTargetAndMove();
        Fresh.Frames(40);
        Assert.Equal(new Vector3(10, 0, -10), cam.transform.position);
        Assert.Equal(1, reached);
        Screen.SetSize(1024, 768);
        select.SetTargetAndMove();
        Fresh.Frames(40);
        Assert.Equal(new Vector3(10, 0, -20), cam.transform.position);
        Assert.Equal(2, reached);
        // Setting a target directly does not raise targetReached; the count stays at 2.
        select.target16_9.SetCameraPosition();
        Assert.Equal(2, reached);
    }

    [Fact]
    public void KeepAtEdgeOfScreenStaysAtTheLeftEdge()
    {
        Fresh.Start();
        Level(new Vector3(0, 0, -10));
        var keep = new GameObject("Edge").AddComponent<KeepAtEdgeOfScreen>();
        // zReference at z = 0 fixes the depth 10 units in front of the camera, and the kept object
        // stays at z = 0.
        keep.zReference = Place<Transform>("Depth", new Vector3(0, 0, 0));
        keep.offset = new Vector3(1, 0, 0);
        Fresh.Frames(1);
        // Half the visible width at depth 10 with a 60-degree vertical view on a 16:9 screen: 10 ×
        // tan 30° × 16/9 ≈ 10.26, so with offset 1 the object sits at x ≈ -9.26.
        float halfWidth = 10f * (float)System.Math.Tan(System.Math.PI / 6) * 16f / 9f;
        Assert.Equal(1f - halfWidth, keep.transform.position.x, 3);
        Assert.Equal(0f, keep.transform.position.z, 3);
        // Moving the camera 5 right moves the object by the same 5, to about -4.26.
        cam.transform.position = new Vector3(5, 0, -10);
        Fresh.Frames(1);
        Assert.Equal(6f - halfWidth, keep.transform.position.x, 3);
    }

    [Fact]
    public void AspectRatioDelayWaitsForTheScreensDelay()
    {
        Fresh.Start();
        var times = new System.Collections.Generic.List<float>();
        foreach (var size in new[] { (1920, 1080), (2560, 1080), (1024, 768) })
        {
            // Each size gets a new object built inactive, so delay4_3 and the listener are in
            // place before it starts.
            Screen.SetSize(size.Item1, size.Item2);
            var go = new GameObject("Delay");
            go.SetActive(false);
            var delay = go.AddComponent<AspectRatioDelay>();
            delay.delay4_3 = 0.5f;
            // Measured in game time from activation: 16:9 gives about 1.5, 2560 x 1080 about 1.8,
            // and 4:3 the 0.5 set here.
            float started = Time.time;
            delay.delayFinished.AddListener(() => times.Add(Time.time - started));
            go.SetActive(true);
            Fresh.Frames(150);
            // Destroyed before the next size, so only one delay runs at a time.
            Object.Destroy(go);
        }
        Assert.Equal(3, times.Count);
        Assert.Equal(1.5f, times[0], 1);
        Assert.Equal(1.8f, times[1], 1);
        Assert.Equal(0.5f, times[2], 1);
    }

    [Fact]
    public void CameraManFollowsTheCharacterDampedAtItsDistance()
    {
        Fresh.Start();
        Level(new Vector3(-10, 5, 0));
        // Added to the camera at (-10, 5, 0) while the character stands at the origin.
        var man = cam.gameObject.AddComponent<CameraMan>();
        // After one frame z is already -60 while x has only started toward 0: z is set at once, x
        // is damped.
        Fresh.Frames(1);
        Assert.Equal(-60f, cam.transform.position.z);
        Assert.InRange(cam.transform.position.x, -9.99f, -9.5f);
        // 900 frames let the damped x and y settle on the character's 0 and 0.
        Fresh.Frames(900);
        Assert.Equal(0f, cam.transform.position.x, 1);
        Assert.Equal(0f, cam.transform.position.y, 1);
    }
}
