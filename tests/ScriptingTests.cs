/*
 * Exercises the level-scripting components by building GameObjects, wiring subscriptions, stepping
 * frames and asserting the state that results. Subscriptions are wired the way a loaded level
 * holds them, by writing the private subscribed object and event name. Components that need that
 * wiring before they run are made through Fresh.Inactive and switched on only after their fields
 * are set. Wire and Body are shared by all tests, and every test calls Fresh.Start before it
 * creates any objects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityDebugger;
using Xunit;

/// <summary>
/// Level scripting (job 23): delays, subscriptions, events, state behaviours, props and gears, started as
/// the engine or a level starts them.
/// </summary>
public class ScriptingTests
{
    // A subscription as the level holds it: the object and the name of its event.
    static void Wire(Property subscription, Object source, string member)
    {
        // Both private fields are written before the owning object is switched on, so the
        // component finds the pair already set when it starts.
        Fresh.SetField(subscription, "subscribed", source);
        Fresh.SetField(subscription, "fieldName", member);
    }

    /// <summary>
    /// Gravity is off, so a body keeps its given velocity until it touches something, and arrival
    /// times follow from position and speed alone.
    /// </summary>
    static Rigidbody Body(string name, Vector3 position, Vector3 velocity)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = velocity;
        return body;
    }

    [Fact]
    public void TriggerEnterStartsADelayThatActivatesTheWiredObject()
    {
        Fresh.Start();
        var area = new GameObject("Area");
        area.AddComponent<BoxCollider>().isTrigger = true;
        var trigger = area.AddComponent<TriggerEvents>();
        var sides = area.AddComponent<LeftRightTrigger>();
        // side records which direction events fired, so "L" means exactly one entry from the left
        // and none from the right.
        string side = "";
        sides.fromLeft.AddListener(c => side += "L");
        sides.fromRight.AddListener(c => side += "R");
        int exits = 0;
        trigger.onTriggerExit.AddListener(c => exits++);
        var door = new GameObject("Door").AddComponent<Activator>();
        // With deactivateOnStart set, the door is off after the first frame, so the later
        // activation can only come from the delay.
        door.deactivateOnStart = true;
        var delay = Fresh.Inactive("Delay").AddComponent<Delay>();
        delay.duration = 1f;
        // The delay is wired while its object is inactive, so the subscription to the trigger's
        // enter event exists before the delay first runs.
        Wire(delay.startDelayOn, trigger, "onTriggerEnter");
        delay.delayFinished.AddPersistentListener(door, "Activate");
        delay.gameObject.SetActive(true);
        Fresh.Frames(1);
        Assert.False(door.gameObject.activeSelf);

        // The ball starts 5 units left of the area and moves 10 units a second, so it reaches the
        // trigger after about half a second, about 30 frames at the 60 frames a second the angular
        // check in the next test implies.
        Body("Ball", new Vector3(-5, 0, 0), new Vector3(10, 0, 0));
        Fresh.Frames(30);
        Assert.Equal("L", side);
        // The one-second delay began when the ball entered, so the door is still off here.
        Assert.False(door.gameObject.activeSelf);

        // Sixty more frames pass the one-second mark after entry, and by then the ball, still
        // moving right, has left the area exactly once.
        Fresh.Frames(60);
        Assert.True(door.gameObject.activeSelf);
        Assert.Equal(1, exits);
    }

    [Fact]
    public void APropertyOfAVelocityDrivesTheSubscribedComponents()
    {
        Fresh.Start();
        var body = Body("Raft", Vector3.zero, Vector3.zero);
        var velocity = body.gameObject.AddComponent<Velocity>();
        var speed = body.gameObject.AddComponent<PropertyEventFloat>();
        // The float property reads the velocity's Speed member and, with syncOnUpdate set, the
        // wheel subscribed to its syncEvent turns while the raft moves and holds still once it
        // stops.
        Wire(speed.property, velocity, "Speed");
        speed.syncOnUpdate = true;
        var wheel = Fresh.Inactive("Wheel").AddComponent<RotateOnEvent>();
        Wire(wheel.updateEvent, speed, "syncEvent");
        var sender = Fresh.Inactive("Sender").AddComponent<EventSender>();
        // The sender counts only stoppedMoving, while the tag is set on startedMoving and reset on
        // stoppedMoving.
        Wire(sender.onEvent, velocity, "stoppedMoving");
        int sent = 0;
        sender.myEvent.AddListener(() => sent++);
        var tagged = Fresh.Inactive("Sign").AddComponent<SetTag>();
        tagged.newTag = "Road";
        Wire(tagged.setOnEvent, velocity, "startedMoving");
        Wire(tagged.resetOnEvent, velocity, "stoppedMoving");
        foreach (var go in new[] { wheel.gameObject, sender.gameObject, tagged.gameObject })
            go.SetActive(true);
        // Three frames at rest come first, so the later velocity change is a real start from zero
        // speed.
        Fresh.Frames(3);

        body.velocity = new Vector3(3, 0, 0);
        Fresh.Frames(6);
        float turned = wheel.transform.eulerAngles.z;
        // Only a lower bound is checked: six frames at 3 units a second must turn the wheel by at
        // least 3 degrees.
        Assert.True(turned >= 3f);
        Assert.Equal("Road", tagged.tag);
        Assert.Equal(0, sent);

        body.velocity = Vector3.zero;
        Fresh.Frames(6);
        // Once the raft has stopped, the angle must hold to 3 decimals, the sender fires once and
        // the tag returns to Untagged.
        Assert.Equal(turned, wheel.transform.eulerAngles.z, 3);
        Assert.Equal("Untagged", tagged.tag);
        Assert.Equal(1, sent);

        // A method wired by name, as the level loads it, is called on the first use.
        var setTag = new Property<bool>();
        Wire(setTag, tagged, "SetNewTag");
        setTag.Call();
        Assert.Equal("Road", tagged.tag);

        // Tracked from its transform, a wheel turning past 0 degrees reports radians a second, and
        // slowing to a crawl below the threshold ends with a speed of 0.
        var spinner = new GameObject("Spinner");
        // Twenty 2-degree turns from 340 reach 380, so the angle wraps through 360 halfway. Every
        // reported speed must still be 2 degrees a frame, which is 120 degrees a second at 60
        // frames a second, given in radians, with no jump at the wrap.
        spinner.transform.eulerAngles = new Vector3(0, 0, 340);
        var turning = spinner.AddComponent<VelocityFromPosition>();
        turning.trackType = Velocity.Type.Angular;
        // With useFixedUpdate off, the speed is measured once per rendered frame, in step with the
        // per-frame Rotate calls.
        Fresh.SetField(turning, "useFixedUpdate", false);
        var speeds = new System.Collections.Generic.List<float>();
        turning.moveSpeed.AddListener(speeds.Add);
        for (int i = 0; i < 20; i++)
        {
            spinner.transform.Rotate(0, 0, 2);
            Fresh.Frames(1);
        }
        Assert.All(speeds, s => Assert.Equal(120f * Mathf.Deg2Rad, s, 2));
        // Half a degree in one frame is 30 degrees a second, and the last reported speed must then
        // be exactly 0.
        spinner.transform.Rotate(0, 0, 0.5f);
        Fresh.Frames(1);
        Assert.Equal(0f, speeds[speeds.Count - 1]);
    }

    [Fact]
    public void AGearTurnedByADragMovesItsFollowersWithinItsLimits()
    {
        Fresh.Start();
        // A main camera is needed because the drag is given in screen pixels and turned into
        // angles around the crank.
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        var crank = new GameObject("Crank");
        var gear = crank.AddComponent<Gear>();
        // A quarter turn gives 0.25 below, so the 0.5 upper limit is reached after half a turn of
        // dragging.
        gear.limits = new Vector2(0, 0.5f);
        crank.AddComponent<RotateByDragging>();
        string limits = "";
        gear.atLimit.AddListener(() => limits += "A");
        gear.leavingLimit.AddListener(() => limits += "L");
        var door = Fresh.Inactive("Door").AddComponent<PositionThroughGear>();
        var wheel = Fresh.Inactive("Wheel").AddComponent<RotateThroughGear>();
        var lift = Fresh.Inactive("Lift").AddComponent<ScaleThroughGear>();
        // The door and the lift move along y only and the wheel turns about z, each by the gear's
        // transmission times its factor.
        door.affectedAxes = lift.affectedAxes = new Vector3(0, 1, 0);
        door.factor = 4;
        wheel.affectedAxes = new Vector3(0, 0, 1);
        wheel.factor = 90;
        foreach (TransformThroughGear follower in new TransformThroughGear[] { door, wheel, lift })
        {
            // The gear goes into a private field before each follower is switched on.
            Fresh.SetField(follower, "gear", gear);
            follower.gameObject.SetActive(true);
        }
        var spline = new GameObject("Track").AddComponent<Spline>();
        spline.AddSplineNode().transform.position = Vector3.zero;
        spline.AddSplineNode().transform.position = new Vector3(10, 0, 0);
        spline.UpdateSpline();
        var cart = Fresh.Inactive("Cart").AddComponent<SplineAligned>();
        Fresh.SetField(cart, "spline", spline);
        cart.gameObject.SetActive(true);
        var onTrack = new GameObject("Cart Drive").AddComponent<PositionOnSplineThroughGear>();
        onTrack.splineAligned = cart;
        onTrack.gear = gear;
        var fastCart = Fresh.Inactive("Fast Cart").AddComponent<SplineAligned>();
        Fresh.SetField(fastCart, "spline", spline);
        fastCart.gameObject.SetActive(true);
        var fastDrive = new GameObject("Fast Cart Drive").AddComponent<PositionOnSplineThroughGear>();
        fastDrive.splineAligned = fastCart;
        fastDrive.gear = gear;
        fastDrive.factor = 2;
        Fresh.Frames(2);
        // Both carts stand at 0.2 along the track before any drag starts.
        cart.Parameter = fastCart.Parameter = 0.2f;

        // Grab the crank at its top and drag around it counter-clockwise, 3 degrees a frame.
        Vector2 center = Camera.main.WorldToScreenPoint(Vector3.zero);
        // The pointer starts 100 pixels straight above the crank's centre, which is the 90-degree
        // point of the circle DragTo follows.
        var pointer = new PointerEventData(null) { pointerId = 0, position = center + new Vector2(0, 100) };
        ExecuteEvents.Execute(crank, pointer, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(crank, pointer, ExecuteEvents.beginDragHandler);
        void DragTo(int step)
        {
            // Each step moves the pointer 3 more degrees counter-clockwise on a 100-pixel circle,
            // then runs one frame.
            float a = (90 + step * 3) * Mathf.Deg2Rad;
            pointer.position = center + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * 100;
            ExecuteEvents.Execute(crank, pointer, ExecuteEvents.dragHandler);
            Fresh.Frames(1);
        }
        for (int step = 1; step <= 30; step++)
            DragTo(step);
        Fresh.Frames(10);

        // Thirty steps of 3 degrees make a quarter turn, giving transmission 0.25. The door then
        // sits at 0.25 × 4 = 1 and the wheel at 0.25 × 90 = 22.5 degrees. The lift's y scale is
        // 1.25 and its position is lowered by half of that growth, to −0.125.
        Assert.Equal(0.25f, gear.transmission, 3);
        Assert.Equal(1f, door.transform.position.y, 3);
        Assert.Equal(22.5f, wheel.transform.eulerAngles.z, 2);
        Assert.Equal(1.25f, lift.transform.localScale.y, 3);
        Assert.Equal(-0.125f, lift.transform.position.y, 3);
        // The cart goes on from where it stood when the gear began to move.
        Assert.Equal(0.2f + 0.25f - 3f / 360f, cart.Parameter, 3);
        Assert.Equal(0.2f + 2 * (0.25f - 3f / 360f), fastCart.Parameter, 3);
        // It started at its lower limit and left it.
        Assert.Equal("AL", limits);

        // Steps 31 to 80 would carry the drag to 240 degrees, past the half turn that reaches 0.5.
        // The gear holds at 0.5, the door sits at 0.5 × 4 = 2, and atLimit fires a second time.
        for (int step = 31; step <= 80; step++)
            DragTo(step);
        Fresh.Frames(10);
        Assert.Equal(0.5f, gear.transmission, 3);
        Assert.Equal(2f, door.transform.position.y, 3);
        Assert.Equal("ALA", limits);

        // The overshoot past the limit is not kept: dragging back to step 30 gives 0.25 again, not
        // a value shifted by the extra 60 degrees, and leaving the upper limit adds the second L.
        for (int step = 79; step >= 30; step--)
            DragTo(step);
        Fresh.Frames(10);
        ExecuteEvents.Execute(crank, pointer, ExecuteEvents.endDragHandler);
        Assert.Equal(0.25f, gear.transmission, 3);
        Assert.Equal(1f, door.transform.position.y, 3);
        Assert.Equal("ALAL", limits);

        // A press let go without a drag frees the crank for the next pointer.
        ExecuteEvents.Execute(crank, pointer, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(crank, pointer, ExecuteEvents.pointerUpHandler);
        // A new pointer with id 1 then drags the same arc, and reaching 0.5 shows the crank took
        // it once the first pointer's press ended.
        pointer = new PointerEventData(null) { pointerId = 1, position = pointer.position };
        ExecuteEvents.Execute(crank, pointer, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(crank, pointer, ExecuteEvents.beginDragHandler);
        for (int step = 31; step <= 80; step++)
            DragTo(step);
        Fresh.Frames(10);
        Assert.Equal(0.5f, gear.transmission, 3);
    }

    [Fact]
    public void CollisionEventsFollowFilterTimeoutThresholdAndDelayedExit()
    {
        Fresh.Start();
        var ground = new GameObject("Ground");
        ground.AddComponent<BoxCollider>();
        var events = ground.AddComponent<CollisionEvents>();
        // Only Character-tagged bodies count, and against the threshold of 4 a speed of 5 is
        // reported while 2 is not. A later contact within the 3-second timeout adds no second
        // report, and exits wait 0.2 seconds.
        events.filterTag = "Character";
        events.collisionThreshold = 4;
        events.collisionTimeout = 3;
        events.noCollisionDuration = 0.2f;
        string log = "";
        // Each event appends a letter, and C also appends the magnitude, so the string records
        // both order and count.
        events.collision.AddListener(m => log += "C" + m);
        events.onCollisionEnter.AddListener(c => log += "E");
        events.onCollisionExit.AddListener(c => log += "X");
        Fresh.Frames(1);
        void Drop(string tag, float speed, int frames)
        {
            // Each ball starts 3 units above the ground and falls at the given speed. Earlier
            // balls are never removed and stay in the scene.
            Body("Ball", new Vector3(0, 3, 0), new Vector3(0, -speed, 0)).tag = tag;
            Fresh.Frames(frames);
        }

        // The untagged ball is filtered out and leaves the log empty.
        Drop("Untagged", 5, 60);
        Assert.Equal("", log);
        Drop("Character", 5, 30);
        Assert.Equal("EC5", log);
        // This one touches while the first one's exit still waits: one contact, one exit after it.
        Drop("Character", 5, 70);
        Assert.Equal("EC5X", log);
        // This speed-5 contact comes well within 3 seconds of the first report, so no C is added,
        // though lastMagnitude still records 5.
        Drop("Character", 5, 90);
        Assert.Equal("EC5XEX", log);
        Assert.Equal(5f, events.lastMagnitude);
        // Speed 2 is under the threshold of 4. Enter and exit still fire, but no C is logged and
        // lastMagnitude becomes 0.
        Drop("Character", 2, 150);
        Assert.Equal("EC5XEXEX", log);
        Assert.Equal(0f, events.lastMagnitude);
        // Two contacts that end together give one exit.
        Body("Ball", new Vector3(0, 3, 0), new Vector3(0, -2, 0)).tag = "Character";
        Drop("Character", 2, 150);
        Assert.Equal("EC5XEXEXEEX", log);
    }

    [Fact]
    public void StateBehavioursSetAnimatorParametersOnEnterUpdateAndExit()
    {
        Fresh.Start();
        var character = new GameObject("Character");
        var animator = character.AddComponent<Animator>();
        animator.AddParameter("walk", AnimatorControllerParameterType.Bool);
        // A default AnimatorStateInfo is enough, since each behaviour callback is called directly
        // rather than by a running state machine.
        var state = new AnimatorStateInfo();

        var walk = ScriptableObject.CreateInstance<SetBool>();
        walk.name = "walk";
        // delayRange is written through JSON, and x and y of 1 give a fixed delay of one second.
        JsonUtility.FromJsonOverwrite("{\"delayRange\":{\"x\":1,\"y\":1}}", walk);
        walk.OnStateEnter(animator, state, 0);
        Assert.False(animator.GetBool("walk"));
        // Sixty-six engine steps, each followed by an update call, pass the one-second mark with a
        // few steps to spare at 60 steps a second.
        for (int i = 0; i < 66; i++)
        {
            EngineHost.Step();
            walk.OnStateUpdate(animator, state, 0);
        }
        Assert.True(animator.GetBool("walk"));
        walk.toggle = true;
        JsonUtility.FromJsonOverwrite("{\"delayRange\":{\"x\":0,\"y\":0}}", walk);
        // With toggle on and no delay, each enter flips the current value, true to false and then
        // back to true.
        walk.OnStateEnter(animator, state, 0);
        Assert.False(animator.GetBool("walk"));
        walk.OnStateEnter(animator, state, 0);
        Assert.True(animator.GetBool("walk"));

        var speed = ScriptableObject.CreateInstance<SetFloat>();
        speed.name = "speed";
        speed.range = new Vector2(2, 2);
        speed.OnStateEnter(animator, state, 0);
        var count = ScriptableObject.CreateInstance<SetInt>();
        count.name = "count";
        // The range is given reversed and fractional, and the test expects the integer 3 from it.
        count.Range = new Vector2(3.7f, 3.2f);
        count.OnStateEnter(animator, state, 0);
        var jump = ScriptableObject.CreateInstance<SetTrigger>();
        jump.name = "jump";
        jump.setOnExit = true;
        // Despite the five-second delay, the trigger is still unset after enter, and with
        // setOnExit the exit call sets it at once.
        JsonUtility.FromJsonOverwrite("{\"delayRange\":{\"x\":5,\"y\":5}}", jump);
        jump.OnStateEnter(animator, state, 0);
        Assert.False(animator.GetBool("jump"));
        jump.OnStateExit(animator, state, 0);
        // A range of 2 to 2 fixes speed at exactly 2.
        Assert.Equal(2f, animator.GetFloat("speed"));
        Assert.Equal(3, animator.GetInteger("count"));
        Assert.True(animator.GetBool("jump"));

        var inside = ScriptableObject.CreateInstance<StateMachineActive>();
        inside.syncParameter = "inside";
        inside.OnStateMachineEnter(animator, 0);
        Assert.True(animator.GetBool("inside"));
        inside.OnStateMachineExit(animator, 0);
        Assert.False(animator.GetBool("inside"));

        // An update-only state behaviour puts the mover on its spline in OnStateUpdate, not on enter.
        var spline = new GameObject("Path").AddComponent<Spline>();
        spline.AddSplineNode().transform.position = Vector3.zero;
        spline.AddSplineNode().transform.position = new Vector3(10, 0, 0);
        spline.UpdateSpline();
        // The character is inactive while the mover is added and its spline set, so the mover
        // starts with the spline already wired. With updateTransform off, the transform moves only
        // when the behaviour calls for it.
        character.SetActive(false);
        var mover = character.AddComponent<MoveOnSpline>();
        Fresh.SetField(mover, "spline", spline);
        mover.updateTransform = false;
        character.SetActive(true);
        mover.Parameter = 0.5f;
        var follow = ScriptableObject.CreateInstance<UpdateTransform>();
        follow.onStates = States.Update;
        follow.OnStateEnter(animator, state, 0);
        Assert.Equal(0f, character.transform.position.x);
        follow.OnStateUpdate(animator, state, 0);
        // Parameter 0.5 on the track from 0 to 10 puts the character at x = 5.
        Assert.Equal(5f, character.transform.position.x, 3);
    }

    [Fact]
    public void AnimatorParameterControllerSetsItsValueAsTheParameterTypeOnTheEvent()
    {
        Fresh.Start();
        var animator = new GameObject("Gate").AddComponent<Animator>();
        animator.AddParameter("count", AnimatorControllerParameterType.Int);
        animator.AddParameter("open", AnimatorControllerParameterType.Bool);
        var source = new GameObject("Lever").AddComponent<ObjectStateEvent>();
        var controller = Fresh.Inactive("Controller").AddComponent<AnimatorParameterController>();
        Fresh.SetField(controller.animatorParameter, "animator", animator);
        Fresh.SetField(controller.animatorParameter, "parameter", "count");
        // 7.9 goes to an Int parameter, and the test expects 7: the fraction is dropped, not
        // rounded.
        controller.animatorParameter.value = 7.9f;
        Wire(controller.onEvent, source, "onDisable");
        controller.gameObject.SetActive(true);
        Fresh.Frames(1);

        // Disabling the lever raises its onDisable event, which makes the controller write its
        // value to the parameter.
        source.gameObject.SetActive(false);
        Assert.Equal(7, animator.GetInteger("count"));
        controller.AnimatorParameter = "open";
        controller.SetBoolTrue();
        Assert.True(animator.GetBool("open"));
        controller.AnimatorParameter = "missing";
        // Naming a parameter the animator lacks leaves open as it was, so SetBoolFalse has no
        // effect on any other parameter.
        controller.SetBoolFalse();
        Assert.True(animator.GetBool("open"));
    }

    [Fact]
    public void SubscriptionsBridgeTypedEventsDetachAndReportBadWiring()
    {
        Fresh.Start();
        // All log levels are switched on so the wiring messages below reach EngineHost.Log.
        Debugger.LogLevel = LogLevel.All;
        var source = new GameObject("Zone");
        source.AddComponent<BoxCollider>().isTrigger = true;
        var trigger = source.AddComponent<TriggerEvents>();
        var lamp = new GameObject("Lamp").AddComponent<Activator>();
        lamp.deactivateOnStart = true;
        Wire(lamp.activateOnEvent, trigger, "onTriggerEnter");
        Fresh.Frames(1);
        // The enter event is raised by hand, so no physical contact is needed to activate the
        // lamp.
        trigger.onTriggerEnter.Invoke(source.GetComponent<Collider>());
        Assert.True(lamp.gameObject.activeSelf);

        int calls = 0;
        // Assigning Action replaces what the subscription runs, and null detaches it, so only the
        // first of the two invokes counts.
        lamp.activateOnEvent.Action = () => calls++;
        trigger.onTriggerEnter.Invoke(null);
        lamp.activateOnEvent.Action = null;
        trigger.onTriggerEnter.Invoke(null);
        Assert.Equal(1, calls);

        var speed = new GameObject("Speed").AddComponent<PropertyEventFloat>();
        var floats = new SubscriptionFloat();
        Wire(floats, speed, "syncEvent");
        // The float subscription is set and cleared before any invoke, so syncEvent reaches
        // nothing and calls stays 1.
        floats.Action = v => calls++;
        floats.Action = null;
        speed.syncEvent.Invoke(3f);
        Assert.Equal(1, calls);

        var pause = Fresh.Inactive("Game").AddComponent<GameController>();
        var wrongType = new GameObject("Switch").AddComponent<Activator>();
        // An event whose argument type the subscription cannot convert, and a member name the
        // trigger does not have, each leave a message in the log after the next frame.
        Wire(wrongType.activateOnEvent, pause, "pauseChanged");
        var missing = new GameObject("Sign").AddComponent<EventSender>();
        Wire(missing.onEvent, trigger, "onTriggerStay");
        Fresh.Frames(1);
        Assert.Contains(EngineHost.Log, l => l.Contains("Yet unsupported type for event convertion: Boolean"));
        Assert.Contains(EngineHost.Log, l => l.Contains("Coundn't find a member named 'onTriggerStay'"));
    }

    [Fact]
    public void PropsSpawnAlongALineBreakOnFastRocksAndLockDown()
    {
        Fresh.Start();
        var stone = EngineHost.CreatePrefab("Stone");
        var stick = EngineHost.CreatePrefab("Stick");
        var spawner = Fresh.Inactive("Fence").AddComponent<SpawnPrefabs>();
        spawner.from = new GameObject("From").transform;
        spawner.to = new GameObject("To").transform;
        spawner.to.position = new Vector3(12, 0, 0);
        // offsetToEnd trims one unit at each end of the 12-unit line, leaving x from 1 to 11.
        // Three props are placed 5 units apart on it, each raised by offset to y = 1.
        spawner.offsetToEnd = new Vector2(1, 1);
        spawner.offset = new Vector3(0, 1, 0);
        spawner.prefabs = new[] { stone, stick };
        spawner.gameObject.SetActive(true);
        Fresh.Frames(1);
        Transform spawned = spawner.transform.Find("Spawned");
        Assert.Equal(3, spawned.childCount);
        // Each clone's name ends with its index along the line.
        Assert.Equal("Stick(Clone) (0)", spawned.GetChild(0).name);
        Assert.Equal("Stone(Clone) (1)", spawned.GetChild(1).name);
        Assert.Equal(new Vector3(1, 1, 0), spawned.GetChild(0).position);
        Assert.Equal(new Vector3(6, 1, 0), spawned.GetChild(1).position);
        Assert.Equal(new Vector3(11, 1, 0), spawned.GetChild(2).position);
        // Spawning again and waiting a frame leaves one child on the spawner, so the earlier
        // Spawned group does not stay beside the new one.
        spawner.Spawn();
        Fresh.Frames(1);
        Assert.Equal(1, spawner.transform.childCount);

        var debris = EngineHost.CreatePrefab("Debris");
        debris.AddComponent<BoxCollider>();
        debris.AddComponent<Rigidbody>();
        Rigidbody boat = null;
        // Each crate starts 3 units left of the rock and flies right at the given speed. Its
        // renderer and child effect let the test see whether it broke.
        BreakOnCollision Crate(float speed)
        {
            boat = Body("Crate", new Vector3(-3, 0, 0), new Vector3(speed, 0, 0));
            boat.gameObject.AddComponent<MeshRenderer>();
            var effect = new GameObject("Break Effect");
            effect.transform.SetParent(boat.transform);
            effect.AddComponent<ParticleSystem>();
            var breaks = boat.gameObject.AddComponent<BreakOnCollision>();
            breaks.debrisPrefab = debris;
            return breaks;
        }
        var rock = Body("Rock", Vector3.zero, Vector3.zero);
        rock.isKinematic = true;
        // The rock's layer is set by name to Rock, and a fast enough crate is expected to switch
        // the rock off.
        rock.gameObject.layer = LayerMask.NameToLayer("Rock");
        int broken = 0;
        // At 1.5 units a second the crate does not break: after 150 frames no break has fired and
        // its renderer is still on.
        Crate(1.5f).breakEvent.AddListener(() => broken++);
        Fresh.Frames(150);
        Assert.Equal(0, broken);
        Assert.True(boat.GetComponent<MeshRenderer>().enabled);

        // At 6 units a second the crate breaks, and the test expects the rock switched off, the
        // crate's renderer and collider off, and its effect playing.
        Crate(6f).breakEvent.AddListener(() => broken++);
        Fresh.Frames(60);
        Assert.Equal(1, broken);
        Assert.False(rock.gameObject.activeSelf);
        Assert.False(boat.GetComponent<MeshRenderer>().enabled);
        Assert.False(boat.GetComponent<BoxCollider>().enabled);
        Assert.True(boat.transform.Find("Break Effect").GetComponent<ParticleSystem>().isPlaying);
        // Two bodies are taken off the count of active rigidbodies, and the remaining pieces must
        // number between 5 and 10.
        int pieces = Object.FindObjectsOfType<Rigidbody>().Length - 2;
        Assert.InRange(pieces, 5, 10);

        var plank = Body("Plank", new Vector3(0, 5, 0), Vector3.zero);
        var joint = plank.gameObject.AddComponent<ConfigurableJoint>();
        var limit = joint.linearLimit;
        // The joint allows 0.5 units of travel. After locking, the plank sits 0.5 below its start,
        // at 4.5, and is kinematic.
        limit.limit = 0.5f;
        joint.linearLimit = limit;
        var bridge = plank.gameObject.AddComponent<LockBridge>();
        Fresh.Frames(1);
        bridge.SetKinematic();
        Assert.Equal(4.5f, plank.position.y, 3);
        Assert.True(plank.isKinematic);
    }

    [Fact]
    public void MappingsAndRangesKeepTheirBounds()
    {
        Fresh.Start();
        var map = new MapFloat(0, 10, 100, 200);
        // Input from 0 to 10 maps to 100 to 200, so 5 gives 150 and 20, clamped, gives 200.
        // Unclamped, 20 extrapolates to 300.
        Assert.Equal(150f, map.Map(5));
        Assert.Equal(200f, map.Map(20));
        map.clamp = false;
        Assert.Equal(300f, map.Map(20));
        map.clamp = true;
        map.applyCurve = true;
        map.curve = AnimationCurve.Linear(0, 1, 1, 0);
        // The curve runs from 1 down to 0, so input 0 reads 1 from it and maps to the top of the
        // output, 200.
        Assert.Equal(200f, map.Map(0), 3);

        var ints = new RangeIntegers { Minimum = 5, Maximum = 6 };
        var drawn = new System.Collections.Generic.HashSet<int>();
        var exclusive = new System.Collections.Generic.HashSet<int>();
        for (int i = 0; i < 200; i++)
        {
            drawn.Add(ints.Random);
            // RandomInt on (5, 7) must give only 5 and 6, so its upper bound is excluded, while
            // RangeIntegers from 5 to 6 gives both ends. Two hundred draws make a missing value
            // very unlikely.
            exclusive.Add(new Vector2(5, 7).RandomInt());
            Assert.InRange(new RangeFloats { Minimum = 1, Maximum = 2 }.Random, 1f, 2f);
        }
        Assert.Equal(new[] { 5, 6 }, new System.Collections.Generic.SortedSet<int>(drawn));
        Assert.Equal(new[] { 5, 6 }, new System.Collections.Generic.SortedSet<int>(exclusive));

        var pool = Fresh.Inactive("Pool").AddComponent<SelectChild>();
        var a = new GameObject("A");
        var b = new GameObject("B");
        pool.selectPool = new[] { a, b };
        Fresh.SetField(pool, "selectedIndex", 1);
        pool.gameObject.SetActive(true);
        Assert.False(a.activeSelf);
        Assert.True(b.activeSelf);
        // Index 2 lies outside the two-item pool, so the selector stores -1 and also switches off
        // the previously selected B.
        pool.SelectedIndex = 2;
        Assert.Equal(-1, pool.SelectedIndex);
        Assert.False(b.activeSelf);

        var wait = Fresh.Inactive("Wait").AddComponent<DelayRandom>();
        wait.range = new Vector2(0.5f, 0.6f);
        wait.delayOnEnable = true;
        float firedAt = -1;
        wait.delayFinished.AddListener(() => firedAt = Time.time);
        wait.gameObject.SetActive(true);
        Fresh.Frames(60);
        // The random delay of 0.5 to 0.6 seconds fires within that span, with about one frame of
        // slack at the top.
        Assert.InRange(firedAt, 0.5f, 0.62f);
    }

    [Fact]
    public void DelaysRestartCancelAndIgnoreInactiveStarts()
    {
        Fresh.Start();
        var delay = new GameObject("Delay").AddComponent<Delay>();
        delay.duration = 0.5f;
        int fired = 0;
        delay.delayFinished.AddListener(() => fired++);
        // At 60 frames a second, 0.5 seconds is 30 frames. The restart after frame 20 moves the
        // end to about frame 50, so nothing has fired 40 frames in and one firing has happened 55
        // frames in.
        delay.StartDelay();
        Fresh.Frames(20);
        delay.StartDelay();
        Fresh.Frames(20);
        Assert.Equal(0, fired);
        Fresh.Frames(15);
        Assert.Equal(1, fired);

        delay.StartDelay();
        Fresh.Frames(10);
        // Cancelling after 10 frames stops the run. A start made while the component is disabled
        // is ignored even after it is enabled again, so the count stays at 1.
        delay.CancelDelay();
        Fresh.Frames(40);
        delay.enabled = false;
        delay.StartDelay();
        delay.enabled = true;
        Fresh.Frames(40);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void PhysicsHelpersPushAndCapTheirBodies()
    {
        Fresh.Start();
        var fast = Body("Log", Vector3.zero, new Vector3(10, 0, 0));
        var cap = fast.gameObject.AddComponent<LimitVelocity>();
        cap.maxVelocity = 5;
        // The body starts at 10, twice the cap of 5, and after 120 frames its x speed must be
        // within 0.1 of the cap.
        cap.strength = 10;
        Fresh.Frames(120);
        Assert.InRange(fast.velocity.x, 4.9f, 5.1f);

        var raft = Body("Raft", new Vector3(0, 20, 0), Vector3.zero);
        raft.gameObject.AddComponent<DraggableEvents>();
        var swipe = raft.gameObject.AddComponent<ApplyForceOnSwipe>();
        swipe.swipeImpulseStrength = 10;
        // The swipe moves 60 pixels to the left over five frames, and the resulting velocity is
        // the impulse strength of 10 along −x.
        var drag = new PointerEventData(null) { pointerId = 1, pressPosition = new Vector2(100, 100), position = new Vector2(100, 100) };
        ExecuteEvents.Execute(raft.gameObject, drag, ExecuteEvents.beginDragHandler);
        Fresh.Frames(5);
        drag.position = new Vector2(40, 100);
        ExecuteEvents.Execute(raft.gameObject, drag, ExecuteEvents.endDragHandler);
        Fresh.Frames(2);
        Assert.Equal(-10f, raft.velocity.x, 3);
        // A 200-pixel swipe to the right that takes 40 frames leaves the velocity at −10, so this
        // long drag adds no impulse.
        ExecuteEvents.Execute(raft.gameObject, drag, ExecuteEvents.beginDragHandler);
        Fresh.Frames(40);
        drag.position = new Vector2(300, 100);
        ExecuteEvents.Execute(raft.gameObject, drag, ExecuteEvents.endDragHandler);
        Fresh.Frames(2);
        Assert.Equal(-10f, raft.velocity.x, 3);

        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        // The drifter starts far to the right of the view and gains leftward speed, while the
        // duck, already in view, stays at rest.
        var drifter = Body("Drifter", new Vector3(100, 0, 0), Vector3.zero);
        drifter.gameObject.AddComponent<PushToScreen>();
        var onScreen = Body("Duck", Vector3.zero, Vector3.zero);
        onScreen.gameObject.AddComponent<PushToScreen>();
        Fresh.Frames(10);
        Assert.True(drifter.velocity.x < 0);
        Assert.Equal(Vector3.zero, onScreen.velocity);

        // Switched off before its first frame, a pooled part keeps its transform.
        var branch = new GameObject("Branch");
        branch.transform.localScale = new Vector3(2, 2, 2);
        branch.AddComponent<ResetTransform>();
        branch.SetActive(false);
        // The scale of 2 must still be there after the object is switched off.
        Assert.Equal(new Vector3(2, 2, 2), branch.transform.localScale);
    }

    [Fact]
    public void FadesReachTheirTargetColoursAndReportTheEnd()
    {
        Fresh.Start();
        var image = Fresh.Inactive("Curtain").AddComponent<Image>();
        image.color = new Color(1, 1, 1, 0);
        var fade = image.gameObject.AddComponent<FadeImageAlpha>();
        fade.image = image;
        // Alpha rises from 0 toward 1 over 0.5 seconds, and 16 frames is a little over half of
        // that, so alpha is near 0.5.
        fade.duration = 0.5f;
        int finished = 0;
        fade.fadeFinished.AddListener(() => finished++);
        image.gameObject.SetActive(true);
        Fresh.Frames(16);
        Assert.InRange(image.color.a, 0.4f, 0.6f);
        Assert.Equal(0, finished);
        Fresh.Frames(30);
        // Forty-six frames in all take the fade past its end: the image is opaque white and
        // fadeFinished has fired exactly once.
        Assert.Equal(Color.white, image.color);
        Assert.Equal(1, finished);

        var background = new GameObject("Background").AddComponent<Image>();
        var loading = background.gameObject.AddComponent<FadeImageColor>();
        Fresh.Frames(1);
        loading.StartColor = Color.black;
        loading.FinalColor = Color.white;
        // Fade takes a fraction of the way from the start colour to the final colour. A quarter of
        // the way from black to white gives 0.25 grey with alpha 1, and 3 is held at white.
        loading.Fade(0.25f);
        Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 1), background.color);
        loading.Fade(3f);
        Assert.Equal(Color.white, background.color);
    }
}
