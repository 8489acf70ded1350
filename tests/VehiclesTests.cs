/*
 * Builds small levels with WalkingTests.Load, Hill and Walker, then drives cars, trains, boats,
 * gondolas, wheels and a bucket with simulated taps, pointer events and Fresh.Frames, asserting on
 * positions, speeds, events and component state. Setup runs inside the Load callback, which fires
 * while the scene loads, so each test declares its locals before the call and reads them only
 * after Load returns. Movers stay inactive until their fields are set, so the values are in place
 * before the components first run. The bucket test alone skips Load and works on bare objects
 * after Fresh.Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Vehicles (job 14): car, train with waggon, boat, gondola, wheels and bucket, on levels built as in
/// WalkingTests.
/// </summary>
public class VehiclesTests
{
    /// <summary>
    /// Passes only when the Euclidean distance is strictly below the tolerance, and puts both
    /// vectors in the failure message; the default 0.1 is twice the one WalkingTests uses.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.1f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", was " + actual);
    }

    [Fact]
    public void ACarTakenOverAcceleratesCarriesTheCharacterAndBrakesBeforeItsTarget()
    {
        // Assigned inside the Load callback, which runs during scene loading, so they must be
        // declared out here and start as null.
        Spline roadA = null, roadB = null;
        Car car = null;
        Character character = null;
        WalkingTests.Load(() =>
        {
            roadA = WalkingTests.Hill("Road A", new Vector3(-8, 0, 0), new Vector3(8, 0, 0));
            // Road A is flat along x at z 0, and road B climbs through it: in x and y they meet at
            // x = 1, where B's y is -3 + 6 * (1 + 4) / 10 = 0.
            roadB = WalkingTests.Hill("Road B", new Vector3(-4, -3, 2), new Vector3(6, 3, 2));
            // The character stands one unit behind the car (x -7 against -6); the last assertion
            // expects that same offset once both have driven.
            character = WalkingTests.Walker<Character>("Character", roadA, -7);
            character.gameObject.AddComponent<Animator>();
            character.gameObject.SetActive(true);
            car = WalkingTests.Walker<Car>("Car", roadA, -6);
            // Leaves the walker as the only object tagged Character before SetControllable runs.
            car.tag = "Untagged";
            // SetControllable is expected to parent the character under this child, as the
            // assertion after it checks.
            new GameObject("Visuals").transform.SetParent(car.transform, false);
            car.accelerationTime = 1;
            car.fullStopDistance = 3;
            car.gameObject.SetActive(true);
        });

        // A tap before SetControllable must not start the car.
        WalkingTests.Tap(new Vector3(0, 0, 0));
        Assert.False(car.moving);
        // Taking over the car disables the character, clears its tag and parents it under Visuals.
        car.SetControllable();
        Assert.False(character.enabled);
        Assert.Equal("Untagged", character.tag);
        Assert.Same(car.transform.Find("Visuals"), character.transform.parent);

        // The target lies on road B: at x 5 its y is -3 + 6 * 9 / 10 = 2.4.
        WalkingTests.Tap(new Vector3(5, 2.4f, 2));
        Assert.True(car.moving);
        Fresh.Frames(28);
        // Part of the way through the one-second acceleration the speed is still well below the 15
        // to 20 peak checked later.
        Assert.InRange(car.MoveSpeed, 8f, 12f);
        float top = 0f;
        bool brakedNearTarget = false;
        // Runs until the car stops or ten seconds of game time pass, recording the peak speed;
        // braking counts only while on road B, below half that peak, with less than
        // fullStopDistance left to the target.
        while (car.moving && Time.time < 10f)
        {
            Fresh.Frames(1);
            top = Mathf.Max(top, car.MoveSpeed);
            if (car.Spline == roadB && car.MoveSpeed < top * 0.5f)
                brakedNearTarget |= car.Target.Distance - car.Distance < car.fullStopDistance;
        }
        Assert.False(car.moving);
        Assert.InRange(top, 15f, 20f);
        Assert.True(brakedNearTarget);
        Assert.Same(roadB, car.Spline);
        // The car stops on the tapped point of road B, and the character rides along still one
        // unit behind in x.
        AssertNear(new Vector3(5, 2.4f, 2), car.transform.position);
        AssertNear(car.transform.position + new Vector3(-1, 0, 0), character.transform.position);
    }

    [Fact]
    public void ATrainDrivesBeyondTheCrossingBrakesBeforeTheEndAndItsWaggonFollows()
    {
        Spline trackA = null, trackB = null;
        Train train = null;
        Waggon waggon = null;
        WalkingTests.Load(() =>
        {
            trackA = WalkingTests.Hill("Track A", new Vector3(-8, 0, 0), new Vector3(8, 0, 0));
            // Track B runs from (2,-3,2) to (10,3,2), so its length is sqrt(8 * 8 + 6 * 6) = 10
            // and it meets track A's line at x = 6.
            trackB = WalkingTests.Hill("Track B", new Vector3(2, -3, 2), new Vector3(10, 3, 2));
            // A character is placed on track A before the train is activated.
            WalkingTests.Walker<Character>("Character", trackA, -8).gameObject.SetActive(true);
            train = WalkingTests.Walker<Train>("Train", trackA, -6);
            train.speed = 4;
            train.waitDistance = 2;
            train.fullStopDistance = 3;
            train.lockNextHillDistance = 3;
            train.gameObject.SetActive(true);
            var coupling = new GameObject("Coupling");
            coupling.transform.SetParent(train.transform, false);
            // The coupling sits half a unit behind the train; with the waggon's own half unit this
            // gives the one-unit gap asserted after 30 frames.
            coupling.transform.localPosition = new Vector3(-0.5f, 0, 0);
            var waggonObject = new GameObject("Waggon");
            // Kept inactive so the private spline field and the follow and bumper references are
            // set before the waggon first runs.
            waggonObject.SetActive(false);
            waggonObject.transform.position = new Vector3(-7, 0, 0);
            waggon = waggonObject.AddComponent<Waggon>();
            Fresh.SetField(waggon, "spline", trackA);
            waggon.follow = train;
            waggon.bumper = coupling.transform;
            waggonObject.SetActive(true);
        });
        int brakes = 0, waggonSwitches = 0;
        // Counters for the train's brake event and the waggon's switched event; each is expected
        // to fire exactly once.
        train.brake.AddListener(() => brakes++);
        waggon.switched.AddListener(() => waggonSwitches++);

        // The train starts moving on activation and picks track B as its target without any tap.
        Assert.True(train.moving);
        Assert.Same(trackB, train.Target.Spline);
        Fresh.Frames(30);
        // After 30 frames the train holds its set speed of 4.
        Assert.Equal(4f, train.MoveSpeed, 3);
        Assert.Equal(train.transform.position.x - 1f, waggon.transform.position.x, 1);
        // A second waggon follows the first through a new Back Coupling child; one frame later the
        // engine log must hold no error lines.
        var last = Fresh.Inactive("Last Waggon").AddComponent<Waggon>();
        Fresh.SetField(last, "spline", trackA);
        last.follow = waggon;
        last.bumper = Fresh.Child(waggon.transform, "Back Coupling").transform;
        last.gameObject.SetActive(true);
        Fresh.Frames(1);
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Error]"));
        // Still on track A, the train blocks only that track.
        Assert.True(train.IsBlocking(trackA));
        Assert.False(train.IsBlocking(trackB));

        Assert.True(WalkingTests.Until(() => train.Spline == trackB && brakes > 0, 400));
        // With track B 10 long, braking must have begun past 10 - 2 - 3 - 0.2 = 4.8, that is,
        // within waitDistance plus fullStopDistance of the end.
        Assert.True(train.Distance > trackB.Length - train.waitDistance - train.fullStopDistance - 0.2f);
        // While on track B the train also blocks track A, which the waggon behind it still
        // occupies.
        Assert.True(train.IsBlocking(trackA) && train.IsBlocking(trackB));
        Assert.True(WalkingTests.Until(() => !train.moving, 3000));
        Assert.Equal(1, brakes);
        // The train stops waitDistance short of the end: 10 - 2 = 8.
        Assert.Equal(trackB.Length - train.waitDistance, train.Distance, 1);
        Assert.Same(trackB, waggon.Spline);
        // The waggon crossed to track B once and stays within 0.5 to 1.5 units of the train.
        Assert.Equal(1, waggonSwitches);
        Assert.InRange(Vector3.Distance(train.transform.position, waggon.transform.position), 0.5f, 1.5f);
    }

    [Fact]
    public void ABoatWeighsTheCharacterOnBoardAndLetsGoOfTheLakeWhileDragged()
    {
        Spline shore = null, deck = null;
        Character character = null;
        BoatController boat = null;
        Rigidbody weight = null;
        WalkingTests.Load(() =>
        {
            shore = WalkingTests.Hill("Shore", new Vector3(-8, 0, 0), new Vector3(8, 0, 0));
            var boatObject = new GameObject("Boat");
            boatObject.SetActive(false);
            boatObject.transform.position = new Vector3(2, 0, 1);
            // Gravity stays off until LeaveWater, so the boat does not fall while anchored.
            boatObject.AddComponent<Rigidbody>().useGravity = false;
            boatObject.AddComponent<ConfigurableJoint>();
            boatObject.AddComponent<DraggableEvents>();
            boat = boatObject.AddComponent<BoatController>();
            var weightObject = new GameObject("Weight");
            weightObject.transform.SetParent(boatObject.transform, false);
            weight = weightObject.AddComponent<Rigidbody>();
            // The weight starts at mass 3; with no one on board it is expected to read 0, and 3
            // again once the character stands on the deck.
            weight.mass = 3;
            weight.useGravity = false;
            weightObject.AddComponent<FixedJoint>();
            deck = WalkingTests.Hill("Deck", new Vector3(0, -1, 1), new Vector3(4, 1, 1));
            // The deck keeps its world position when moved under the boat, so the tap below hits
            // it in world space.
            deck.transform.SetParent(boatObject.transform, true);
            character = WalkingTests.Walker<Character>("Character", shore, -6);
            character.gameObject.SetActive(true);
            boatObject.SetActive(true);
        });
        // Fetched after Load because the test never adds it itself; it must be enabled only while
        // the boat is dragged.
        var pushToScreen = boat.GetComponent<PushToScreen>();
        Fresh.Frames(2);
        Assert.True(boat.Anchored);
        Assert.False(pushToScreen.enabled);
        Assert.Equal(0f, weight.mass);

        // The tap lies on the deck: at x 3.5 its y is -1 + 2 * 3.5 / 4 = 0.75.
        WalkingTests.Tap(new Vector3(3.5f, 0.75f, 1));
        Assert.True(WalkingTests.Until(() => !character.moving));
        Fresh.Frames(2);
        Assert.Same(deck, character.Spline);
        Assert.Equal(3f, weight.mass);
        // The weight follows the character along the deck: the normalized parameter 0 to 1 maps to
        // a local x of -0.5 to 0.5.
        Assert.Equal(character.Parameter - 0.5f, weight.transform.localPosition.x, 3);

        // The character is sent back to the shore, then the boat is dragged at screen (900, 540);
        // the drag must stop the walk and lift the anchor.
        WalkingTests.Tap(new Vector3(-6, 0, 0));
        Fresh.Frames(2);
        var drag = new PointerEventData(EventSystem.current) { pointerId = -1, pressPosition = new Vector2(900, 540), position = new Vector2(900, 540) };
        ExecuteEvents.Execute(boat.gameObject, drag, ExecuteEvents.beginDragHandler);
        Fresh.Frames(3);
        Assert.False(character.moving);
        Assert.False(boat.Anchored);
        Assert.True(pushToScreen.enabled);

        // Ending the drag 100 pixels to the right anchors the boat again and switches PushToScreen
        // off.
        drag.position = new Vector2(1000, 540);
        ExecuteEvents.Execute(boat.gameObject, drag, ExecuteEvents.endDragHandler);
        Fresh.Frames(3);
        Assert.True(boat.Anchored);
        Assert.False(pushToScreen.enabled);

        // Out of the water, the boat loses its Horizontal Axis child and falls; back in, within
        // two frames, the child returns and gravity is off again.
        boat.LeaveWater();
        Fresh.Frames(10);
        Assert.Null(boat.transform.Find("Horizontal Axis"));
        Assert.True(boat.GetComponent<Rigidbody>().velocity.y < 0f);
        boat.EnterWater();
        Fresh.Frames(2);
        Assert.NotNull(boat.transform.Find("Horizontal Axis"));
        Assert.False(boat.GetComponent<Rigidbody>().useGravity);
    }

    [Fact]
    public void AHeldGondolaCabinPullsItsHookTowardsThePointer()
    {
        StayOnSpline hook = null;
        Transform cabin = null;
        Rigidbody middleOfRope = null;
        WalkingTests.Load(() =>
        {
            // The rope spline is 12 long at y 3, so the hook at x 0 sits at parameter 0.5, and
            // parameter p lies at x = -6 + 12 * p.
            var ropeSpline = WalkingTests.Hill("Rope Spline", new Vector3(-6, 3, 0), new Vector3(6, 3, 0));
            var gondola = new GameObject("Gondola");
            gondola.SetActive(false);
            var controller = gondola.AddComponent<GondolaController>();
            var hookObject = new GameObject("Hook");
            hookObject.transform.position = new Vector3(0, 3, 0);
            hook = hookObject.AddComponent<StayOnSpline>();
            hook.Spline = ropeSpline;
            var cabinObject = new GameObject("Cabin");
            cabinObject.transform.position = new Vector3(0, 1, 0);
            cabinObject.AddComponent<Tappable>();
            cabin = cabinObject.transform;
            var rope = new GameObject("Rope");
            // Five free-floating rope bodies at x -4, -2, 0, 2 and 4; the middle one is kept to
            // check that the rope sags while pulled.
            for (int i = -2; i <= 2; i++)
            {
                var element = new GameObject("Element");
                element.transform.SetParent(rope.transform);
                element.transform.position = new Vector3(i * 2, 3, 0);
                var body = element.AddComponent<Rigidbody>();
                body.useGravity = false;
                if (i == 0)
                    middleOfRope = body;
            }
            controller.hook = hookObject.transform;
            controller.cabin = cabin;
            controller.rope = rope;
            gondola.SetActive(true);
        });
        var camera = Camera.main;
        // The press is placed on the cabin's screen position so the pointer handlers see it as
        // over the cabin.
        var press = new PointerEventData(EventSystem.current) { pointerId = -1, position = camera.WorldToScreenPoint(cabin.position), pressEventCamera = camera };

        Fresh.Frames(10);
        Assert.Equal(0.5f, hook.Parameter, 3);
        ExecuteEvents.Execute(cabin.gameObject, press, ExecuteEvents.pointerDownHandler);
        // Holding the cabin and moving the pointer to x 4 pulls the hook to parameter 0.7 to 0.8,
        // that is, x 2.4 to 3.6.
        Input.SetMousePosition(camera.WorldToScreenPoint(new Vector3(4, 1, 0)));
        Fresh.Frames(30);
        Assert.InRange(hook.Parameter, 0.7f, 0.8f);
        Assert.True(hook.transform.position.x > 2f);
        Assert.True(middleOfRope.velocity.y < 0f);

        ExecuteEvents.Execute(cabin.gameObject, press, ExecuteEvents.pointerUpHandler);
        // After release the hook must not move at all, so the parameter is compared exactly.
        float released = hook.Parameter;
        Fresh.Frames(30);
        Assert.Equal(released, hook.Parameter);
    }

    [Fact]
    public void WheelsTurnWithTheSpeedTheWayTheirMoverGoes()
    {
        Spline road = null;
        MoveOnSpline cart = null;
        Transform wheel = null;
        WalkingTests.Load(() =>
        {
            road = WalkingTests.Hill("Road", new Vector3(-8, 0, 0), new Vector3(8, 0, 0));
            WalkingTests.Walker<Character>("Character", road, -8).gameObject.SetActive(true);
            // The cart starts at x 0 on a road from -8 to 8, so parameter 0.75 is x 4 and 0.25 is
            // x -4.
            cart = WalkingTests.Walker<MoveOnSpline>("Cart", road, 0);
            var velocity = cart.gameObject.AddComponent<VelocityFromPosition>();
            velocity.speedThreshold = 0.5f;
            var wheelObject = new GameObject("Wheel");
            wheelObject.transform.SetParent(cart.transform, false);
            var wheels = wheelObject.AddComponent<Wheels>();
            wheels.directionReference = cart;
            wheels.updateEvent = new SubscriptionFloat();
            // Binds the wheel's update to the velocity component's member by name.
            wheels.updateEvent.Initialize(velocity, "moveSpeed");
            wheel = wheelObject.transform;
            cart.gameObject.SetActive(true);
        });

        cart.MoveTo(new SplinePosition(road, 0.75f));
        Fresh.Frames(30);
        // DeltaAngle maps the 0 to 360 Euler angle into -180 to 180, so turning one way reads as
        // positive and the other as negative.
        float forward = Mathf.DeltaAngle(0f, wheel.localEulerAngles.z);
        Assert.InRange(forward, 40f, 60f);

        cart.MoveTo(new SplinePosition(road, 0.25f));
        Fresh.Frames(30);
        // Driving back must turn the wheel at least 40 degrees the other way from where the
        // forward drive left it.
        Assert.True(Mathf.DeltaAngle(0f, wheel.localEulerAngles.z) < forward - 40f);
    }

    [Fact]
    public void AKickedBucketFallsOffItsHookOntoThePole()
    {
        // No scene or level is needed, only a fresh engine state.
        Fresh.Start();
        var pole = new GameObject("Pole");
        var hook = new GameObject("Hook");
        hook.transform.SetParent(pole.transform);
        // The hook sits at local (1, 2, 0) on a pole at the origin, so the bucket one unit below
        // it is at world (1, 1, 0).
        hook.transform.localPosition = new Vector3(1, 2, 0);
        var bucketObject = new GameObject("Bucket");
        bucketObject.transform.SetParent(hook.transform);
        bucketObject.transform.localPosition = new Vector3(0, -1, 0);
        var bucket = bucketObject.AddComponent<Bucket>();

        bucket.KickBucket();
        Assert.Same(pole.transform, bucket.transform.parent);
        // Kicking reparents the bucket to the pole without moving it in world space.
        AssertNear(new Vector3(1, 1, 0), bucket.transform.position, 0.001f);
    }
}
