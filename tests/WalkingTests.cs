/*
 * Builds throwaway levels and drives them as a player would: Load resets the engine, loads the
 * Level scene and, in its sceneLoaded handler, adds the camera, event system, game controller and
 * input manager before running the test's build callback. Hill, Walker and Animated assemble
 * splines and movers, and Press, Tap and Until feed mouse input and advance frames. One
 * PlatformThresholds asset is made per Load and given to the InputManager and to every Character
 * made by Walker, so both read the same instance. The tests cover routing across crossing hills,
 * tap filtering, blocking, pausing, companions and animator state behaviours, and VehiclesTests
 * reuses these helpers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Walking to a tapped place and the companions (jobs 11 and 12): taps given as engine input, on a
/// level built when its scene loads, run through InputManager, Character, RouteFinder and MoveOnSpline.
/// </summary>
public class WalkingTests
{
    /// <summary>
    /// Replaced on each Load; Walker reads it, so characters must be made after Load creates it, in
    /// practice inside the build callback.
    /// </summary>
    internal static Platform.PlatformThresholds Thresholds;

    /// <summary>
    /// Loads the scene "Level" and builds it as a level holds it: a camera at z -10 looking along +z,
    /// the event system, the game controller, the input manager, then what build adds.
    /// </summary>
    internal static void Load(Action build)
    {
        Fresh.Start();
        // Registers the build scenes so LoadScene can find Level by name.
        EngineHost.SetBuildScenes("Boot", "Level");
        Thresholds = ScriptableObject.CreateInstance<Platform.PlatformThresholds>();
        // Declared first so the handler can refer to itself and unsubscribe.
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = null;
        loaded = (scene, mode) =>
        {
            // Unsubscribes on first call so a later scene load in the same run does not build the
            // level twice.
            SceneManager.sceneLoaded -= loaded;
            // The camera at z -10 looks along +z, so world points at z 0 to 6 all lie in front of
            // it for WorldToScreenPoint and for taps.
            Fresh.MainCamera(new Vector3(0, 0, -10)).gameObject.AddComponent<MoveTo>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Game Controller").AddComponent<GameController>();
            new GameObject("Input").AddComponent<InputManager>().thresholds = Thresholds;
            // Runs last, so the level's objects find the controller, input manager and thresholds
            // already present.
            build();
        };
        SceneManager.sceneLoaded += loaded;
        SceneManager.LoadScene("Level");
        // The scene finishes loading in a later frame; two frames let sceneLoaded fire and the new
        // objects take their first update before the test goes on.
        Fresh.Frames(2);
    }

    /// <summary>A straight hill (or track) between two points, with its intersector.</summary>
    internal static Spline Hill(string name, Vector3 from, Vector3 to)
    {
        var go = new GameObject(name);
        go.layer = LayerMask.NameToLayer("Hill");
        var spline = go.AddComponent<Spline>();
        // The first node added is from, so parameter 0 lies at from and 1 at to; direction 1
        // therefore means towards to.
        spline.AddSplineNode().transform.position = from;
        spline.AddSplineNode().transform.position = to;
        go.AddComponent<SplineEvents>();
        // Each hill gets an intersector, which is what joins crossing hills into one walkable
        // network.
        go.AddComponent<SplineIntersector>();
        return spline;
    }

    /// <summary>A mover on the spline at the point closest to x, left inactive for more components.</summary>
    internal static T Walker<T>(string name, Spline spline, float x) where T : MoveOnSpline
    {
        var go = new GameObject(name);
        // Left inactive so callers can add components and set fields before the mover first runs.
        go.SetActive(false);
        // Finds the closest spline point to a point ten units below x; on a flat hill at z 0 this
        // lands exactly at x.
        go.transform.position = spline.GetPositionOnSpline(spline.GetClosestPointParam(new Vector3(x, -10, 0)));
        go.AddComponent<BoxCollider>();
        var mover = go.AddComponent<T>();
        mover.Spline = spline;
        // Only characters get the Character tag and the shared thresholds; other movers keep the
        // defaults.
        var character = mover as Character;
        if (character != null)
        {
            go.tag = "Character";
            character.thresholds = Thresholds;
        }
        return mover;
    }

    internal static Animator Animated(MoveOnSpline mover, bool triggerCantReach = false)
    {
        var animator = mover.gameObject.AddComponent<Animator>();
        var controller = mover.gameObject.AddComponent<MovementController>();
        controller.animator = animator;
        // With sprite flipping off, the tests read facing from the sign of localScale.x.
        controller.flipViaSprite = false;
        controller.triggerCantReach = triggerCantReach;
        return animator;
    }

    internal static void Press(Vector3 world, bool pressed)
    {
        // Converts the world point through the main camera, so it needs the camera Load made.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(world));
        Input.SetMouseButton(0, pressed);
        // One frame per call, so a press and its release reach the input manager in separate
        // frames.
        Fresh.Frames(1);
    }

    internal static void Tap(Vector3 world)
    {
        Press(world, true);
        Press(world, false);
    }

    internal static bool Until(Func<bool> condition, int frames = 900)
    {
        // Checks before each frame and stops as soon as the condition holds; a condition already
        // true returns at once without advancing, and the result is the last check after at most
        // frames frames.
        for (int i = 0; i < frames && !condition(); i++)
            Fresh.Frames(1);
        return condition();
    }

    static SpriteRenderer Sprite(GameObject go)
    {
        var renderer = go.AddComponent<SpriteRenderer>();
        // A blank 100 by 100 texture used whole with a centred pivot gives the object visible
        // bounds.
        renderer.sprite = UnityEngine.Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        return renderer;
    }

    static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", was " + actual);
    }

    /// <summary>
    /// Set by Hills and overwritten by each test that calls it.
    /// </summary>
    static Spline a, b;

    static void Hills()
    {
        // a is flat at z 0 and b climbs through it at z 2; in x and y they meet at x = 1, and (5,
        // 2.4, 2) lies on b since -3 + 6 * 9 / 10 = 2.4.
        a = Hill("Hill A", new Vector3(-8, 0, 0), new Vector3(8, 0, 0));
        b = Hill("Hill B", new Vector3(-4, -3, 2), new Vector3(6, 3, 2));
    }

    [Fact]
    public void TapWalksTheCharacterAcrossHillsToTheTappedPlace()
    {
        Character character = null;
        Animator animator = null;
        GameObject marker = null;
        Load(() =>
        {
            Hills();
            marker = new GameObject("Target Marker");
            // Tagged so the tap marker is found; its first child is expected to show for a
            // reachable target.
            marker.tag = "TargetPos";
            marker.AddComponent<SplineAligned>();
            new GameObject("Good").transform.SetParent(marker.transform);
            new GameObject("Bad").transform.SetParent(marker.transform);
            character = Walker<Character>("Character", a, -6);
            animator = Animated(character);
            character.gameObject.SetActive(true);
        });
        int reached = 0, switched = 0;
        character.targetReached.AddListener(() => reached++);
        character.switched.AddListener(() => switched++);

        Tap(new Vector3(5, 2.4f, 2));
        Assert.True(character.moving);
        Assert.Same(b, character.Target.Spline);
        // The marker appears at the tapped point with its first child, Good, active.
        Assert.True(marker.activeSelf && marker.transform.GetChild(0).gameObject.activeSelf);
        AssertNear(new Vector3(5, 2.4f, 2), marker.transform.position, 0.1f);

        Fresh.Frames(60);
        Assert.Same(a, character.Spline);
        // After 60 frames the character is still on a but has moved past x -5.5 with the moving
        // flag set.
        Assert.True(character.transform.position.x > -5.5f);
        Assert.True(animator.GetBool("moving"));

        Assert.True(Until(() => !character.moving));
        // Reaching the target on b takes exactly one switch and raises targetReached once.
        Assert.Equal(1, reached);
        Assert.Equal(1, switched);
        Assert.Same(b, character.Spline);
        AssertNear(new Vector3(5, 2.4f, 2), character.transform.position, 0.1f);
        // One more frame clears the moving flag and hides the marker.
        Fresh.Frames(1);
        Assert.False(animator.GetBool("moving"));
        Assert.False(marker.activeSelf);
    }

    [Fact]
    public void RoutesKeepToReachableSplinesAllowedDirectionsAndTags()
    {
        Character character = null;
        Animator animator = null;
        Load(() =>
        {
            Hills();
            // Hill C lies at y 3 between x -6 and -2, which neither a nor b reaches in x and y, so
            // it has no route.
            Hill("Hill C", new Vector3(-6, 3, 1), new Vector3(-2, 3, 1));
            character = Walker<Character>("Character", a, -6);
            animator = Animated(character, true);
            character.gameObject.SetActive(true);
        });
        int cantReach = 0;
        character.cantReach.AddListener(() => cantReach++);
        var intersector = b.GetComponent<Intersector>();

        // An unreachable tap leaves the character still, raises cantReach and sets the cant reach
        // flag, because Animated was given true.
        Tap(new Vector3(-4, 3, 1));
        Assert.False(character.moving);
        Assert.Equal(1, cantReach);
        Assert.True(animator.GetBool("cant reach"));

        // Blocking b's intersector makes b unreachable from a.
        intersector.direction = Intersector.Direction.Block;
        Tap(new Vector3(5, 2.4f, 2));
        Assert.False(character.moving);
        Assert.Equal(2, cantReach);

        intersector.direction = Intersector.Direction.Both;
        // Only Sheep may cross, so the Character-tagged walker is refused.
        intersector.allowedTags = new[] { "Sheep" };
        Tap(new Vector3(5, 2.4f, 2));
        Assert.False(character.moving);

        intersector.allowedTags = new string[0];
        intersector.direction = Intersector.Direction.Forward;
        // With Forward, the lower part of b, at x -3 before the crossing at x 1, is refused, while
        // the upper part at x 5 is reached with direction 1.
        Tap(new Vector3(-3, -2.4f, 2));
        Assert.False(character.moving);
        Assert.Equal(3, cantReach);
        Tap(new Vector3(5, 2.4f, 2));
        Assert.True(character.moving);
        Assert.Equal(1, character.direction);
        Assert.Equal(3, cantReach);
    }

    [Fact]
    public void EveryPairOfCrossingHillsIsJoinedWhateverOrderTheyStartIn()
    {
        Character character = null;
        Spline meadow = null, ridge = null, summit = null;
        Load(() =>
        {
            meadow = Hill("Meadow", new Vector3(-10, 0, 0), new Vector3(10, 0, 0));
            // The ridge crosses the meadow where its y is 0, at x 3, and the summit where its y is
            // 3.6, at x 7.5; the summit never meets the meadow.
            ridge = Hill("Ridge", new Vector3(-2, -4, 3), new Vector3(8, 4, 3));
            summit = Hill("Summit", new Vector3(2, 3.6f, 6), new Vector3(14, 3.6f, 6));
            character = Walker<Character>("Character", meadow, -6);
            character.gameObject.SetActive(true);
        });
        // The summit must know exactly one crossing, with the ridge, whichever hill was set up
        // first.
        Intersection onSummit = Assert.Single(summit.GetComponent<Intersector>().intersections.Values);
        Assert.Same(ridge, onSummit.other.Spline);

        // Reaching x 12 on the summit needs the route meadow, ridge at x 3, summit at x 7.5.
        Tap(new Vector3(12, 3.6f, 6));
        Assert.True(character.moving);
        Assert.True(Until(() => !character.moving));
        Assert.Same(summit, character.Spline);
        AssertNear(new Vector3(12, 3.6f, 6), character.transform.position, 0.1f);
    }

    [Fact]
    public void OnlyShortStillTapsOnFreeGroundSendTheCharacter()
    {
        Character character = null;
        Load(() =>
        {
            Hills();
            var button = new GameObject("Button");
            button.layer = LayerMask.NameToLayer("Interactive");
            button.transform.position = new Vector3(3, 0, 0);
            button.AddComponent<BoxCollider>();
            character = Walker<Character>("Character", a, -6);
            character.gameObject.SetActive(true);
        });

        // Pressing at -2 and releasing at -1 is a drag, not a tap, so nothing moves.
        Press(new Vector3(-2, 0, 0), true);
        Press(new Vector3(-1, 0, 0), false);
        Assert.False(character.moving);

        Press(new Vector3(-2, 0, 0), true);
        // Holding for 40 frames makes the press too long to count as a tap.
        Fresh.Frames(40);
        Press(new Vector3(-2, 0, 0), false);
        Assert.False(character.moving);

        // The button's collider on the Interactive layer takes the tap, so the character stays
        // put.
        Tap(new Vector3(3, 0, 0));
        Assert.False(character.moving);

        // With movement disallowed, even a clean tap on free ground is ignored.
        GameController.Instance.AllowMovement = false;
        Tap(new Vector3(-2, 0, 0));
        Fresh.Frames(2);
        Assert.False(character.moving);

        GameController.Instance.AllowMovement = true;
        Tap(new Vector3(-2, 0, 0));
        Assert.True(character.moving);
        Assert.True(Until(() => !character.moving));
        AssertNear(new Vector3(-2, 0, 0), character.transform.position, 0.1f);
    }

    [Fact]
    public void SomethingImmovableAheadStopsTheCharacter()
    {
        Character character = null;
        Animator animator = null;
        Load(() =>
        {
            Hills();
            var rock = new GameObject("Rock");
            rock.tag = "Immovable";
            rock.layer = LayerMask.NameToLayer("Static");
            // A kinematic trigger tagged Immovable stands at x -2, on the path to x 4.
            rock.transform.position = new Vector3(-2, 0, 0);
            rock.AddComponent<BoxCollider>().isTrigger = true;
            rock.AddComponent<Rigidbody>().isKinematic = true;
            character = Walker<Character>("Character", a, -6);
            animator = Animated(character);
            character.gameObject.SetActive(true);
        });
        int stopped = 0, reached = 0;
        character.stoppedMoving.AddListener(() => stopped++);
        character.targetReached.AddListener(() => reached++);

        Tap(new Vector3(4, 0, 0));
        Assert.True(Until(() => !character.moving));
        Assert.Equal(1, stopped);
        Assert.Equal(0, reached);
        // The character stops at roughly x -3, about one unit short of the rock, having raised
        // stoppedMoving but not targetReached.
        Assert.InRange(character.transform.position.x, -3.2f, -2.8f);
        Assert.True(animator.GetBool("blocked"));
        // The block direction is 1 because the rock lay ahead in the direction of travel.
        Assert.Equal(1f, animator.GetFloat("block direction"));

        // A second tap past the rock is refused, while one behind the character still works.
        Tap(new Vector3(4, 0, 0));
        Assert.False(character.moving);
        Tap(new Vector3(-7, 0, 0));
        Assert.True(character.moving);
    }

    [Fact]
    public void AWalkPausesStopsForShapingAndTakesANewTargetAfterASwitch()
    {
        Character character = null;
        Animator animator = null;
        Load(() =>
        {
            Hills();
            character = Walker<Character>("Character", a, -6);
            animator = Animated(character);
            character.gameObject.SetActive(true);
        });
        var pause = ScriptableObject.CreateInstance<PauseMovement>();
        pause.excludeTags = new string[0];

        Tap(new Vector3(5, 2.4f, 2));
        // Entering the pause state holds the character exactly in place although moving stays
        // true; leaving it resumes the walk.
        pause.OnStateEnter(animator, new AnimatorStateInfo(), 0);
        Vector3 held = character.transform.position;
        Fresh.Frames(30);
        Assert.True(character.moving);
        Assert.Equal(held, character.transform.position);
        pause.OnStateExit(animator, new AnimatorStateInfo(), 0);
        Fresh.Frames(30);
        Assert.True(character.transform.position.x > held.x + 0.5f);

        // Shaping stops the walk, and once it is done the character resumes towards the same
        // target on b within two frames.
        GameController.Instance.AnnounceShaping();
        Assert.False(character.moving);
        GameController.Instance.AnnounceShapingDone();
        Fresh.Frames(2);
        Assert.True(character.moving);
        Assert.Same(b, character.Target.Spline);

        Assert.True(Until(() => character.switching));
        // A tap made while switching hills does not interrupt the switch; the new target on a is
        // taken only after the character lands on b.
        Tap(new Vector3(-6, 0, 0));
        Assert.True(character.switching);
        Assert.True(animator.GetBool("switching"));
        Assert.True(Until(() => !character.switching));
        Assert.Same(b, character.Spline);
        Fresh.Frames(2);
        Assert.True(character.moving);
        Assert.Same(a, character.Target.Spline);
        Assert.True(Until(() => !character.moving));
        AssertNear(new Vector3(-6, 0, 0), character.transform.position, 0.1f);

        var button = new GameObject("Button");
        button.AddComponent<StopCharacterOnPointerDown>();
        button.AddComponent<StopCharacterOnDrag>();
        // One frame lets the stop components run before pointer events reach them.
        Fresh.Frames(1);
        var data = new PointerEventData(EventSystem.current);
        Tap(new Vector3(-2, 0, 0));
        // A pointer down or a begin drag on these components stops a walk the tap had just
        // started.
        ExecuteEvents.Execute(button, data, ExecuteEvents.pointerDownHandler);
        Assert.False(character.moving);
        Tap(new Vector3(-2, 0, 0));
        ExecuteEvents.Execute(button, data, ExecuteEvents.beginDragHandler);
        Assert.False(character.moving);
    }

    [Fact]
    public void ACompanionLeavesHomeWhenTheCharacterComesAndFollowsIt()
    {
        Character character = null;
        MoveOnSpline friend = null;
        Load(() =>
        {
            Hills();
            character = Walker<Character>("Character", a, -6);
            character.gameObject.SetActive(true);
            var home = new GameObject("Friend Home");
            home.transform.position = new Vector3(-1, 0, 0);
            // The home is kept on hill a at x -1, where the friend starts hidden.
            home.AddComponent<StayOnSpline>().Spline = a;
            friend = Walker<MoveOnSpline>("Friend", a, -1);
            friend.gameObject.AddComponent<SpriteRenderer>().enabled = false;
            friend.gameObject.AddComponent<FollowCharacter>();
            var leave = friend.gameObject.AddComponent<WantsToLeaveHome>();
            leave.home = home.transform;
            // The friend leaves home when the character comes within 3 units; at x -6 the
            // character starts 5 away.
            leave.leaveHomeThreshold = 3;
            friend.gameObject.SetActive(true);
        });
        var follow = friend.GetComponent<FollowCharacter>();
        Fresh.Frames(30);
        // After 30 frames the friend is still at home, with following off and sprite hidden.
        Assert.False(follow.enabled);
        Assert.False(friend.GetComponent<SpriteRenderer>().enabled);

        Tap(new Vector3(5, 2.4f, 2));
        Assert.True(Until(() => follow.enabled, 200));
        Assert.True(friend.GetComponent<SpriteRenderer>().enabled);
        Assert.True(Until(() => !character.moving));
        Assert.True(Until(() => !friend.moving && friend.Spline == b));
        // The expected stop lies stopDistanceToCharacter behind the character along b: its
        // normalized parameter is turned into a distance, shortened, and turned back into a
        // position.
        Vector3 behind = b.GetPositionOnSpline(b.ConvertDistanceToNormalizedParameter(b.ConvertNormalizedParameterToDistance(character.Parameter) - follow.stopDistanceToCharacter));
        AssertNear(behind, friend.transform.position, 0.1f);
    }

    [Fact]
    public void APersonGoesHomeWhenItIsCloseVisibleAndReachable()
    {
        MoveOnSpline person = null;
        Load(() =>
        {
            Hills();
            Walker<Character>("Character", a, -6).gameObject.SetActive(true);
            var home = new GameObject("Home");
            // The home lies on hill b at (5, 2.4, 2); the person starts at x -7 on a.
            home.transform.position = new Vector3(5, 2.4f, 2);
            home.AddComponent<StayOnSpline>().Spline = b;
            person = Walker<MoveOnSpline>("Person", a, -7);
            person.gameObject.AddComponent<WantsToGoHome>().home = home.transform;
            person.gameObject.SetActive(true);
        });
        Fresh.Frames(30);
        Assert.False(person.moving);

        // The person does not move on its own, but sets off once a shaping ends, and deactivates
        // itself on reaching home.
        GameController.Instance.AnnounceShaping();
        GameController.Instance.AnnounceShapingDone();
        Assert.True(person.moving);
        Assert.True(Until(() => !person.gameObject.activeSelf));
        AssertNear(new Vector3(5, 2.4f, 2), person.transform.position, 0.1f);
    }

    [Fact]
    public void SendCharacterToLocksInputUntilTheCharacterArrives()
    {
        Character character = null;
        SendCharacterTo send = null;
        Load(() =>
        {
            Hills();
            character = Walker<Character>("Character", a, -6);
            character.gameObject.SetActive(true);
            var target = new GameObject("Target");
            target.transform.position = new Vector3(5, 2.4f, 2);
            send = new GameObject("Send").AddComponent<SendCharacterTo>();
            send.target = target.transform;
        });
        int arrived = 0;
        send.targetReached.AddListener(() => arrived++);

        // Send starts the walk and locks both movement and terraforming until arrival.
        send.Send();
        Assert.True(character.moving);
        Assert.False(GameController.Instance.AllowMovement);
        Assert.False(GameController.Instance.AllowTerraforming);
        // A player tap during the send must not change its target on b.
        Tap(new Vector3(-7, 0, 0));
        Fresh.Frames(2);
        Assert.Same(b, character.Target.Spline);

        Assert.True(Until(() => arrived > 0));
        Assert.Equal(1, arrived);
        AssertNear(new Vector3(5, 2.4f, 2), character.transform.position, 0.1f);
        // Both permissions come back once targetReached has fired.
        Assert.True(GameController.Instance.AllowMovement);
        Assert.True(GameController.Instance.AllowTerraforming);
    }

    [Fact]
    public void ALanternCarrierPutsItsLanternOnTheFirstFreeSpot()
    {
        MoveOnSpline carrier = null;
        GameObject lantern = null;
        LanternSpotManager manager = null;
        Transform spot = null;
        Load(() =>
        {
            Hills();
            Walker<Character>("Character", a, -6).gameObject.SetActive(true);
            carrier = Walker<MoveOnSpline>("Carrier", a, -7);
            carrier.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            Sprite(carrier.gameObject);
            // Follows the character from the start instead of waiting to be enabled.
            carrier.gameObject.AddComponent<FollowCharacter>().disableOnStart = false;
            lantern = new GameObject("Lantern");
            Sprite(lantern);
            carrier.gameObject.AddComponent<LanternCarrier>().lantern = lantern;
            carrier.gameObject.SetActive(true);
            var area = new GameObject("Lantern Spots");
            // The spot area's trigger sits at x -3, between the carrier at -7 and the tapped x 0,
            // so following the character brings the carrier into it.
            area.transform.position = new Vector3(-3, 0, 0);
            area.AddComponent<BoxCollider>().isTrigger = true;
            manager = area.AddComponent<LanternSpotManager>();
            spot = new GameObject("Spot").transform;
            spot.position = new Vector3(4, 0, 0);
            Sprite(spot.gameObject);
            manager.spots = new[] { spot };
        });

        // Following the character leads the carrier into the area; it walks to the one free spot,
        // places the lantern and disables itself.
        Tap(new Vector3(0, 0, 0));
        var carrying = carrier.GetComponent<LanternCarrier>();
        Assert.True(Until(() => !carrying.enabled));
        Assert.True(manager.AllSpotsUsed());
        Assert.Null(manager.GetFreeSpot());
        Assert.False(carrier.GetComponent<FollowCharacter>().enabled);
        // The carrier stops one unit short of the spot at x 4, and the lantern hangs one unit
        // above the spot.
        AssertNear(new Vector3(3, 0, 0), carrier.transform.position, 0.1f);
        AssertNear(new Vector3(4, 1, 0), lantern.transform.position);
        // Thirty more frames must not undo the placement or turn following back on.
        Fresh.Frames(30);
        Assert.True(manager.AllSpotsUsed());
        Assert.False(carrier.GetComponent<FollowCharacter>().enabled);
    }

    [Fact]
    public void MoveBackAndForthTurnsAtTheEndsOfItsHill()
    {
        MoveBackAndForth sheep = null, penned = null;
        Load(() =>
        {
            Hills();
            Walker<Character>("Character", a, -6).gameObject.SetActive(true);
            sheep = Walker<MoveBackAndForth>("Sheep", a, 5);
            sheep.gameObject.SetActive(true);
            // The pen lies at y 6, apart from both hills, and its intersector blocks it, so the
            // penned sheep never moves.
            penned = Walker<MoveBackAndForth>("Penned Sheep", Hill("Pen", new Vector3(-8, 6, 4), new Vector3(8, 6, 4)), 0);
            penned.Spline.GetComponent<SplineIntersector>().direction = Intersector.Direction.Block;
            penned.gameObject.SetActive(true);
        });
        Assert.False(penned.moving);

        Assert.True(sheep.moving);
        Assert.Equal(1, sheep.direction);
        // The sheep starts at x 5 heading towards x 8, turns there and faces the other way by a
        // negative x scale; capped at 300 frames.
        Assert.True(Until(() => sheep.direction < 0, 300));
        AssertNear(new Vector3(8, 0, 0), sheep.transform.position, 0.1f);
        Assert.True(sheep.transform.localScale.x < 0);
        // At the other end, x -8, it turns again and faces forward, never leaving hill a.
        Assert.True(Until(() => sheep.direction > 0));
        AssertNear(new Vector3(-8, 0, 0), sheep.transform.position, 0.1f);
        Assert.True(sheep.transform.localScale.x > 0);
        Assert.Same(a, sheep.Spline);
    }

    [Fact]
    public void StateBehavioursDriveTheMoverAndReportToTheController()
    {
        Character character = null;
        Animator animator = null;
        MoveOnSplineTo moveTo = null;
        Spline steep = null;
        Load(() =>
        {
            Hills();
            // Steep meets hill a where its y is 0: -4 + 8 * (x + 8) / 2 = 0 gives x = -7.
            steep = Hill("Steep", new Vector3(-8, -4, 3), new Vector3(-6, 4, 3));
            character = Walker<Character>("Character", a, -4);
            animator = Animated(character);
            animator.AddParameter("exhaustion", AnimatorControllerParameterType.Float);
            character.gameObject.AddComponent<ExhaustionController>();
            moveTo = character.gameObject.AddComponent<MoveOnSplineTo>();
            moveTo.mover = character;
            var first = new GameObject("First").AddComponent<SplineAligned>();
            first.transform.position = new Vector3(-2, 0, 0);
            first.Spline = a;
            var second = new GameObject("Second").AddComponent<SplineAligned>();
            // The second target lies on steep at x -7, the point where it crosses a.
            second.transform.position = new Vector3(-7, 0, 3);
            second.Spline = steep;
            moveTo.targets = new[] { first, second };
            character.gameObject.SetActive(true);
        });
        var info = new AnimatorStateInfo();
        int reached = 0, sat = 0, stood = 0, landed = 0;
        moveTo.targetReached.AddListener(() => reached++);
        var controller = character.GetComponent<MovementController>();
        controller.sitDownFinished.AddListener(() => sat++);
        controller.standingUpFinished.AddListener(() => stood++);
        controller.landFinished.AddListener(() => landed++);
        var moveOn = ScriptableObject.CreateInstance<MoveOn>();
        moveOn.onStates = States.Enter;

        // Each MoveOn entry sends the mover to the next target in the list.
        moveOn.OnStateEnter(animator, info, 0);
        Assert.True(Until(() => reached == 1));
        AssertNear(new Vector3(-2, 0, 0), character.transform.position, 0.1f);
        Assert.Equal(0f, animator.GetFloat("exhaustion"));

        moveOn.OnStateEnter(animator, info, 0);
        Assert.Same(steep, character.Target.Spline);
        // From x -2, the second target at x -7 lies towards lower x, hence orientation -1.
        Assert.Equal(-1, character.orientation);
        var flip = ScriptableObject.CreateInstance<FlipFromMovement>();
        flip.onStates = States.Exit;
        // FlipFromMovement on exit turns the facing to match, with a negative x scale.
        flip.OnStateExit(animator, info, 0);
        Assert.True(character.transform.localScale.x < 0);
        Assert.True(Until(() => reached == 2));
        Assert.Same(steep, character.Spline);
        // Exhaustion reads 0 after the flat target on a and 1 after the one on steep.
        Assert.Equal(1f, animator.GetFloat("exhaustion"));

        // With both targets used, a third entry reports no success.
        moveOn.OnStateEnter(animator, info, 0);
        Assert.False(moveTo.success);
        // Each behaviour on exit fires its matching MovementController event exactly once.
        ScriptableObject.CreateInstance<SitDownBehaviour>().OnStateExit(animator, info, 0);
        ScriptableObject.CreateInstance<StandUpBehaviour>().OnStateExit(animator, info, 0);
        ScriptableObject.CreateInstance<LandBehaviour>().OnStateExit(animator, info, 0);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { sat, stood, landed });
    }
}
