/*
 * These tests build small scenes in code, advance simulated time with Fresh.Frames, and then
 * assert on the transforms, renderers, rigidbodies and materials that the components under test
 * leave behind. The static helpers at the top do the repeated setup. They make gravity-free
 * bodies, straight splines through given points, and sprite-atlas objects whose resolution folders
 * hold disabled frame renderers. Shown then reports which atlas frames ended up enabled. Every
 * test begins with Fresh.Start, and most create a main camera early, because distance, streaming,
 * parallax and pointer positions are measured against it.
 */
using System.Linq;
using DigitalRuby.ThunderAndLightning;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Builds a material with no shader. The tests only assign it to renderers and set or read its
    /// float and texture properties.
    /// </summary>
    static Material Material() => new Material((Shader)null);

    /// <summary>
    /// RequireReceiver makes an unhandled message an error instead of a silent no-op. A misspelled
    /// engine callback such as OnBecameVisible would therefore show up rather than pass unnoticed.
    /// </summary>
    static void Message(GameObject go, string message) => go.SendMessage(message, null, SendMessageOptions.RequireReceiver);

    /// <summary>
    /// Gravity is off so that any velocity asserted later comes only from the force, torque or
    /// swipe under test. An example is the door's x velocity of 1.
    /// </summary>
    static Rigidbody Body(GameObject go)
    {
        var body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        return body;
    }

    /// <summary>
    /// Linear mode makes the spline run straight between consecutive points, so positions on it are
    /// easy to predict. For example, the hill lies on y = 0 from x = -5 to 5. UpdateSpline runs
    /// after every node is placed so the spline reflects the final positions. A null parent leaves
    /// the spline at the scene root.
    /// </summary>
    static Spline Line(string name, Transform parent, params Vector3[] points)
    {
        var spline = Fresh.Child(parent, name).AddComponent<Spline>();
        spline.interpolationMode = Spline.InterpolationMode.Linear;
        foreach (var point in points)
            spline.AddSplineNode().transform.position = point;
        spline.UpdateSpline();
        return spline;
    }

    /// <summary>A sprite-atlas object as the editor tool leaves it: Render/50,100,150,200/frame, every frame hidden.</summary>
    static GameObject AtlasObject(Transform parent, string name, string[] frames, params string[] missingIn)
    {
        // CreateOrGetRender yields the resolution folders under Render. Each folder gets one
        // disabled MeshRenderer per frame name, except folders named in missingIn. For example,
        // passing "200" leaves the highest folder empty to test fallback.
        var go = Fresh.Child(parent, name);
        foreach (Transform folder in FlatlasObjectMaker.CreateOrGetRender(go.transform))
            foreach (string frame in frames)
                if (!missingIn.Contains(folder.name))
                    Fresh.Child(folder, frame).AddComponent<MeshRenderer>().enabled = false;
        return go;
    }

    /// <summary>
    /// Passing true includes renderers on inactive objects. Only enabled renderers are reported,
    /// each as "folder/frame" such as "100/Walk_12", in hierarchy order.
    /// </summary>
    static string[] Shown(GameObject atlasObject) =>
        atlasObject.GetComponentsInChildren<MeshRenderer>(true).Where(r => r.enabled).Select(r => r.transform.parent.name + "/" + r.name).ToArray();

    [Fact]
    public void AtlasAnimationShowsOneFrameAtTheResolutionTheCameraDistanceAllows()
    {
        // The camera sits 10 units in front of the character at the origin. FlatlasCamera on the
        // camera is what the resolution choice below is measured against.
        Fresh.Start();
        var camera = Fresh.MainCamera(new Vector3(0, 0, -10));
        camera.gameObject.AddComponent<FlatlasCamera>();
        var animator = new GameObject("Character").AddComponent<FlatlasAnimator>();
        var body = AtlasObject(animator.transform, "Body", new[] { "Walk_12", "Walk_13" });
        Fresh.Frames(1);

        // The argument names the child before '*' and the frame after it. "Walk/12" maps to the
        // renderer named "Walk_12", and at 10 units away it is shown from folder 100. Switching to
        // 13 leaves only the new frame enabled, not both.
        animator.EnableFrameObject("Body*Walk/12");
        Assert.Equal(new[] { "100/Walk_12" }, Shown(body));
        animator.EnableFrameObject("Body*Walk/13");
        Assert.Equal(new[] { "100/Walk_13" }, Shown(body));

        // Moving the camera to 40 units and stepping one frame moves the shown frame into folder
        // 50 without another EnableFrameObject call. The resolution follows distance on its own.
        camera.transform.position = new Vector3(0, 0, -40);
        Fresh.Frames(1);
        Assert.Equal(new[] { "50/Walk_13" }, Shown(body));

        // A name with no '*' part shows no frame at all. RotateX("Body*true") mirrors the object
        // by setting its Render child's x scale to -1.
        animator.EnableFrameObject("Body");
        Assert.Empty(Shown(body));
        animator.RotateX("Body*true");
        Assert.Equal(-1f, body.transform.Find("Render").localScale.x);

        // A child that is no atlas object yet becomes one on its first frame.
        var tail = Fresh.Child(animator.transform, "Tail");
        // Tail has no atlas structure and no FlatlasObject beforehand. After the call its
        // FlatlasObject reports the underscore form "Wag_1".
        animator.EnableFrameObject("Tail*Wag/1");
        Assert.Equal("Wag_1", tail.GetComponent<FlatlasObject>().currentName);
        // A copy loaded with a frame shown switches from that frame, in the folder holding it.
        var head = AtlasObject(animator.transform, "Head", new[] { "Nod_1", "Nod_2" });
        // Nod_1 is enabled before instantiating, so the copy starts with a visible frame. The copy
        // is addressed by copy.name because Instantiate gives it a name different from "Head".
        head.transform.Find("Render/100/Nod_1").GetComponent<MeshRenderer>().enabled = true;
        var copy = Object.Instantiate(head, animator.transform);
        animator.EnableFrameObject(copy.name + "*Nod/2");
        Assert.Equal(new[] { "100/Nod_2" }, Shown(copy));
    }

    [Fact]
    public void AtlasResolutionFollowsDensityAndScaleAndFallsBackToLowerFrames()
    {
        Fresh.Start();
        // The screen density is set before anything else is built. The folders expected below
        // depend on it together with distance and scale.
        Screen.SetDpi(320);
        var camera = Fresh.MainCamera(new Vector3(0, 0, -5));
        camera.gameObject.AddComponent<FlatlasCamera>();
        var animator = new GameObject("Scene").AddComponent<FlatlasAnimator>();
        // Near is given no frame in folder 200, which makes the 4K case fall back.
        var near = AtlasObject(animator.transform, "Near", new[] { "Idle_1" }, "200");
        var far = AtlasObject(animator.transform, "Far", new[] { "Idle_1" });
        // Far is 20 units from the camera, which sits at z -5, and is scaled by 2.
        far.transform.position = new Vector3(0, 0, 15);
        far.transform.localScale = new Vector3(2, 2, 2);
        animator.EnableFrameObject("Near*Idle/1");
        animator.EnableFrameObject("Far*Idle/1");
        Fresh.Frames(1);

        // 5 units away: 4K allowed at this density, but there is no 4K frame, so HD is shown.
        Assert.Equal(new[] { "150/Idle_1" }, Shown(near));
        // 20 units away at scale 2 counts as 10: HD.
        Assert.Equal(new[] { "150/Idle_1" }, Shown(far));
    }

    [Fact]
    public void StandaloneFramesSwitchAndAtlasScaleIsApplied()
    {
        Fresh.Start();
        var flag = new GameObject("Flag");
        // FlatlasStandaloneObject switches frames by toggling child objects by name rather than by
        // atlas folders.
        flag.AddComponent<FlatlasStandaloneObject>();
        var frame1 = Fresh.Child(flag.transform, "Frame 1");
        var frame2 = Fresh.Child(flag.transform, "Frame 2");
        frame1.SetActive(false);
        frame2.SetActive(false);
        // Showing Frame 2 and then Frame 1 checks that enabling one frame deactivates the
        // previously shown one.
        flag.SendMessage("EnableFrameObject", "Frame 2", SendMessageOptions.RequireReceiver);
        flag.SendMessage("EnableFrameObject", "Frame 1", SendMessageOptions.RequireReceiver);
        Assert.True(frame1.activeSelf);
        Assert.False(frame2.activeSelf);

        var scaled = new GameObject("Big Tree");
        scaled.AddComponent<FlatlasObject>();
        // A scale of 2 is applied uniformly to localScale after one frame, giving (2, 2, 2).
        scaled.AddComponent<FlatlasScaleWorkaround>().scale = 2;
        Fresh.Frames(1);
        Assert.Equal(new Vector3(2, 2, 2), scaled.transform.localScale);
    }

    [Fact]
    public void GustsReachVisibleTreesAfterTheirDelayAndSetShaderOffsets()
    {
        Fresh.Start();
        // A fixed seed makes the random gust timing and direction repeat from run to run.
        Random.InitState(3);
        var camera = Fresh.MainCamera(new Vector3(0, 0, -10));
        // A flat curve from (0, 1) to (1, 1) keeps the wind strength factor at 1 throughout.
        camera.gameObject.AddComponent<WindManager>().strengthCurve = AnimationCurve.Linear(0, 1, 1, 1);
        var tree = new GameObject("Tree");
        var stem = Fresh.Child(tree.transform, "Stem");
        var body = Body(stem);
        // The stem's force reaches its body only through the controller's component list. The
        // WindListener on the stem is what feeds that chain.
        stem.AddComponent<ApplyForceController>().components = new[] { stem.AddComponent<ApplyForce>() };
        stem.AddComponent<WindListener>();
        var leaves = Fresh.Child(tree.transform, "Leaves");
        // The leaves stay inactive until all their components are added, so they are all present
        // when the object is switched on.
        leaves.SetActive(false);
        var sprite = leaves.AddComponent<SpriteRenderer>();
        // A 64 × 128 texture at 64 pixels per unit gives a sprite 1 unit wide and 2 tall, pivoted
        // at its bottom centre.
        sprite.sprite = Sprite.Create(new Texture2D(64, 128), new Rect(0, 0, 64, 128), new Vector2(0.5f, 0), 64);
        sprite.sharedMaterial = Material();
        leaves.AddComponent<SpriteReplacer>();
        leaves.AddComponent<VisibleEvent>();
        leaves.AddComponent<WindListener>();
        var shader = leaves.AddComponent<ApplyWindToShader>();
        // Strength 0 to 1000 maps to an offset distance of 0.1 to 0.5, so with no wind the offset
        // reads 0.1. The base offset maps the same range to 0 to 0.2.
        shader.strengthToOffset = new MapFloat(0, 1000, 0.1f, 0.5f);
        shader.strengthToBaseOffset = new MapFloat(0, 1000, 0, 0.2f);
        leaves.SetActive(true);
        Fresh.Frames(1);

        // After one frame the SpriteRenderer has been replaced by a MeshRenderer drawing a
        // four-vertex quad. That quad's material is the one read below.
        Assert.Null(leaves.GetComponent<SpriteRenderer>());
        Assert.Equal(4, leaves.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        var material = leaves.GetComponent<MeshRenderer>().sharedMaterial;
        Assert.Equal(0.1f, material.GetFloat(ShaderProperyIDs._OffsetDistance));

        // The gust starts a screen diagonal off screen and sweeps in: it reaches the tree seconds later.
        Message(leaves, "OnBecameVisible");
        // Five seconds at 60 frames a second pass with the gust not yet at the tree, so the stem
        // is still at rest.
        Fresh.Frames(60 * 5);
        Assert.Equal(Vector3.zero, body.velocity);
        // After 15 more seconds the gust has arrived. The stem moves only along x, the offset
        // distance has risen above its calm value of 0.1, and the base offset leans the same way
        // as the push.
        Fresh.Frames(60 * 15);
        Assert.NotEqual(0f, body.velocity.x);
        Assert.Equal(0f, body.velocity.y);
        Assert.True(material.GetFloat(ShaderProperyIDs._OffsetDistance) > 0.1f);
        Assert.Equal(Mathf.Sign(body.velocity.x), Mathf.Sign(material.GetFloat(ShaderProperyIDs._BaseOffset)));

        // The stem's listener goes while the leaves stay: their visibility no longer reaches it.
        Object.Destroy(stem.GetComponent<WindListener>());
        // A frame is stepped after Destroy because the component is only removed at the end of a
        // frame. The visibility messages then run without it.
        Fresh.Frames(1);
        Message(leaves, "OnBecameInvisible");
        Message(leaves, "OnBecameVisible");
        Fresh.Frames(60 * 20);
        // Twenty further seconds of gusts must log no error now that the stem has no listener.
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Error]"));
    }

    [Fact]
    public void EventsTriggersSwipesAndShapingMoveBodies()
    {
        Fresh.Start();
        Fresh.MainCamera(new Vector3(0, 0, -10));
        // GameController is created before the interactive objects that the later frames drive.
        new GameObject("Game Controller").AddComponent<GameController>();

        var sign = new GameObject("Sign");
        var signVisible = sign.AddComponent<VisibleEvent>();
        var door = new GameObject("Door");
        door.SetActive(false);
        var doorBody = Body(door);
        var push = door.AddComponent<ApplyForceDuration>();
        push.duration = 0.5f;
        // The push's direction and strength are private, so they are set through reflection.
        Fresh.SetField(push, "direction", new Vector3(1, 0, 0));
        Fresh.SetField(push, "strength", 2f);
        // The push is wired to the sign's becameVisible event while the door is still inactive. It
        // therefore starts from its first enable with the event hooked.
        push.startEvent.Initialize(signVisible, "becameVisible");
        door.SetActive(true);

        var area = new GameObject("Updraft");
        var areaCollider = area.AddComponent<BoxCollider>();
        areaCollider.isTrigger = true;
        areaCollider.size = new Vector3(10, 10, 10);
        // The 10-unit trigger box centred at the origin contains the leaf, which also sits at the
        // origin. The leaf gets an upward force of 3 while inside.
        var updraft = area.AddComponent<ApplyForceTriggerArea>();
        updraft.direction = new Vector3(0, 1, 0);
        updraft.strength = 3;
        var leaf = new GameObject("Leaf");
        leaf.AddComponent<BoxCollider>();
        var leafBody = Body(leaf);

        // The post is held on the straight hill spline. ShapingStarted on the hill's SplineEvents
        // is called below while the lantern is visible.
        var hill = Line("Hill", null, new Vector3(-5, 0, 0), new Vector3(5, 0, 0));
        hill.gameObject.AddComponent<SplineEvents>();
        var post = new GameObject("Post");
        post.AddComponent<StayOnSpline>().Spline = hill;
        var lantern = Fresh.Child(post.transform, "Lantern");
        var lanternBody = Body(lantern);
        var torque = lantern.AddComponent<ApplyTorque>();
        Fresh.SetField(torque, "direction", new Vector3(0, 0, 1));
        Fresh.SetField(torque, "strength", 50f);
        lantern.AddComponent<ApplyTorqueController>().components = new[] { torque };

        var buoy = new GameObject("Buoy");
        Body(buoy);
        // A WaveReceiver with frequency 2 rocks the buoy, which shows as a nonzero z rotation
        // after 60 frames.
        buoy.AddComponent<WaveReceiver>().frequency = 2;
        var swing = new GameObject("Swing");
        var swingBody = Body(swing);
        var sinus = swing.AddComponent<ApplySinusForce>();
        sinus.direction = new Vector3(1, 0, 0);
        // The sinus force is applied at the swing's own origin, so it pushes the swing without
        // turning it.
        sinus.applyAt = swing.transform;
        Fresh.Frames(1);

        Message(sign, "OnBecameVisible");
        Message(lantern, "OnBecameVisible");
        hill.GetComponent<SplineEvents>().ShapingStarted();
        Fresh.Frames(60);
        // A force of 2 for 0.5 seconds on the default mass of 1 gives 2 × 0.5 / 1 = 1 unit per
        // second along x.
        Assert.Equal(1f, doorBody.velocity.x, 3);
        Assert.True(leafBody.velocity.y > 1f);
        Assert.True(lanternBody.angularVelocity.z > 0f);
        Assert.NotEqual(0f, buoy.transform.eulerAngles.z);
        // Pushed once a physics step, whatever the frame rate: (sin t + 1) / 2 over the 50 steps.
        Assert.Equal(0.73f, swingBody.velocity.x, 2);

        var boat = new GameObject("Boat");
        var boatBody = Body(boat);
        boat.AddComponent<DraggableEvents>();
        boat.AddComponent<ApplyForceOnSwipe>();
        // The press and release are 200 pixels apart along x and 5 frames apart. The boat ends
        // with a velocity of (-100, 0, 0), pointing in the drag direction.
        var swipe = new PointerEventData(null) { pointerId = 1, pressPosition = new Vector2(500, 300), position = new Vector2(500, 300) };
        ExecuteEvents.Execute(boat, swipe, ExecuteEvents.beginDragHandler);
        Fresh.Frames(5);
        swipe.position = new Vector2(300, 300);
        ExecuteEvents.Execute(boat, swipe, ExecuteEvents.endDragHandler);
        Fresh.Frames(2);
        Assert.Equal(new Vector3(-100, 0, 0), boatBody.velocity);

        // A slow drag is no swipe.
        ExecuteEvents.Execute(boat, swipe, ExecuteEvents.beginDragHandler);
        // The same 200-pixel drag spread over 60 frames adds nothing: the velocity is unchanged.
        Fresh.Frames(60);
        ExecuteEvents.Execute(boat, swipe, ExecuteEvents.endDragHandler);
        Fresh.Frames(2);
        Assert.Equal(new Vector3(-100, 0, 0), boatBody.velocity);
    }

    [Fact]
    public void WaterMeshesAreBuiltAndTheShadowWaveFollowsTheBoat()
    {
        Fresh.Start();
        Fresh.MainCamera(new Vector3(0, 0, -10));
        var shadow = new GameObject("Boat Shadow");
        var wave = Fresh.Child(shadow.transform, "Wave");
        // The wave stays inactive until its private target is set, so the target is already known
        // when it first runs.
        wave.SetActive(false);
        wave.AddComponent<MeshFilter>();
        var waveRenderer = wave.AddComponent<MeshRenderer>();
        wave.AddComponent<Wave>();
        var boat = new GameObject("Boat");
        Fresh.SetField(wave.AddComponent<ShadowMovementWaves>(), "target", boat.transform);
        wave.SetActive(true);

        var radial = new GameObject("Pond");
        radial.AddComponent<MeshFilter>();
        radial.AddComponent<MeshRenderer>().sharedMaterial = Material();
        radial.AddComponent<RadialWave>();
        var stream = new GameObject("Stream");
        var streamRenderer = stream.AddComponent<MeshRenderer>();
        streamRenderer.sharedMaterial = Material();
        stream.AddComponent<NoiseTexGen>();
        var falls = new GameObject("Falls");
        falls.AddComponent<MeshRenderer>().sharedMaterial = Material();
        // Only Falls is given an override shader. Brook is created next with the same component to
        // check that the override does not carry over.
        Fresh.SetField(falls.AddComponent<NoiseTexGenRepeating>(), "OverrideShader", Shader.Find("Custom/Falls"));
        var brook = new GameObject("Brook");
        brook.AddComponent<MeshRenderer>().sharedMaterial = Material();
        var brookNoise = brook.AddComponent<NoiseTexGenRepeating>();
        Fresh.Frames(1);

        var waveMesh = wave.GetComponent<MeshFilter>().sharedMesh;
        // The wave mesh is built during the first frame. Its vertex and submesh counts are fixed
        // for these defaults.
        Assert.Equal(474, waveMesh.vertexCount);
        Assert.Equal(4, waveMesh.subMeshCount);
        // Moving the boat to x 20 and stepping one frame moves the shadow to x 8. It also writes
        // the wave offset, fade and Gerstner values into the renderer's property block rather than
        // into the material.
        boat.transform.position = new Vector3(20, 1, 0);
        Fresh.Frames(1);
        var block = new MaterialPropertyBlock();
        waveRenderer.GetPropertyBlock(block);
        Assert.Equal(8f, shadow.transform.position.x);
        Assert.Equal(16f, block.GetFloat(ShaderProperyIDs._WaveOffset));
        Assert.Equal(0.8163f, block.GetFloat(ShaderProperyIDs._FadeWave), 3);
        // With no line texture the wave's shape still reaches its block.
        Assert.Equal(0.8f, block.GetFloat(ShaderProperyIDs._GerstnerFreq));

        // Centre, an inner ring and an outer ring on the edge of the 40 x 20 box, on the inner ring's side.
        var vertices = radial.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.Equal(81, vertices.Length);
        // Vertex 0 is the centre, 1 to 40 the inner ring and 41 to 80 the outer ring, which gives
        // 1 + 40 + 40 = 81. Each outer vertex must touch the x = ±20 or z = ±10 edge. Its positive
        // dot product with the matching inner vertex puts it on the same side of the centre.
        for (int i = 1; i <= 40; i++)
        {
            Vector3 outer = vertices[i + 40];
            Assert.True(Mathf.Abs(Mathf.Abs(outer.x) - 20) < 0.001f || Mathf.Abs(Mathf.Abs(outer.z) - 10) < 0.001f, outer.ToString());
            Assert.True(Vector3.Dot(outer, vertices[i]) > 0f);
        }
        // Stream's NoiseTexGen supplies a RenderTexture as the material's _OffsetMap.
        Assert.IsType<RenderTexture>(streamRenderer.material.GetTexture(Shader.PropertyToID("_OffsetMap")));
        // One object's override shader is its own: the next one takes the default.
        Assert.Equal("Custom/NoiseTexGenRepeating", ((Material)Fresh.Field(brookNoise, "mat").GetValue(brookNoise)).shader.name);
    }

    [Fact]
    public void WaterfallMakesRoomForRocksAndFingers()
    {
        Fresh.Start();
        // The camera sits 5 units below the origin, level with the middle of the 10-unit-tall
        // waterfall.
        Fresh.MainCamera(new Vector3(0, -5, -10));
        var controller = new GameObject("Game Controller");
        controller.AddComponent<GameController>();
        controller.AddComponent<InputManager>();
        // The splash prefab has the child names and particle system that the finger effects
        // instantiate from it.
        var splash = EngineHost.CreatePrefab("Splash");
        Fresh.Child(splash.transform, "Left Edge");
        Fresh.Child(splash.transform, "Right Edge");
        Fresh.Child(splash.transform, "Cloud Particles").AddComponent<ParticleSystem>();

        var waterfall = Fresh.Child(new GameObject("River").transform, "Waterfall");
        waterfall.SetActive(false);
        waterfall.AddComponent<MeshFilter>();
        waterfall.AddComponent<MeshRenderer>().sharedMaterials = new[] { Material(), Material() };
        var quad = new Mesh();
        // The collider quad is 7 units wide and runs from y 0 down to y -10. Its UVs run from 1 at
        // the top to 0 at the bottom.
        quad.vertices = new[] { new Vector3(-3.5f, 0, 0), new Vector3(3.5f, 0, 0), new Vector3(3.5f, -10, 0), new Vector3(-3.5f, -10, 0) };
        quad.uv = new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
        quad.triangles = new[] { 0, 1, 3, 3, 1, 2 };
        waterfall.AddComponent<MeshCollider>().sharedMesh = quad;
        // One rock under Collider Rocks occupies an effects slot before any finger arrives.
        Fresh.Child(Fresh.Child(waterfall.transform, "Collider Rocks").transform, "Rock").AddComponent<WaterfallCollider>();
        Fresh.Child(Fresh.Child(waterfall.transform, "Visuals Main").transform, "Waves").AddComponent<ParticleSystemRenderer>();
        var effects = Fresh.Child(waterfall.transform, "Visuals Effects").transform;
        waterfall.AddComponent<WaterfallGPUInteractable>().fingerParticlesPrefab = splash;
        waterfall.SetActive(true);
        Fresh.Frames(1);

        // The first frame rebuilds the render mesh with 8 vertices and creates 6 children under
        // Visuals Effects.
        Assert.Equal(8, waterfall.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.Equal(6, effects.childCount);

        // Slot 0 holds the rock, so the finger takes slot 1.
        var finger = effects.GetChild(1);
        Input.SetMousePosition(new Vector3(960, 540));
        Input.SetMouseButton(0, true);
        // Pointer id -1 is the left mouse button in the engine's pointer events. The press is sent
        // to the waterfall at screen position 960, 540.
        ExecuteEvents.Execute(waterfall, new PointerEventData(null) { pointerId = -1, position = new Vector2(960, 540) }, ExecuteEvents.pointerDownHandler);
        Fresh.Frames(1);
        Assert.True(finger.GetComponentInChildren<ParticleSystem>().isPlaying);
        // The finger lands at (0, -5), under the camera's centre, and 0.1 in front of the water
        // plane. The rock's slot stays without playing particles.
        Assert.True(Vector3.Distance(new Vector3(0, -5, -0.1f), finger.position) < 0.001f);
        Assert.False(effects.GetChild(0).GetComponentInChildren<ParticleSystem>().isPlaying);

        Input.SetMousePosition(new Vector3(1200, 300));
        Fresh.Frames(1);
        // While the button is held, moving the mouse right and down drags the finger to x > 2 and
        // y < -7.
        Assert.True(finger.position.x > 2 && finger.position.y < -7);
        Input.SetMouseButton(0, false);
        ExecuteEvents.Execute(waterfall, new PointerEventData(null) { pointerId = -1 }, ExecuteEvents.pointerUpHandler);
        Fresh.Frames(1);
        Assert.False(finger.GetComponentInChildren<ParticleSystem>().isPlaying);

        // A finger dragged onto the water is let go on its own release, not another finger's.
        InputTests.Touches((0, 960, 540, TouchPhase.Began), (1, 100, 100, TouchPhase.Began));
        ExecuteEvents.Execute(waterfall, new PointerEventData(null) { pointerId = 0, position = new Vector2(960, 540) }, ExecuteEvents.pointerEnterHandler);
        // Touch 1, which never entered the water, ending does not release finger 0. Its particles
        // keep playing until touch 0 itself ends.
        InputTests.Touches((0, 960, 540, TouchPhase.Stationary), (1, 100, 100, TouchPhase.Ended));
        Assert.True(finger.GetComponentInChildren<ParticleSystem>().isPlaying);
        InputTests.Touches((0, 960, 540, TouchPhase.Ended));
        // An empty touch list follows the ended touch 0. After it the finger's particles have
        // stopped.
        InputTests.Touches();
        Assert.False(finger.GetComponentInChildren<ParticleSystem>().isPlaying);

        // Switched off under a held finger, it lets the finger go; switched on again, it splashes again.
        var interactable = waterfall.GetComponent<WaterfallGPUInteractable>();
        var press = new PointerEventData(null) { pointerId = -1, position = new Vector2(960, 540) };
        Input.SetMouseButton(0, true);
        ExecuteEvents.Execute(waterfall, press, ExecuteEvents.pointerDownHandler);
        Fresh.Frames(1);
        // Disabling the component while the button is held stops the finger's particles within a
        // frame.
        interactable.enabled = false;
        Fresh.Frames(1);
        Assert.False(finger.GetComponentInChildren<ParticleSystem>().isPlaying);
        interactable.enabled = true;
        ExecuteEvents.Execute(waterfall, press, ExecuteEvents.pointerDownHandler);
        Fresh.Frames(1);
        // Enabling again and pressing reuses the existing slots: there are still 6 children and
        // the same finger plays again.
        Assert.Equal(6, effects.childCount);
        Assert.True(finger.GetComponentInChildren<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void BirdsLeaveAMovingRopeAndLandOnTheNext()
    {
        Fresh.Start();
        // A fixed seed makes the bird's choices repeat from run to run.
        Random.InitState(1);
        var ropeA = new GameObject("Rope A");
        // Rope A lies along y 0 from x -5 to 5. Rope B lies along y 2 from x 10 to 20, to the
        // right of and above A.
        var splineA = Line("Spline", ropeA.transform, new Vector3(-5, 0, 0), new Vector3(5, 0, 0));
        var ropeB = new GameObject("Rope B");
        Line("Spline", ropeB.transform, new Vector3(10, 2, 0), new Vector3(20, 2, 0));

        var prefab = EngineHost.CreatePrefab("Bob");
        var birdObject = Fresh.Child(prefab.transform, "Bird");
        var body = birdObject.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        birdObject.AddComponent<StayOnSpline>();
        var bird = birdObject.AddComponent<Bird>();
        bird.animator = birdObject.AddComponent<Animator>();
        // The bird's three path nodes start at the origin. The third is kept on a spline, and the
        // target follows the path at speed 0.5.
        var path = Line("Path", prefab.transform, Vector3.zero, Vector3.zero, Vector3.zero);
        bird.nodes = path.splineNodesArray.Select(n => n.gameObject).ToArray();
        bird.nodes[2].AddComponent<StayOnSpline>();
        bird.target = Fresh.Child(prefab.transform, "Target");
        var follow = bird.target.AddComponent<SplineAnimator>();
        follow.spline = path;
        follow.speed = 0.5f;

        var flock = new GameObject("Birds");
        // The flock stays inactive until its ropes, prefab and thresholds are set, so it spawns
        // its one bird with that configuration.
        flock.SetActive(false);
        var birds = flock.AddComponent<BirdController>();
        birds.ropes = new[] { ropeA, ropeB };
        birds.birdAmount = 1;
        Fresh.SetField(birds, "birdPrefab", prefab);
        birds.yThreshold = 0.5f;
        birds.flyEnableRate = 1;
        birds.velocity = 10;
        birds.yMiddleNodeOffset = 2;
        flock.SetActive(true);
        Fresh.Frames(5);
        var perched = Object.FindObjectOfType<Bird>();
        // Five frames in, the bird sits on rope A at height 0.
        Assert.Equal(0f, perched.transform.position.y, 3);

        // Lowering every node of rope A by 2 moves it more than the yThreshold of 0.5. Within 10
        // frames the bird becomes non-kinematic, meaning it has taken off.
        foreach (var node in splineA.splineNodesArray)
            node.transform.position += new Vector3(0, -2, 0);
        Fresh.Frames(10);
        Assert.False(perched.GetComponent<Rigidbody>().isKinematic);
        Fresh.Frames(180);
        Assert.True(perched.GetComponent<Rigidbody>().isKinematic);
        // Three seconds later it is kinematic again on rope B, at height 2 and inside x 11 to 19,
        // away from B's ends.
        Assert.Equal(2f, perched.transform.position.y, 3);
        Assert.InRange(perched.transform.position.x, 11f, 19f);
    }

    [Fact]
    public void RopeIsBuiltBetweenItsAnchorsAndKeepsItsLength()
    {
        Fresh.Start();
        var element = EngineHost.CreatePrefab("Element");
        element.AddComponent<HingeJoint>();
        var bridge = new GameObject("Bridge").transform;
        // Both anchors are kinematic bodies 6 units apart along x.
        var start = Fresh.Child(bridge, "Start");
        start.AddComponent<Rigidbody>().isKinematic = true;
        var end = Fresh.Child(bridge, "End");
        end.transform.position = new Vector3(6, 0, 0);
        end.AddComponent<Rigidbody>().isKinematic = true;
        var ropeObject = Fresh.Child(bridge, "Rope");
        // The rope stays inactive until its anchors and element prefab are set, so it builds with
        // them on its first enable.
        ropeObject.SetActive(false);
        var splineObject = Fresh.Child(ropeObject.transform, "Spline");
        splineObject.AddComponent<Spline>();
        splineObject.AddComponent<SplineMesh>();
        var rope = ropeObject.AddComponent<Rope>();
        rope.start = start.transform;
        rope.end = end.transform;
        rope.elementPrefab = element;
        ropeObject.SetActive(true);
        Fresh.Frames(1);

        var elements = ropeObject.transform.Find("Physics").Cast<Transform>().ToArray();
        // Six units at 1.1 give a length of 6.6, split into three elements of 2.2. Their centres
        // are at 1.1, 3.3 and 5.5.
        Assert.Equal(new[] { 1.1f, 3.3f, 5.5f }, elements.Select(e => (float)System.Math.Round(e.position.x, 3)));
        // Each element's first joint links to the one before it, and the first element links to
        // Start. The last element has a second joint linked to End.
        Assert.Equal(new[] { "Start", elements[0].name, elements[1].name }, elements.Select(e => e.GetComponent<Joint>().connectedBody.name));
        Assert.Equal(end.GetComponent<Rigidbody>(), elements[2].GetComponents<Joint>()[1].connectedBody);
        var nodes = splineObject.GetComponent<Spline>().splineNodesArray;
        // The spline's nodes are parented to Start, the middle element and End, so the rope's mesh
        // follows the physics chain.
        Assert.Equal(new[] { start.transform, elements[1], end.transform }, nodes.Select(n => n.transform.parent));
        Assert.Equal(10, splineObject.GetComponent<SplineMesh>().segmentCount);

        // Pulled apart beyond its slack, both anchors give way to the longest allowed length.
        end.transform.position = new Vector3(9, 0, 0);
        Fresh.Frames(1);
        // With End pulled to x 9, the anchors end 6.6 apart, which is the 6 × 1.1 length allowed
        // when the rope was built.
        Assert.Equal(6.6f, end.transform.position.x - start.transform.position.x, 3);

        // A copy finds the rope built inside it and keeps its own length.
        var copy = Object.Instantiate(bridge.gameObject).transform;
        copy.Find("End").position += new Vector3(3, 0, 0);
        Fresh.Frames(1);
        // The copy's anchors start 6.6 apart, so its allowed length is 6.6 × 1.1 = 7.26 when its
        // End is pulled 3 further.
        Assert.Equal(6.6f * 1.1f, copy.Find("End").position.x - copy.Find("Start").position.x, 3);
    }

    [Fact]
    public void StormStrikesAtRandomIntervalsAndThundersAfterwards()
    {
        Fresh.Start();
        // A fixed seed fixes when the random strike interval ends.
        Random.InitState(5);
        Fresh.MainCamera(new Vector3(0, 0, -10));
        var bolt = new GameObject("Bolt").AddComponent<LightningBoltPrefabScript>();
        bolt.TrunkWidthRange = new RangeOfFloats { Minimum = 1, Maximum = 2 };
        var storm = new GameObject("Storm");
        storm.SetActive(false);
        var weather = storm.AddComponent<ThunderAndLightning>();
        weather.LightningBoltScript = bolt;
        weather.startPoint = Fresh.Child(storm.transform, "Top").transform;
        weather.startPoint.position = new Vector3(0, 10, 20);
        weather.endPoint = Fresh.Child(storm.transform, "Ground").transform;
        weather.endPoint.position = new Vector3(0, -10, 20);
        // The thunder clip holds 88200 mono samples at 44100 Hz, which is 2 seconds long.
        weather.ThunderSoundsNormal = weather.ThunderSoundsIntense = new[] { AudioClip.Create("Thunder", 88200, 1, 44100, false) };
        storm.SetActive(true);

        // Nine seconds pass with no strike yet.
        Fresh.Frames(60 * 9);
        Assert.Equal(0, bolt.StrikeCount);
        int frames = 0;
        // One frame is stepped at a time until the first strike, for at most 20 seconds, so the
        // loop ends even if no strike comes.
        while (bolt.StrikeCount == 0 && frames++ < 60 * 20)
            Fresh.Frames(1);
        Assert.Equal(1, bolt.StrikeCount);
        // Striking leaves the configured trunk width range as it was. The strike's second point
        // lies below its first, from Top towards Ground.
        Assert.Equal(1f, bolt.TrunkWidthRange.Minimum);
        Assert.True(bolt.LastStrike[1].y < bolt.LastStrike[0].y);
        // Thunder is heard after the strike: one second later the storm's AudioSource is playing.
        Fresh.Frames(60);
        Assert.True(storm.GetComponent<AudioSource>().isPlaying);

        // The asset's demo scripts: a held key strikes every frame, a drag strikes along its points.
        Camera.main.orthographic = true;
        new GameObject("Event System").AddComponent<EventSystem>();
        var path = new GameObject("Path Bolt").AddComponent<LightningSplineScript>();
        var demo = new GameObject("Demo");
        demo.SetActive(false);
        demo.AddComponent<DemoScriptPrefabTutorial>().LightningScript = bolt;
        var trigger = demo.AddComponent<DemoScriptTriggerPath>();
        trigger.Script = path;
        trigger.SplineToggle = demo.AddComponent<UnityEngine.UI.Toggle>();
        demo.SetActive(true);
        // Space held for 3 frames adds 3 strikes to the storm's one. The mouse drag fires none on
        // that bolt, so the count reaches 4.
        Input.SetKey(KeyCode.Space, true);
        Fresh.Frames(3);
        Input.SetKey(KeyCode.Space, false);
        Input.SetMousePosition(new Vector3(100, 100));
        // Pressing at (100, 100) and moving to (1800, 900) one frame later gives the path bolt two
        // points in manual mode.
        Input.SetMouseButton(0, true);
        Fresh.Frames(1);
        Input.SetMousePosition(new Vector3(1800, 900));
        Fresh.Frames(1);
        Assert.Equal(4, bolt.StrikeCount);
        Assert.True(path.ManualMode);
        Assert.Equal(2, path.LastStrike.Length);
    }

    static Streamable StreamedHill(float x, bool keepActive = false)
    {
        // The hill is inactive while configured, so keepActive is already set when the Streamable
        // first runs.
        var go = new GameObject("Hill " + x);
        go.SetActive(false);
        go.transform.position = new Vector3(x, 0, 0);
        go.AddComponent<SplineMeshHill>();
        go.AddComponent<MeshRenderer>();
        var streamable = go.AddComponent<Streamable>();
        streamable.keepActive = keepActive;
        go.SetActive(true);
        return streamable;
    }

    [Fact]
    public void PartsAreStreamedInAheadOfTheCameraAndOutBehindIt()
    {
        Fresh.Start();
        var camera = Fresh.MainCamera(new Vector3(0, 0, -10));
        // Two hills share x 150 to check that both are handled. The hill at -300 has keepActive
        // set and must stay on wherever the camera is.
        var hills = new[] { StreamedHill(0), StreamedHill(150), StreamedHill(150), StreamedHill(300), StreamedHill(-300, true) };
        camera.gameObject.AddComponent<StreamManager>().streamables = hills;
        System.Func<string> modes = () => string.Join(",", hills.Select(h => h.GetComponent<SplineMeshHill>().updateMode == SplineMeshHill.UpdateMode.DontUpdate ? "off" : "on"));
        Fresh.Frames(1);
        // With the camera at x 0, only the hill at 0 and the kept-active one update.
        Assert.Equal("on,off,off,off,on", modes());

        camera.transform.position = new Vector3(120, 0, -10);
        Fresh.Frames(1);
        // At x 120 both hills at 150 switch on and the hill at 0, now behind, switches off.
        Assert.Equal("off,on,on,off,on", modes());
        camera.transform.position = new Vector3(260, 0, -10);
        Fresh.Frames(1);
        // At x 260 the hill at 300 is on and the two at 150 are off, while the kept-active hill
        // stays on throughout.
        Assert.Equal("off,off,off,on,on", modes());
    }

    [Fact]
    public void RepeatedPartsAreStitchedOnAheadOfTheCamera()
    {
        Fresh.Start();
        Random.InitState(2);
        var camera = Fresh.MainCamera(new Vector3(0, 0, -10));
        var parts = new RepeatPart[3];
        for (int i = 0; i < parts.Length; i++)
        {
            var go = new GameObject("Part " + i);
            // Three parts of width 20 sit edge to edge at x 0, 20 and 40.
            go.transform.position = new Vector3(i * 20, 0, 0);
            parts[i] = go.AddComponent<RepeatPart>();
            Fresh.SetField(parts[i], "width", 20f);
            parts[i].visualWidth = 20;
        }
        new GameObject("Repeat").AddComponent<RepeatManager>();
        // The camera moves from x 0 to 50 in steps of 5, with one frame at each stop.
        for (int x = 0; x <= 50; x += 5)
        {
            camera.transform.position = new Vector3(x, 0, -10);
            Fresh.Frames(1);
        }
        // The part left behind is pooled, and a pooled one is stitched on at the right edge.
        Assert.Equal(new[] { 40f, 60f }, parts.Where(p => p.gameObject.activeSelf).Select(p => p.transform.position.x).OrderBy(x => x));
    }

    [Fact]
    public void ParallaxScalesDepthAroundTheCamera()
    {
        Fresh.Start();
        var camera = Fresh.MainCamera(new Vector3(0, 0, -10));
        camera.orthographic = true;
        var mountains = new GameObject("Mountains");
        mountains.transform.position = new Vector3(10, 5, 75);
        // Adding Parallax at depth 75, with the camera at z -10, halves the position to (5, 2.5,
        // 37.5) and the scale to 0.5. No frame needs to be stepped for this.
        mountains.AddComponent<Parallax>();
        Assert.Equal(new Vector3(5, 2.5f, 37.5f), mountains.transform.position);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), mountains.transform.localScale);

        camera.transform.position = new Vector3(20, 0, -10);
        Fresh.Frames(1);
        // Moving the camera 20 along x moves the mountains half as far, to 5 + 0.5 × 20 = 15.
        Assert.Equal(15f, mountains.transform.position.x);
    }

    [Fact]
    public void AnimationStateScalesTheCharactersDisplaceDistance()
    {
        Fresh.Start();
        var character = new GameObject("Character");
        // The character is tagged "Character", the tag used to find it.
        character.tag = "Character";
        var animator = character.AddComponent<Animator>();
        var visuals = Fresh.Child(character.transform, "Visuals").AddComponent<MeshRenderer>();
        visuals.sharedMaterial = Material();
        visuals.sharedMaterial.SetFloat(ShaderProperyIDs._DrawnAnimationDisplaceDistance, 0.4f);
        var onEnter = ScriptableObject.CreateInstance<AdaptDisplaceDistance>();
        onEnter.displaceDistanceFactor = 0.5f;

        // Exiting before any enter leaves the distance at 0.4. Entering then scales it by the
        // factor: 0.4 × 0.5 = 0.2.
        onEnter.OnStateExit(animator, default(AnimatorStateInfo), 0);
        Assert.Equal(0.4f, visuals.material.GetFloat(ShaderProperyIDs._DrawnAnimationDisplaceDistance));
        onEnter.OnStateEnter(animator, default(AnimatorStateInfo), 0);
        Assert.Equal(0.2f, visuals.material.GetFloat(ShaderProperyIDs._DrawnAnimationDisplaceDistance));
    }

    [Fact]
    public void BoatEnteringTheWaterTakesTheLakeLine()
    {
        Fresh.Start();
        // MoveTo is put on the camera before the boat scene is built.
        Fresh.MainCamera(new Vector3(0, 0, -10)).gameObject.AddComponent<MoveTo>();
        new GameObject("Game Controller").AddComponent<GameController>();
        var shore = Line("Shore", null, new Vector3(-20, 0, 0), new Vector3(-10, 0, 0));
        var character = new GameObject("Character");
        character.tag = "Character";
        // The character walks the shore spline at x -20 to -10, away from the water gate.
        character.AddComponent<MoveOnSpline>().Spline = shore;
        var boat = new GameObject("Boat");
        boat.SetActive(false);
        boat.transform.position = new Vector3(0, 3, 0);
        boat.AddComponent<ConfigurableJoint>();
        Fresh.Child(boat.transform, "Weight").AddComponent<FixedJoint>();
        Fresh.Child(boat.transform, "Hull").AddComponent<BoxCollider>();
        boat.AddComponent<DraggableEvents>();
        // The deck is a two-point spline across the top of the boat at y 3, with spline events and
        // an intersector.
        var deck = Line("Deck", boat.transform, new Vector3(-1, 3, 0), new Vector3(1, 3, 0)).gameObject;
        deck.AddComponent<SplineEvents>();
        deck.AddComponent<SplineIntersector>();
        boat.AddComponent<BoatController>();
        // The boat stays inactive until its joints, hull, deck and controller are all added.
        boat.SetActive(true);
        var lake = new GameObject("Lake");
        lake.transform.position = new Vector3(0, -1, 0);
        lake.transform.localScale = new Vector3(10, 1, 1);
        var gate = new GameObject("Enter Water");
        var gateCollider = gate.AddComponent<BoxCollider>();
        gateCollider.isTrigger = true;
        gateCollider.size = new Vector3(4, 10, 4);
        // The gate's 4 × 10 × 4 trigger around the origin contains the boat at y 3. Its boat line
        // is the lake at y -1.
        gate.AddComponent<EnterWaterTrigger>().boatLine = lake.AddComponent<HorizontalLine>();
        Fresh.Frames(3);

        // Within three frames the gate has switched itself off and the boat has dropped to the
        // lake's height of -1.
        Assert.False(gate.activeSelf);
        Assert.Equal(-1f, boat.transform.position.y, 1);
        var controller = boat.GetComponent<BoatController>();
        controller.LeaveWater();
        Fresh.Frames(3);
        // Leaving and entering the water again connects the joint to a body whose own joint is
        // anchored at the lake line, (0, -1, 0).
        controller.EnterWater();
        Assert.Equal(new Vector3(0, -1, 0), boat.GetComponent<ConfigurableJoint>().connectedBody.GetComponent<ConfigurableJoint>().connectedAnchor);
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Error]"));
    }
}
