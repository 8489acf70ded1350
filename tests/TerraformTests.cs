using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Job 10: a drag on a hill given as engine input (the mouse), through InputManager and
/// SplineSelector to the hill's TerraformPoint.
/// </summary>
public class TerraformTests
{
    /// <summary>
    /// Shared by Screen, so every world-to-screen conversion uses the camera of the level built
    /// last by Level.
    /// </summary>
    static Camera camera;
    /// <summary>
    /// Event counters for shapingStarted, shapingDone and snapChanged. Level resets them and
    /// subscribes them again.
    /// </summary>
    static int started, done, snaps;

    /// <summary>
    /// A loaded level with the input objects, what scene adds, and one hill (-4,0) (0,1) (4,0)
    /// whose middle node is formable inside a box of 4 by 4 centred at (0, 1) + boxCentre. The
    /// nodes start before the hill's terraform, which reads their limits (the engine leaves the
    /// order of Start between objects to the project's settings).
    /// </summary>
    static T Level<T>(Vector3 boxCentre = default(Vector3), System.Action<T> data = null, System.Action scene = null) where T : TerraformPoint
    {
        // The order matters: the level and its camera, then the statistics and input objects, then
        // the optional scene callback, then the hill. Objects added by the callback therefore
        // exist before the hill and its terraform start.
        Fresh.Start();
        EngineHost.SetBuildScenes("Level");
        var thresholds = ScriptableObject.CreateInstance<Platform.PlatformThresholds>();
        SceneManager.LoadScene("Level");
        EngineHost.Step();

        camera = HillsTests.Level();
        var stats = new GameObject("Stats");
        stats.AddComponent<AnalyticsManagerDummy>();
        stats.AddComponent<LevelStats>();
        GameController.Instance.gameObject.AddComponent<InputManager>().thresholds = thresholds;
        GameController.Instance.gameObject.AddComponent<SplineSelector>().thresholds = thresholds;
        if (scene != null)
            scene();

        Spline spline = HillsTests.Hill("Hill", new Vector3(-4f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(4f, 0f, 0f));
        GameObject node = spline.splineNodesArray[1].gameObject;
        node.tag = "Formable Node";
        var box = node.AddComponent<BoxCollider>();
        box.size = new Vector3(4f, 4f, 1f);
        // The box centre is local to the node. Its default of zero centres the 4 by 4 limits on
        // (0, 1), which gives x from -2 to 2 and y from -1 to 3.
        box.center = boxCentre;
        node.AddComponent<FormableNode>();
        spline.gameObject.SetActive(true);
        EngineHost.Step();
        // Added after the step that started the nodes. The data callback runs before the next
        // step, so the terraform's Start sees the fields it sets.
        T terraform = spline.gameObject.AddComponent<T>();
        if (data != null)
            data(terraform);

        started = done = snaps = 0;
        GameController.Instance.shapingStarted.AddListener(() => started++);
        GameController.Instance.shapingDone.AddListener(() => done++);
        GameController.Instance.snapChanged.AddListener(() => snaps++);
        EngineHost.Step();
        return terraform;
    }

    static Vector2 Screen(float x, float y)
    {
        // Projects a world point at z 0 with the current level camera.
        return camera.WorldToScreenPoint(new Vector3(x, y, 0f));
    }

    static void Pointer(Vector2 position, bool pressed = true, int frames = 1)
    {
        // Button 0 of the mouse, which the asserts treat as pointer id -1.
        Input.SetMousePosition(position);
        Input.SetMouseButton(0, pressed);
        EngineHost.Step(frames);
    }

    /// <summary>Presses just below the node at (x, y), moves 0.2 up to start the drag, then moves in steps to each point.</summary>
    static void Drag(float x, float y, params Vector2[] path)
    {
        // Press at y-0.1 and move to y+0.1. Path points are offsets from that second position.
        Pointer(Screen(x, y - 0.1f));
        Pointer(Screen(x, y + 0.1f));
        foreach (Vector2 point in path)
            Pointer(Screen(x + point.x, y + 0.1f + point.y));
    }

    static Vector3 Node(Terraform terraform)
    {
        // The hill's middle node, index 1 of the three, which is the only formable one.
        return terraform.GetComponent<Spline>().splineNodesArray[1].transform.position;
    }

    [Fact]
    public void DragOnAHillMovesItsNodeMeshAndIntersections()
    {
        TerraformPoint terraform = Level<TerraformPoint>();
        Spline spline = terraform.GetComponent<Spline>();
        // A straight hill from (-4, 3) to (4, -1) crosses the test hill once, so there is exactly
        // one intersection before and after the drag.
        Spline other = HillsTests.Hill("Other", new Vector3(-4f, 3f, 0f), new Vector3(4f, -1f, 0f));
        other.gameObject.SetActive(true);
        EngineHost.Step();
        Intersection before = Assert.Single(terraform.intersector.intersections.Values);

        // The drag starts with the pointer at (0, 1.1) and ends at (0.5, 2.1). The node moves by
        // that same offset, from (0, 1) to (0.5, 2).
        Drag(0f, 1f, new Vector2(0.3f, 0.5f), new Vector2(0.5f, 1f));
        Assert.True(SplineSelector.Instance.IsPointerIdDragging(-1));
        Assert.Equal(1, started);
        Assert.True(GameController.Instance.IsShaping);
        HillsTests.Near(new Vector3(0.5f, 2f, 0f), Node(terraform), 0.01f);
        // Vertex 10 of the hill mesh is expected at the spline's midpoint, so it shows the mesh
        // being rebuilt from the moved node.
        Vector3 top = spline.GetComponent<MeshFilter>().sharedMesh.vertices[10];
        HillsTests.Near(spline.GetPositionOnSpline(0.5f), top);
        Assert.True(top.y > 1.9f);
        Intersection after = Assert.Single(terraform.intersector.intersections.Values);
        Assert.True(after.Position.y > before.Position.y + 0.2f);
        HillsTests.Near(spline.GetPositionOnSpline(after.Parameter), after.Position);

        // Releasing ends shaping and counts one drag. Moving the pointer afterwards must leave the
        // node where it was.
        Pointer(Screen(0.5f, 2.1f), false);
        Assert.Equal(1, done);
        Assert.False(GameController.Instance.IsShaping);
        Assert.False(SplineSelector.Instance.IsPointerIdDragging(-1));
        Assert.Equal(1, SplineSelector.Instance.NumDrags);
        Pointer(Screen(3f, 3f), false);
        HillsTests.Near(new Vector3(0.5f, 2f, 0f), Node(terraform), 0.01f);
    }

    [Fact]
    public void NodeStaysInsideItsHorizontalLimitsAndBouncesBackFromItsVerticalOnes()
    {
        TerraformPoint terraform = Level<TerraformPoint>();

        // Right, past x 2: held at the limit.
        Drag(0f, 1f, new Vector2(1f, 0f), new Vector2(2f, 0f), new Vector2(3f, 0f));
        Assert.Equal(2f, Node(terraform).x, 3);
        Pointer(Screen(3f, 1.1f), false);
        Assert.Equal(1, done);

        // Up, past y 3: the node follows over the limit until the pointer is 75 pixels (0.8) past
        // where it crossed it, then bounces around the limit for half a second and settles on it.
        Drag(2f, 1f, new Vector2(0f, 0.8f), new Vector2(0f, 1.6f), new Vector2(0f, 2.4f), new Vector2(0f, 2.6f));
        Assert.Equal(3.6f, Node(terraform).y, 2);
        Pointer(Screen(2f, 4.5f));
        Assert.Equal(4.4f, Node(terraform).y, 2);
        float lowest = 4.4f;
        // Over 35 still frames the node swings below 2.8 and then settles exactly on 3. A later
        // pointer move to 4.9 does not lift it, and done stays 1, so the bounce does not end the
        // drag.
        for (int frame = 0; frame < 35; frame++)
        {
            EngineHost.Step();
            lowest = Mathf.Min(lowest, Node(terraform).y);
        }
        Assert.True(lowest < 2.8f);
        Assert.Equal(3f, Node(terraform).y, 4);
        Pointer(Screen(2f, 4.9f));
        Assert.Equal(3f, Node(terraform).y, 4);
        Assert.Equal(1, done);

        // Back inside it follows again, from where the pointer is.
        Pointer(Screen(2f, 4.1f));
        Pointer(Screen(2f, 3.1f));
        Pointer(Screen(2f, 2.1f));
        Assert.Equal(2f, Node(terraform).y, 2);
        Pointer(Screen(2f, 2.1f), false);
        Assert.Equal(2, done);

        // Released over the limit before any bounce: it bounces after the release, then shaping ends.
        Drag(2f, 2f, new Vector2(0f, 0.6f), new Vector2(0f, 1.2f));
        Assert.Equal(3.2f, Node(terraform).y, 2);
        // Released there, shaping waits for the bounce: done stays 2 until 35 frames later, when
        // the node has settled on 3.
        Pointer(Screen(2f, 3.3f), false);
        Assert.Equal(2, done);
        Assert.True(GameController.Instance.IsShaping);
        EngineHost.Step(35);
        Assert.Equal(3f, Node(terraform).y, 4);
        Assert.Equal(3, done);
        Assert.False(GameController.Instance.IsShaping);
    }

    /// <summary>The node at (0, 1) inside limits y 0 to 4: snaps around y 2 within distance.</summary>
    static TerraformPointSnap SnapLevel(float distance, bool hardSnap)
    {
        return Level<TerraformPointSnap>(new Vector3(0f, 1f, 0f), snap =>
        {
            snap.distance = distance;
            snap.hardSnap = hardSnap;
            // The curve rises from 0 at 0 to 1 at 0.5 and sets how strongly the node is drawn to
            // the snap height.
            snap.snapCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f));
        });
    }

    [Fact]
    public void NodeSnapsNearTheSnapHeightAndIsEasedOntoItOnRelease()
    {
        TerraformPointSnap snap = SnapLevel(1f, false);
        Assert.Equal(2f, snap.snapY);

        // The pointer reaches 1.4, so without snapping the node would be at 1.3, 0.7 below 2.
        // Inside the 1.0 band it is drawn up to 1.648. No snap event fires until it reaches 2.
        Drag(0f, 1f, new Vector2(0f, 0.3f));
        Assert.Equal(1.648f, Node(snap).y, 3);
        Assert.Equal(0, snaps);
        // The test expects the node to lock at exactly 2 with the pointer at 1.8 and at 2.5. At
        // 3.3 it is 1.2 away, past the band, so it follows freely to 3.2; coming back to 2.3 snaps
        // it again. Each entry into and exit from the snap counts.
        Pointer(Screen(0f, 1.8f));
        Assert.Equal(2f, Node(snap).y);
        Assert.Equal(1, snaps);
        Pointer(Screen(0f, 2.5f));
        Assert.Equal(2f, Node(snap).y);
        Pointer(Screen(0f, 3.3f));
        Assert.Equal(3.2f, Node(snap).y, 3);
        Assert.Equal(2, snaps);
        Pointer(Screen(0f, 2.3f));
        Assert.Equal(2f, Node(snap).y);
        Assert.Equal(3, snaps);
        Assert.False(snap.CanBeLocked);
        Pointer(Screen(0f, 2.3f), false);
        Assert.True(snap.CanBeLocked);
        Assert.Equal(1, done);

        // Released off the snap height inside the band: eased onto it, and shaping ends after that.
        Drag(0f, 2f, new Vector2(0f, 0.7f));
        Assert.Equal(2.352f, Node(snap).y, 3);
        // After this release, shaping stays open and dragging is refused while the node eases onto
        // 2 over 20 frames. Only then does done reach 2.
        Pointer(Screen(0f, 2.8f), false);
        Assert.Equal(1, done);
        Assert.False(snap.CanDrag());
        EngineHost.Step(20);
        Assert.Equal(2f, Node(snap).y, 4);
        Assert.Equal(2, done);
        Assert.True(snap.CanDrag());
        Assert.True(snap.CanBeLocked);
    }

    [Fact]
    public void HardSnapTakesTheNodeFromThePointerAndMovesItToTheSnapHeight()
    {
        TerraformPointSnap snap = SnapLevel(0.5f, true);

        // Without soft pulling, the node sits where the pointer puts it, 1.3, which is 0.7 from 2
        // and outside the 0.5 band.
        Drag(0f, 1f, new Vector2(0f, 0.3f));
        Assert.Equal(1.3f, Node(snap).y, 3);
        // The pointer at 1.7 would put the node at 1.6, inside the band. The hard snap then ends
        // the pointer's drag.
        Pointer(Screen(0f, 1.7f));
        Assert.False(SplineSelector.Instance.IsPointerIdDragging(-1));
        // Thirty frames with the pointer elsewhere: the node moves to exactly (0, 2, 0), the mesh
        // follows it, and shaping ends without a release. The later release adds no second done.
        Pointer(Screen(1f, 3.5f), true, 30);
        Assert.Equal(new Vector3(0f, 2f, 0f), Node(snap));
        HillsTests.Near(Node(snap), snap.GetComponent<Spline>().GetPositionOnSpline(0.5f));
        Assert.Equal(1, done);
        Assert.True(snap.CanBeLocked);
        Pointer(Screen(1f, 3.5f), false);
        Assert.Equal(1, done);
    }

    [Fact]
    public void PointerOffEveryHillShapesNothing()
    {
        TerraformPoint terraform = Level<TerraformPoint>();

        // Starting 2 above the hill (more than a tenth of the screen height), and far below it.
        Drag(0f, 3.1f, new Vector2(0f, 0.5f), new Vector2(0f, 1f));
        // The press at y 3.0 lies 2 above the hill top, and the second press is far below it.
        // Neither starts shaping or counts as a drag, and the node stays at (0, 1, 0).
        Pointer(Screen(0f, 4f), false);
        Drag(0f, -5f, new Vector2(0f, 0.5f), new Vector2(0f, 1f));
        Pointer(Screen(0f, -4f), false);

        Assert.Equal(new Vector3(0f, 1f, 0f), Node(terraform));
        Assert.Equal(0, started);
        Assert.Equal(0, SplineSelector.Instance.NumDrags);
    }

    [Fact]
    public void HoldingOnAHillShowsOutlinesAndReleasingHidesThem()
    {
        Material walls = new Material((Shader)null);
        Renderer outline = null;
        // The scene callback runs before the hill is built, so the tree's ToggleOutline and the
        // walls material exist from the start.
        TerraformPoint terraform = Level<TerraformPoint>(default(Vector3), null, () =>
        {
            GameController.Instance.GetComponent<OutlineParameters>().wallsOutlineMaterial = walls;
            var tree = new GameObject("Tree");
            var child = new GameObject("Outline");
            child.transform.SetParent(tree.transform, false);
            outline = child.AddComponent<SpriteRenderer>();
            outline.enabled = false;
            tree.AddComponent<ToggleOutline>();
        });
        var hill = terraform.GetComponent<SplineMeshHill>();
        int shown = 0, hidden = 0;
        GameController.Instance.showOutlines.AddListener(() => shown++);
        GameController.Instance.hideOutlines.AddListener(() => hidden++);

        // Pressing just below the node and holding still for 30 frames shows the outlines but
        // starts no shaping.
        Pointer(Screen(0f, 0.9f), true, 30);
        Assert.True(shown > 0);
        Assert.Equal(0, started);
        Assert.True(outline.enabled);
        Assert.Equal(1f, walls.color.a);
        Assert.Equal(1f, hill.GetOutlineAlpha());

        // After the release, the walls and hill outline alphas are at 0 within 30 frames. The
        // sprite outline stays on until 40 further frames have passed.
        Pointer(Screen(0f, 0.9f), false, 30);
        Assert.Equal(1, hidden);
        Assert.Equal(0f, walls.color.a);
        Assert.Equal(0f, hill.GetOutlineAlpha());
        Assert.True(outline.enabled);
        EngineHost.Step(40);
        Assert.False(outline.enabled);
        Assert.Equal(new Vector3(0f, 1f, 0f), Node(terraform));
    }

    [Fact]
    public void ShapingPausesBodiesAdaptsJointsPlaysSoundsAndACancelLocksChildHills()
    {
        Rigidbody crate = null;
        HingeJoint joint = null;
        ShapingSound sound = null;
        TerraformPoint inner = null;
        TerraformPoint terraform = Level<TerraformPoint>(default(Vector3), hill =>
        {
            var events = hill.GetComponent<SplineEvents>();
            sound = hill.gameObject.AddComponent<ShapingSound>();
            // 4410 samples at 44100 Hz make each one-shot clip 0.1 s long. The 1 s shaping clip is
            // the loop.
            sound.start = AudioClip.Create("start", 4410, 1, 44100, false);
            sound.stop = AudioClip.Create("stop", 4410, 1, 44100, false);
            sound.revoke = AudioClip.Create("revoke", 4410, 1, 44100, false);
            sound.shaping = AudioClip.Create("shaping", 44100, 1, 44100, false);
            sound.clicks = new[] { sound.start, sound.stop };
            events.AddShapingStarted(sound.Started);
            events.AddShapingStopped(sound.Stopped);
            events.AddShapingRevoked(sound.Revoked);

            var bridge = new GameObject("Bridge");
            bridge.SetActive(false);
            bridge.transform.position = new Vector3(2f, 0.5f, 0f);
            joint = bridge.AddComponent<HingeJoint>();
            joint.spring = new JointSpring { spring = 10f };
            joint.limits = new JointLimits { min = -5f, max = 5f };
            bridge.AddComponent<StayOnSpline>().Spline = hill.GetComponent<Spline>();
            bridge.AddComponent<AdaptJointsOnShaping>().joints = new[]
            {
                new AdaptJointsOnShaping.ChangeJoint { joint = joint, spring = 50f, limits = new Vector2(30f, -10f) }
            };
            bridge.SetActive(true);

            hill.gameObject.AddComponent<ShowLockedOverlayInChildren>();
            // A second hill placed under the terraformed hill. Revoking the parent is expected to
            // lock it as well.
            Spline innerHill = HillsTests.Hill("Inner", new Vector3(-1f, -1f, 0f), new Vector3(1f, -1f, 0f));
            innerHill.transform.SetParent(hill.transform, true);
            inner = innerHill.gameObject.AddComponent<TerraformPoint>();
            innerHill.gameObject.SetActive(true);
        }, () =>
        {
            crate = new GameObject("Crate").AddComponent<Rigidbody>();
            crate.useGravity = false;
            crate.velocity = new Vector3(1f, 0f, 0f);
            crate.gameObject.AddComponent<PausePhysicsOnShaping>();
        });
        joint.gameObject.SendMessage("OnBecameVisible", null, SendMessageOptions.DontRequireReceiver);
        // sources[1] is the shaping loop, as in the sound tests.
        AudioSource loop = terraform.GetComponents<AudioSource>()[1];
        int innerRevoked = 0;
        inner.GetComponent<SplineEvents>().AddShapingRevoked(() => innerRevoked++);

        Drag(0f, 1f, new Vector2(0f, 0.5f));
        Assert.True(crate.isKinematic);
        Assert.Equal(50f, joint.spring.spring);
        Assert.Equal(-10f, joint.limits.min);
        Assert.Equal(30f, joint.limits.max);
        Assert.True(loop.isPlaying);

        // Releasing restores the crate's earlier velocity (1, 0, 0) along with non-kinematic
        // physics, and puts back the joint's spring 10 and max 5.
        Pointer(Screen(0f, 1.6f), false);
        Assert.False(crate.isKinematic);
        Assert.Equal(new Vector3(1f, 0f, 0f), crate.velocity);
        Assert.Equal(10f, joint.spring.spring);
        Assert.Equal(5f, joint.limits.max);
        Assert.False(loop.isPlaying);

        // Refused (as SplineSelector does when the character blocks the hill): the hill and the
        // hills below it show their locked outline.
        terraform.CancelDrag();
        Material outline = terraform.GetComponent<MeshRenderer>().sharedMaterials[0];
        Assert.Equal(1f, outline.GetFloat(ShaderProperyIDs._OutlineSwitch));
        Assert.Equal(1, innerRevoked);
        Assert.Equal(1f, inner.GetComponent<MeshRenderer>().sharedMaterials[0].GetFloat(ShaderProperyIDs._OutlineSwitch));
        Assert.False(loop.isPlaying);

        // Without its pause component the crate is left alone by the next shaping.
        Object.Destroy(crate.GetComponent<PausePhysicsOnShaping>());
        // The pointer is released away from the hill, which also lets the destroy take effect. The
        // new drag starts at 1.5, where the first drag left the node.
        Pointer(Screen(3f, 3f), false);
        Drag(0f, 1.5f, new Vector2(0f, 0.5f));
        Assert.Equal(2, started);
        Assert.False(crate.isKinematic);
    }

    [Fact]
    public void CharacterIsTintedTowardsTheLimitsOfItsHill()
    {
        Character character = null;
        SpriteRenderer sprite = null;
        Level<TerraformPoint>(default(Vector3), hill =>
        {
            // The hill's limits are set to parameters 0.2 and 0.8 with an outline edge fade of
            // 0.5. The character starts at 0.5, away from both limits.
            hill.GetComponent<SplineMeshHill>().OutlineEdgeFade = 0.5f;
            hill.GetComponent<SplineIntersector>().limits = new Vector2(0.2f, 0.8f);
            var gameObject = new GameObject("Character");
            gameObject.SetActive(false);
            gameObject.tag = "Character";
            gameObject.transform.position = hill.GetComponent<Spline>().GetPositionOnSpline(0.5f);
            gameObject.AddComponent<BoxCollider>();
            var visuals = new GameObject("Visuals");
            visuals.transform.SetParent(gameObject.transform, false);
            sprite = visuals.AddComponent<SpriteRenderer>();
            sprite.color = Color.white;
            character = gameObject.AddComponent<Character>();
            character.Spline = hill.GetComponent<Spline>();
            gameObject.AddComponent<TintCharacterAtLimits>().tint = Color.red;
            gameObject.SetActive(true);
        });
        EngineHost.Step();
        Assert.Equal(Color.white, sprite.color);
        // At the limit, 0.2, the sprite is fully red. At 0.35 the test expects green halfway
        // between red's 0 and white's 1.
        character.Parameter = 0.2f;
        EngineHost.Step();
        Assert.Equal(Color.red, sprite.color);
        character.Parameter = 0.35f;
        EngineHost.Step();
        Assert.Equal(0.5f, sprite.color.g, 3);
    }

    [Fact]
    public void DraggingASlaveHillShapesItWithItsMaster()
    {
        TerraformPoint slave = null;
        TerraformPoint master = Level<TerraformPoint>(default(Vector3), hill =>
        {
            Spline track = HillsTests.Hill("Track", new Vector3(-3f, -1f, 0f), new Vector3(0f, -0.5f, 0f), new Vector3(3f, -1f, 0f));
            track.transform.SetParent(hill.transform, true);
            GameObject node = track.splineNodesArray[1].gameObject;
            node.tag = "Formable Node";
            node.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
            node.AddComponent<FormableNode>();
            slave = track.gameObject.AddComponent<TerraformPoint>();
            // The track follows the hill as its master. Its own middle node starts at (0, -0.5)
            // and has the same 4 by 4 box.
            slave.masterTerraform = hill;
            track.gameObject.SetActive(true);
        });

        // Taken on the slave's curve, the drag goes to the master, which hands it on.
        Drag(0f, -0.5f, new Vector2(0f, 0.5f));
        Assert.Same(master, SplineSelector.Instance.GetTerraform(-1));
        Assert.Equal(1.5f, Node(master).y, 3);
        Assert.Equal(0f, Node(slave).y, 3);
        Assert.Equal(0f, slave.GetComponent<Spline>().GetPositionOnSpline(0.5f).y, 3);
        Assert.Equal(1, started);
        Pointer(Screen(0f, 0.1f), false);
        Assert.Equal(1, done);
        Assert.False(GameController.Instance.IsShaping);
    }
}
