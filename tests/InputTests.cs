/*
 * Drives pointer input through a loaded level and checks what InputManager and the pointer helpers
 * report. Level subscribes a scene-load handler that builds the camera, the controller, an
 * InputManager with its thresholds asset and an event system, then loads the scene and steps once.
 * Mouse and Touches set the engine's input and step one frame, so InputManager raises its down,
 * held and up events, which Record turns into strings. Event builds the PointerEventData that the
 * tests hand straight to Tappable, Hoverable and the other helpers. The static camera, event
 * system and thresholds fields carry what the setup creates into these helpers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 8, pointer input: the engine's mouse and touches each frame through InputManager to its
/// listeners, and the engine's pointer events to Tappable, Hoverable and the event helpers.
/// </summary>
public class InputTests
{
    /// <summary>
    /// Set anew by each Level call: thresholds just before the load, and the camera and event
    /// system inside its handler; Event reads the latter two.
    /// </summary>
    static Platform.PlatformThresholds thresholds;
    static Camera camera;
    static EventSystem eventSystem;

    /// <summary>
    /// A level as its scene holds it: main camera, game controller, input manager (with its
    /// thresholds asset) and event system; the asset takes its values on the scene load.
    /// </summary>
    static InputManager Level()
    {
        Fresh.Start();
        EngineHost.SetBuildScenes("Level");
        InputManager input = null;
        // The handler runs only when the load finishes and reads the thresholds field at that
        // point, so it assigns the asset created below, after the subscription.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            var cameraObject = new GameObject("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            cameraObject.AddComponent<MainCamera>();
            new GameObject("Game Controller").AddComponent<GameController>();
            var inputObject = new GameObject("Input Manager");
            // The object is kept inactive while thresholds is assigned, so the InputManager's
            // Awake and OnEnable run with the asset already set.
            inputObject.SetActive(false);
            input = inputObject.AddComponent<InputManager>();
            input.thresholds = thresholds;
            inputObject.SetActive(true);
            eventSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
            // These 8 pixels become the squared drag threshold of 64 checked in the first test.
            eventSystem.pixelDragThreshold = 8;
        };
        thresholds = ScriptableObject.CreateInstance<Platform.PlatformThresholds>();
        SceneManager.LoadScene("Level");
        // This single Step lets the load finish and the handler run, which is what assigns input.
        EngineHost.Step();
        return input;
    }

    static List<string> Record(InputManager input)
    {
        var log = new List<string>();
        // Mouse events carry id -1 and touches carry their finger id; held lines show the frame's
        // delta, and up lines show the drag vector from the press point.
        input.OnPointerDown += p => log.Add("down " + p.id + " " + p.position);
        input.OnPointer += p => log.Add("held " + p.id + " " + p.position + " " + p.delta);
        input.OnPointerUp += p => log.Add("up " + p.id + " " + p.position + " " + p.dragVector);
        return log;
    }

    /// <summary>
    /// The given touches replace the whole set for the next step, so a call with none leaves no
    /// touches down.
    /// </summary>
    internal static void Touches(params (int id, float x, float y, TouchPhase phase)[] touches)
    {
        var list = new Touch[touches.Length];
        for (int i = 0; i < touches.Length; i++)
            list[i] = new Touch { fingerId = touches[i].id, position = new Vector2(touches[i].x, touches[i].y), phase = touches[i].phase };
        Input.SetTouches(list);
        EngineHost.Step();
    }

    /// <summary>
    /// Sets the mouse position and left button together, then steps one frame so the input manager
    /// reads both.
    /// </summary>
    static void Mouse(float x, float y, bool pressed)
    {
        Input.SetMousePosition(new Vector3(x, y));
        Input.SetMouseButton(0, pressed);
        EngineHost.Step();
    }

    /// <summary>What the engine's input module hands to the object under the pointer.</summary>
    static PointerEventData Event(int pointerId, float x, float y, bool dragging = false)
    {
        return new PointerEventData(eventSystem)
        {
            pointerId = pointerId, position = new Vector2(x, y), dragging = dragging, pressEventCamera = camera
        };
    }

    /// <summary>
    /// In its first frame the mouse press fires a down and a held with zero delta, then a held with
    /// delta 3; the touch ends at (160,120), so its up carries the drag vector (60,20) from its
    /// start at (100,100).
    /// </summary>
    [Fact]
    public void TapAndDragArriveAsPointerDataWithTheirDecision()
    {
        var input = Level();
        var log = Record(input);
        PointerData tap = default, drag = default;
        input.OnPointerUp += p => { if (p.id == -1) tap = p; else drag = p; };

        Mouse(100, 200, true);
        Mouse(103, 200, true);
        Mouse(103, 200, false);
        Touches((0, 100, 100, TouchPhase.Began));
        Assert.True(input.IsPointerPressed(0));
        Touches((0, 130, 100, TouchPhase.Moved));
        Touches((0, 160, 120, TouchPhase.Ended));
        // An empty step clears the touch list so no touch lingers into the later checks.
        Touches();

        Assert.Equal(new[]
        {
            "down -1 (100.0, 200.0)", "held -1 (100.0, 200.0) (0.0, 0.0)", "held -1 (103.0, 200.0) (3.0, 0.0)",
            "up -1 (103.0, 200.0) (3.0, 0.0)",
            "down 0 (100.0, 100.0)", "held 0 (100.0, 100.0) (0.0, 0.0)", "held 0 (130.0, 100.0) (30.0, 0.0)",
            "up 0 (160.0, 120.0) (60.0, 20.0)",
        }, log);
        Assert.False(input.IsPointerPressed(0));
        // GetPointerData still returns the last position after the release.
        Assert.Equal(new Vector2(160, 120), input.GetPointerData(0).position);

        // The listeners' decision: within the event system's drag threshold (8 px) and the tap
        // timeout it is a tap, beyond it a drag.
        Platform.InputThresholds rules = input.thresholds.input;
        // The threshold is squared because drag vectors are compared by sqrMagnitude: 8 × 8 = 64.
        Assert.Equal(64f, rules.GetDragThresholdSqr(-1));
        // The mouse moved 3 pixels, 9 squared, which is under 64, and was released within the tap
        // timeout, so it is a tap.
        Assert.True(tap.dragVector.sqrMagnitude < rules.GetDragThresholdSqr(tap.id) && tap.dragTime < rules[tap.id].tapTimeout);
        // The touch's 60² + 20² = 4000 exceeds 64, so it is a drag.
        Assert.True(drag.dragVector.sqrMagnitude > rules.GetDragThresholdSqr(drag.id));
        // delta is only the last frame's step, from (130,100) to (160,120).
        Assert.Equal(new Vector2(30, 20), drag.delta);
    }

    /// <summary>
    /// In the frame the touches begin, the held mouse ends and its up is logged after their down
    /// and held; a finger missing from the next list gets an up with its last position and drag
    /// vector.
    /// </summary>
    [Fact]
    public void PointersAreTrackedApartAndReleasedWhenTheyVanish()
    {
        var input = Level();
        var log = Record(input);

        // A hovering mouse is no pointer; a held mouse ends when touches take over.
        Mouse(50, 50, false);
        Mouse(60, 60, true);
        Touches((0, 10, 10, TouchPhase.Began), (1, 500, 500, TouchPhase.Began));
        Touches((0, 20, 10, TouchPhase.Moved), (1, 500, 490, TouchPhase.Moved));
        // Finger 1 is gone without an end phase.
        Touches((0, 20, 10, TouchPhase.Ended));

        Assert.Equal(new[]
        {
            "down -1 (60.0, 60.0)", "held -1 (60.0, 60.0) (0.0, 0.0)",
            "down 0 (10.0, 10.0)", "held 0 (10.0, 10.0) (0.0, 0.0)", "down 1 (500.0, 500.0)", "held 1 (500.0, 500.0) (0.0, 0.0)",
            "up -1 (60.0, 60.0) (0.0, 0.0)",
            "held 0 (20.0, 10.0) (10.0, 0.0)", "held 1 (500.0, 490.0) (0.0, -10.0)",
            "up 0 (20.0, 10.0) (10.0, 0.0)", "up 1 (500.0, 490.0) (0.0, -10.0)",
        }, log);
        // After the last step no pointer is still pressed, neither the mouse nor either touch.
        Assert.False(input.IsPointerPressed(-1) || input.IsPointerPressed(0) || input.IsPointerPressed(1));
    }

    /// <summary>
    /// A press on pointer 0 with a click 12 frames later is one tap, reported with the world point
    /// of screen point (960,540), which is the origin here.
    /// </summary>
    [Fact]
    public void TappableFiresForATapWithinItsTimeoutOnly()
    {
        Level();
        var tappable = new GameObject("Lever").AddComponent<Tappable>();
        tappable.sendWorldPoint = true;
        var taps = new List<TouchData>();
        var downs = new List<TouchData>();
        tappable.tapEvent.AddListener(taps.Add);
        tappable.downEvent.AddListener(downs.Add);
        EngineHost.Step();

        tappable.OnPointerDown(Event(0, 960, 540));
        Fresh.Frames(12);
        tappable.OnPointerClick(Event(0, 960, 540));
        Assert.Single(taps);
        Assert.Equal(0, taps[0].id);
        Assert.True((taps[0].worldPoint - Vector3.zero).sqrMagnitude < 1e-6f);
        Assert.Single(downs);

        // A long press, a drag and a click of another pointer are no taps.
        tappable.OnPointerDown(Event(0, 960, 540));
        Fresh.Frames(40);
        tappable.OnPointerClick(Event(0, 960, 540));
        tappable.OnPointerDown(Event(0, 960, 540));
        // A click marked as dragging, and a click from pointer 1 that never pressed, are refused
        // as well.
        tappable.OnPointerClick(Event(0, 960, 540, dragging: true));
        tappable.OnPointerClick(Event(1, 960, 540));
        Assert.Single(taps);

        // A press while input is locked is not recorded.
        GameController.Instance.LockInput = true;
        // The locked press is not counted, so the click after unlocking finds no press; downs
        // holds three presses: the first, the long one and the one before the dragging click.
        Fresh.Frames(40);
        tappable.OnPointerDown(Event(0, 960, 540));
        GameController.Instance.LockInput = false;
        tappable.OnPointerClick(Event(0, 960, 540));
        Assert.Single(taps);
        Assert.Equal(3, downs.Count);
    }

    /// <summary>
    /// With checkPressed, an enter counts only for the pointer held over the object: the plain
    /// enter and pointer -2's enter log nothing, and the release of -1 logs its exit.
    /// </summary>
    [Fact]
    public void HoverableWithCheckPressedFollowsTheHeldPointer()
    {
        Level();
        var hoverable = new GameObject("Bush").AddComponent<Hoverable>();
        hoverable.checkPressed = true;
        var log = new List<string>();
        hoverable.enterEvent.AddListener(t => log.Add("enter " + t.id + " " + t.worldPoint));
        hoverable.exitEvent.AddListener(t => log.Add("exit " + t.id));
        EngineHost.Step();

        hoverable.OnPointerEnter(Event(-1, 300, 300));
        Assert.Empty(log);

        Mouse(300, 300, true);
        hoverable.OnPointerDown(Event(-1, 300, 300));
        hoverable.OnPointerEnter(Event(-1, 300, 300));
        hoverable.OnPointerEnter(Event(-2, 300, 300));
        Mouse(300, 300, false);
        hoverable.OnPointerUp(Event(-1, 300, 300));

        // Without checkPressed a plain hover counts; another pointer's exit fires no exit event.
        hoverable.checkPressed = false;
        hoverable.OnPointerEnter(Event(3, 400, 300));
        hoverable.OnPointerExit(Event(4, 400, 300));

        Assert.Equal(new[] { "enter -1 (300.0, 300.0, 10.0)", "exit -1", "enter 3 (400.0, 300.0, 10.0)" }, log);
    }

    /// <summary>
    /// validScreenSpace is given in screen fractions, so (0.5,0,0.5,1) is the right half; the
    /// touch-only listener's minimum id of 0 excludes the mouse's id of -1.
    /// </summary>
    [Fact]
    public void GeneralTapEventFiresForPointersInItsScreenArea()
    {
        Level();
        var right = new GameObject("Right Half").AddComponent<GeneralTapEvent>();
        right.validScreenSpace = new Rect(0.5f, 0f, 0.5f, 1f);
        var touchesOnly = new GameObject("Touches Only").AddComponent<GeneralTapEventPointerRange>();
        touchesOnly.validScreenSpace = new Rect(0f, 0f, 1f, 1f);
        touchesOnly.minPointerIdAllowed = 0;
        int rightTaps = 0, touchTaps = 0;
        right.tapEvent.AddListener(() => rightTaps++);
        touchesOnly.tapEvent.AddListener(() => touchTaps++);
        EngineHost.Step();

        Mouse(100, 500, true);
        Mouse(100, 500, false);
        Assert.Equal(0, rightTaps);
        Mouse(1500, 500, true);
        // A tap is counted on release, not on press.
        Assert.Equal(0, rightTaps);
        Mouse(1500, 500, false);
        Assert.Equal(1, rightTaps);
        Assert.Equal(0, touchTaps);
        Touches((0, 1500, 500, TouchPhase.Began));
        Touches((0, 1500, 500, TouchPhase.Ended));
        // A touch in the right half counts for both listeners.
        Assert.Equal(2, rightTaps);
        Assert.Equal(1, touchTaps);

        // Once destroyed it hears no more taps, and the others still do.
        Object.Destroy(right.gameObject);
        Touches((0, 1500, 500, TouchPhase.Began));
        Touches((0, 1500, 500, TouchPhase.Ended));
        // The destroyed listener stays at 2 while the other reaches 2, and no error line is
        // logged.
        Assert.Equal((2, 2), (rightTaps, touchTaps));
        Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("[Error]"));
    }

    /// <summary>
    /// Near sits at the origin and far at x 3, each with a collider, and the overlay passes pointer
    /// down and click events on to both.
    /// </summary>
    [Fact]
    public void EventPassthroughHandsPointerEventsToReceiversUnderThePointer()
    {
        Level();
        var near = new GameObject("Near");
        near.AddComponent<BoxCollider>();
        var nearTappable = near.AddComponent<Tappable>();
        var far = new GameObject("Far");
        far.transform.position = new Vector3(3f, 0f, 0f);
        far.AddComponent<BoxCollider>();
        var farTappable = far.AddComponent<Tappable>();
        var passthrough = new GameObject("Overlay").AddComponent<EventPassthrough>();
        passthrough.receivers = new[] { near, far };
        passthrough.events = EventPassthrough.EventTypes.PointerDown | EventPassthrough.EventTypes.PointerClick;
        int nearTaps = 0, farTaps = 0;
        nearTappable.tapEvent.AddListener(t => nearTaps++);
        farTappable.tapEvent.AddListener(t => farTaps++);
        EngineHost.Step();

        ExecuteEvents.Execute(passthrough.gameObject, Event(0, 960, 540), ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(passthrough.gameObject, Event(0, 960, 540), ExecuteEvents.pointerClickHandler);
        // Without CheckOverlap every receiver gets the events, so both tap.
        Assert.Equal((1, 1), (nearTaps, farTaps));

        passthrough.CheckOverlap = true;
        ExecuteEvents.Execute(passthrough.gameObject, Event(0, 960, 540), ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(passthrough.gameObject, Event(0, 960, 540), ExecuteEvents.pointerClickHandler);
        // With CheckOverlap only near, whose collider lies under the pointer at (960,540), gets
        // them.
        Assert.Equal((2, 1), (nearTaps, farTaps));

        // Clicks left out of its events are not passed on.
        passthrough.events = EventPassthrough.EventTypes.PointerDown;
        ExecuteEvents.Execute(passthrough.gameObject, Event(0, 960, 540), ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(passthrough.gameObject, Event(0, 960, 540), ExecuteEvents.pointerClickHandler);
        Assert.Equal((2, 1), (nearTaps, farTaps));
    }

    [Fact]
    public void DragEventsArePassedUpToTheParentThatHandlesThem()
    {
        Level();
        // LogLevel All lets the debug line from the drag path reach the log that the last
        // assertion searches.
        UnityDebugger.Debugger.LogLevel = UnityDebugger.LogLevel.All;
        var scroll = new GameObject("Scroll").AddComponent<ReceiveDragEvent>();
        var item = new GameObject("Item");
        item.transform.SetParent(scroll.transform);
        item.AddComponent<PassDragEventsUp>();
        EngineHost.Step();

        // The search starts at the item, and the returned object is the first in the hierarchy
        // that handles drags, which is the item itself.
        GameObject handler = ExecuteEvents.ExecuteHierarchy(item, Event(0, 10, 10, dragging: true), ExecuteEvents.dragHandler);

        Assert.Same(item, handler);
        Assert.Contains(EngineHost.Log, line => line.Contains("hello from draghandler"));
    }

    /// <summary>Stands for the engine's own input modules, counting what the event system asks of it.</summary>
    class CountingModule : BaseInputModule
    {
        /// <summary>
        /// Counts of each call the event system makes on the module.
        /// </summary>
        public int activated, processed, deactivated;

        public override void ActivateModule() { activated++; }
        public override void DeactivateModule() { deactivated++; }
        public override void Process() { processed++; }
    }

    /// <summary>
    /// The system object is built inactive with two counting modules, a stick cursor module and a
    /// stick mouse, then activated at once so they all start together.
    /// </summary>
    [Fact]
    public void MultiModuleEventSystemRunsEveryModuleAndPausesWithoutFocusOnDesktops()
    {
        var input = Level();
        var log = Record(input);
        var systemObject = new GameObject("Multi EventSystem");
        systemObject.SetActive(false);
        var first = systemObject.AddComponent<CountingModule>();
        var second = systemObject.AddComponent<CountingModule>();
        systemObject.AddComponent<StickCursorModule>();
        var stickMouse = systemObject.AddComponent<Platform.Switch.SwitchControllerMouse>();
        var system = systemObject.AddComponent<MultiModuleEventSystem>();
        systemObject.SetActive(true);
        EventSystem.current = system;

        EngineHost.Step();
        // Both modules were activated and processed in a single step, so every enabled module
        // runs, not just one.
        Assert.Equal((1, 1, 1, 1), (first.activated, first.processed, second.activated, second.processed));

        second.enabled = false;
        EngineHost.Step();
        // Disabling the second module deactivates it once and stops its processing, while the
        // first keeps going.
        Assert.Equal((2, 1, 1), (first.processed, second.processed, second.deactivated));

        // Without a controller the Switch stick cursor is no pointer and its module never runs.
        Assert.Equal(30, stickMouse.cursorId);
        Assert.False(input.IsPointerPressed(stickMouse.cursorId));
        Assert.Empty(log);

        EngineHost.SetFocus(false);
        EngineHost.Step();
        // Under the default operating system family, a step without focus still processes.
        Assert.Equal(3, first.processed);
        EngineHost.OperatingSystemFamily = OperatingSystemFamily.Windows;
        EngineHost.SetFocus(false);
        EngineHost.Step();
        // Under the Windows family a step without focus skips processing, and regaining focus
        // resumes it.
        Assert.Equal(3, first.processed);
        EngineHost.SetFocus(true);
        EngineHost.Step();
        Assert.Equal(4, first.processed);
    }

    /// <summary>
    /// The pointer prefab is 40 by 20 with a move inset of 5, and it reaches the canvas through
    /// SetField.
    /// </summary>
    [Fact]
    public void PointerCanvasGivesPointersThatShowTheirStateInsideTheScreen()
    {
        Level();
        var prefab = EngineHost.CreatePrefab("Pointer");
        ((RectTransform)prefab.AddComponent<RectTransform>().transform).sizeDelta = new Vector2(40f, 20f);
        var template = prefab.AddComponent<Pointer>();
        template.normalSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), Vector2.zero);
        template.downSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), Vector2.zero);
        template.frame = (RectTransform)prefab.transform;
        template.moveInset = 5;
        var canvas = new GameObject("Pointer Canvas").AddComponent<PointerCanvas>();
        Fresh.SetField(canvas, "pointerPrefab", template);
        var cursor = new GameObject("Cursor");
        cursor.AddComponent<Image>();
        cursor.AddComponent<AnimatedCursor>();
        EngineHost.Step();

        Pointer pointer = canvas.GetNewPointer();
        var image = pointer.GetComponent<Image>();
        Assert.Same(canvas.transform, pointer.transform.parent);
        Assert.Same(template.normalSprite, image.sprite);
        // Each new pointer gets its own material, not the prefab's.
        Assert.NotSame(prefab.GetComponent<Image>().material, image.material);
        pointer.state = Pointer.State.Down;
        Assert.Same(template.downSprite, image.sprite);
        pointer.state = Pointer.State.Clamped;
        // In the Clamped state the image is hidden.
        Assert.False(image.enabled);

        Rect area = default;
        pointer.FlipX = true;
        pointer.GetMoveArea(1920, 1080, ref area);
        // Half the width plus the inset, 20 + 5 = 25, and half the height plus the inset, 10 + 5 =
        // 15, are cut from each side: 1920 − 50 = 1870 and 1080 − 30 = 1050.
        Assert.Equal(new Rect(25f, 15f, 1870f, 1050f), area);
        Assert.False(canvas.GyroCalibrationInProgress);

        // The sprite cursor hides itself on this platform.
        Assert.False(cursor.activeSelf);

        // Shown again, it fades out once the mouse rests, and Escape shows it at once.
        cursor.SetActive(true);
        // Eleven moves from x 0 to 600 in steps of 60, then 150 idle frames, leave the cursor
        // image fully transparent.
        for (int x = 0; x <= 600; x += 60)
            Mouse(x, 0, false);
        Fresh.Frames(150);
        Assert.Equal(new Color(1f, 1f, 1f, 0f), cursor.GetComponent<Image>().color);
        Fresh.PressKey(KeyCode.Escape);
        // A single Escape press brings the cursor back to full opacity.
        Assert.Equal(Color.white, cursor.GetComponent<Image>().color);
    }
}
