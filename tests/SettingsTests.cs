/*
 * Tests the settings screens and the locale and logging helpers. Covered are the PC settings menu
 * (music, sound effects, resolution, fullscreen and vsync rows with apply, cancel and a reset
 * countdown), the sound and haptic toggles, the older resolution row, localized labels and fonts,
 * and the locale and logger wrappers. UI objects come from Ui and are wired while inactive, then
 * activated, so their fields are set before the components start. OpenMenu builds the whole menu
 * under one PCSettingsApplier. The tests then click and press keys through Fresh and check shown
 * text, button state, the saved game state in Fresh.Start's folder, and the screen, quality and
 * mixer values.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Every UI object gets a 400 × 40 RectTransform and is parented only when a parent is given.
    /// </summary>
    static GameObject Ui(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 40f);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// Handles to one menu row's setting, label texts and arrow buttons, so the tests can click and
    /// read them.
    /// </summary>
    class Row
    {
        public PCSettings setting;
        public GameObject left, right;
        public Text name, content;
    }

    /// <summary>
    /// The PCSettings component is added and filled while the row is inactive, so all its
    /// references are set before it starts. The line prefab is what volume rows copy for each step
    /// of their bar.
    /// </summary>
    static Row AddRow(Transform menu, PCSettings.Type type, GameObject linePrefab)
    {
        var go = Ui(type.ToString(), menu);
        var row = new Row();
        row.name = Ui("Name", go.transform).AddComponent<Text>();
        row.content = Ui("Content", go.transform).AddComponent<Text>();
        row.left = Ui("Left", go.transform);
        row.left.AddComponent<Button>();
        row.right = Ui("Right", go.transform);
        row.right.AddComponent<Button>();
        go.SetActive(false);
        row.setting = go.AddComponent<PCSettings>();
        row.setting.type = type;
        row.setting.nameObject = row.name.gameObject;
        row.setting.content = row.content.gameObject;
        row.setting.buttonLeft = row.left.GetComponent<Button>();
        row.setting.buttonRight = row.right.GetComponent<Button>();
        row.setting.volumeLinePrefab = linePrefab;
        go.SetActive(true);
        return row;
    }

    /// <summary>
    /// Handles to the menu rows the tests use, the menu buttons, the reset panel and the mixer that
    /// GameController holds.
    /// </summary>
    class Menu
    {
        public Row music, res, full, vsync;
        public GameObject apply, cancel, panel;
        public AudioMixer mixer;
    }

    /// <summary>
    /// The mixer is handed to GameController before it wakes; the tests read the volume parameters
    /// back from it. The menu is stepped two frames, so the rows already show their starting values
    /// when it is returned.
    /// </summary>
    static Menu OpenMenu()
    {
        var mixer = new AudioMixer();
        var game = new GameObject("Game");
        game.SetActive(false);
        game.AddComponent<GameController>().mainMix = mixer;
        game.SetActive(true);

        var line = EngineHost.CreatePrefab("Line");
        line.AddComponent<RectTransform>();
        line.AddComponent<Text>();
        var menu = Ui("Settings");
        var music = AddRow(menu.transform, PCSettings.Type.Music, line);
        AddRow(menu.transform, PCSettings.Type.SoundEffects, line);
        var res = AddRow(menu.transform, PCSettings.Type.Resolution, line);
        var full = AddRow(menu.transform, PCSettings.Type.Fullscreen, line);
        var vsync = AddRow(menu.transform, PCSettings.Type.VSync, line);
        var cancel = Ui("Cancel", menu.transform);
        cancel.AddComponent<Button>();
        var apply = Ui("Apply", menu.transform);
        apply.AddComponent<Button>();
        var panel = Ui("Reset Screen", menu.transform);
        Ui("Question", panel.transform).AddComponent<Text>();
        panel.SetActive(false);
        menu.SetActive(false);
        // The applier is added while the menu is inactive, so its buttons and reset panel are set
        // before it starts.
        var applier = menu.AddComponent<PCSettingsApplier>();
        applier.cancelButton = cancel;
        applier.applyButton = apply;
        applier.resetScreenPanel = panel;
        menu.SetActive(true);
        EngineHost.Step(2);
        return new Menu { music = music, res = res, full = full, vsync = vsync, apply = apply, cancel = cancel, panel = panel, mixer = mixer };
    }

    [Fact]
    public void ScreenAndVolumeChosenWithButtonsAndKeysAreShownStoredAndApplied()
    {
        string folder = Fresh.Start();
        var m = OpenMenu();
        Assert.Equal("Resolution", m.res.name.text);
        Assert.Equal("1920 x 1080", m.res.content.text);
        Assert.Equal("On", m.full.content.text);
        Assert.Equal("On", m.vsync.content.text);
        var lines = m.music.content.GetComponentsInChildren<Text>();     // the row's own text, then 10 lines
        // Index 0 is the row's own text, so index 8 is the eighth step (lit) and index 9 the ninth
        // (dimmed to 0.3). Music starts at 8 of 10.
        Assert.Equal(new[] { 1f, 0.3f }, new[] { lines[8].color.a, lines[9].color.a });
        Assert.False(m.apply.activeSelf);

        // Stepping right to 2560 x 1440 disables the right arrow at the top of the list and shows
        // Apply.
        Fresh.Click(m.res.right);
        Assert.Equal("2560 x 1440", m.res.content.text);
        Assert.False(m.res.right.GetComponent<Button>().interactable);
        Assert.True(m.apply.activeSelf);
        Fresh.Click(m.full.left);
        Fresh.Click(m.vsync.right);
        Assert.Equal("Off", m.full.content.text);
        // Return applies: Apply hides and the reset panel counts down from 15 seconds. A second
        // Return confirms, closes the panel, and stores and applies the choices.
        Fresh.PressKey(KeyCode.Return);
        Assert.False(m.apply.activeSelf);
        Assert.True(m.panel.activeSelf);
        Assert.EndsWith("Resetting in 15 seconds", m.panel.GetComponentInChildren<Text>().text);
        Fresh.PressKey(KeyCode.Return);
        Assert.False(m.panel.activeSelf);
        var saved = Fresh.SavedGameState(folder).settings;
        Assert.Equal(2560, saved.resolution.width);
        Assert.False(saved.fullScreen);
        Assert.False(saved.vSync);
        // Vsync off is expected as a vSyncCount of 0.
        Assert.Equal((2560, 1440, false, 0), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.vSyncCount));
        float volume;
        Assert.True(m.mixer.GetFloat("SFXVolume", out volume));
        Assert.Equal(0.31f, volume, 2);      // 8 of 10: log10(8.2) of the -60..6 dB range

        Fresh.Click(m.music.right);      // volumes take effect at once, without Apply
        Fresh.Click(m.music.right);
        Assert.Equal(1f, lines[9].color.a);
        Assert.False(m.apply.activeSelf);
        Assert.Equal(10, Fresh.SavedGameState(folder).settings.musicVolume);
        Assert.True(m.mixer.GetFloat("MusicVolume", out volume));
        // Music at 10 of 10 is the top of the range, 6 dB.
        Assert.Equal(6f, volume, 4);

        Fresh.Click(m.res.left);         // a change nobody confirms is reverted when the countdown runs out
        Fresh.Click(m.full.right);
        Fresh.PressKey(KeyCode.Return);
        Assert.Equal((1920, true), (Screen.width, Screen.fullScreen));
        // 16 × 60 frames outlast the countdown, so the screen returns to the last confirmed 2560 x
        // 1440 windowed.
        Fresh.Frames(16 * 60);
        Assert.False(m.panel.activeSelf);
        Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
    }

    [Fact]
    public void ToggleButtonsSwitchSoundAndHapticsAndStoreThem()
    {
        string folder = Fresh.Start();
        var mixer = new AudioMixer();
        var game = new GameObject("Game");
        game.SetActive(false);
        game.AddComponent<GameController>().mainMix = mixer;
        game.SetActive(true);
        // Builds a toggle whose "Off" child shows the off state. The button calls Toggle through a
        // persistent listener, so a click goes through onClick as in a scene.
        GameObject Toggle(string name, ToggleSetting.Settings which)
        {
            var go = Ui(name);
            var image = Ui("Off", go.transform);
            go.SetActive(false);
            var t = go.AddComponent<ToggleSetting>();
            t.setting = which;
            t.image = image;
            go.AddComponent<Button>().onClick.AddPersistentListener(t, "Toggle");
            go.SetActive(true);
            return go;
        }
        var sound = Toggle("Sound", ToggleSetting.Settings.MasterVolume);
        var haptic = Toggle("Haptic", ToggleSetting.Settings.HapticFeedback);
        EngineHost.Step();
        // The "Off" image is hidden at start, so sound begins switched on.
        Assert.False(sound.transform.Find("Off").gameObject.activeSelf);

        Fresh.Click(sound);
        Fresh.Click(haptic);
        Assert.True(sound.transform.Find("Off").gameObject.activeSelf);
        float v;
        Assert.True(mixer.GetFloat("MasterVolume", out v));
        // Off is -80 on MasterVolume and on is 0; both toggles are also stored as false in the
        // saved state.
        Assert.Equal(-80f, v);
        var saved = Fresh.SavedGameState(folder);
        Assert.False(saved.audioEnabled);
        Assert.False(saved.hapticFeedback);
        Fresh.Click(sound);
        mixer.GetFloat("MasterVolume", out v);
        Assert.Equal(0f, v);
        Assert.True(GameState.AudioEnabled);
    }

    [Fact]
    public void OldResolutionRowStepsThroughTheScreenModes()
    {
        Fresh.Start();
        var row = Ui("Resolution");
        var name = Ui("Name", row.transform).AddComponent<Text>();
        var content = Ui("Content", row.transform).AddComponent<Text>();
        var left = Ui("Left", row.transform);
        left.AddComponent<Button>();
        var right = Ui("Right", row.transform);
        right.AddComponent<Button>();
        row.SetActive(false);
        var c = row.AddComponent<PCSettingsController>();
        c.type = PCSettingsController.PCSettingsType.Resolution;
        c.name = name.gameObject;
        c.content = content.gameObject;
        c.buttonLeft = left;
        c.buttonRight = right;
        row.SetActive(true);
        EngineHost.Step();
        Assert.Equal("Resolution", name.text);
        Fresh.Click(right);
        // The clicks walk the mode list: one right gives 1366 x 768, two lefts from there 1280 x
        // 720, six rights 2560 x 1440.
        Assert.Equal("1366 x 768", content.text);
        Fresh.Click(left);
        Fresh.Click(left);
        Assert.Equal("1280 x 720", content.text);
        for (int i = 0; i < 6; i++) Fresh.Click(right);
        Assert.Equal("2560 x 1440", content.text);
    }

    /// <summary>
    /// A one-entry text database for the id "Play", read from JSON into a fresh Localization asset.
    /// </summary>
    static Platform.Localization Texts()
    {
        var loc = ScriptableObject.CreateInstance<Platform.Localization>();
        JsonUtility.FromJsonOverwrite("{\"database\":[{\"id\":\"Play\",\"en_US\":\"Play!\",\"de_DE\":\"Spielen\",\"fr_FR\":\"\"}]}", loc);
        return loc;
    }

    /// <summary>
    /// LocalizeText is added while the label is inactive, so its localization is set before it
    /// runs. The label's starting text is the key, at size 20.
    /// </summary>
    static Text Label(Platform.Localization loc, string text)
    {
        var go = Ui("Label");
        go.SetActive(false);
        var label = go.AddComponent<Text>();
        label.text = text;
        label.fontSize = 20;
        go.AddComponent<LocalizeText>().localization = loc;
        go.SetActive(true);
        return label;
    }

    [Fact]
    public void TextsAndFontsFollowTheSystemLanguage()
    {
        Fresh.Start();
        var loc = Texts();
        var font = new Font();
        // The German font override brings its own font and scales sizes by 0.8, so size 20 becomes
        // 16.
        loc.fontMapping.de_DE = new Platform.Localization.FontOverride(font, 0.8f);
        EngineHost.SystemLanguage = SystemLanguage.German;
        var label = Label(loc, "Play");
        Assert.Equal("Spielen", label.text);
        Assert.Same(font, label.font);
        Assert.Equal(16, label.fontSize);
        // Reading LocalizeText's text gives the translated string and leaves the already scaled
        // size at 16.
        Assert.Equal("Spielen", label.GetComponent<LocalizeText>().text);
        Assert.Equal(16, label.fontSize);
        // A key with no entry is shown unchanged.
        Assert.Equal("Quit", Label(loc, "Quit").text);

        EngineHost.SystemLanguage = SystemLanguage.Unknown;     // not mapped: American English
        Assert.Equal("Play!", Label(loc, "Play").text);
        Assert.Equal(20, Label(loc, "Play").fontSize);
        EngineHost.SystemLanguage = SystemLanguage.French;     // no French text: the key is shown
        Assert.Equal("Play", Label(loc, "Play").text);
        EngineHost.SystemLanguage = SystemLanguage.ChineseTraditional;
        // Traditional Chinese maps to the Chinese_T language group.
        Assert.Equal(Platform.LanguageGroup.Chinese_T, Platform.LocaleExtensions.GetLanguageGroup(Platform.Locator.Locale));
    }

    [Fact]
    public void LocaleWrappersLogFixAndFallBack()
    {
        Fresh.Start();
        // LocaleStatic reads the language once, at construction. The later switch to German still
        // reports Spanish, and the decorator logs each lookup.
        EngineHost.SystemLanguage = SystemLanguage.Spanish;
        var fixedLocale = new Platform.LocaleStatic(new Platform.LocaleNative());
        var logged = new Platform.LocaleDecorator(fixedLocale);
        EngineHost.SystemLanguage = SystemLanguage.German;
        Assert.Equal(Platform.Language.es_ES, logged.GetLanguage());
        Assert.Contains("[Log] [LocaleStatic] Got Language 'es_ES'", EngineHost.Log);
        Assert.Equal(Platform.LanguageGroup.Spanish, Platform.LocaleExtensions.GetLanguageGroup(logged));
        // A decorator around null falls back to en_US and logs it as LocaleNull; a null locale has
        // no language group.
        Assert.Equal(Platform.Language.en_US, new Platform.LocaleDecorator(null).GetLanguage());
        Assert.Contains("[Log] [LocaleNull] Got Language 'en_US'", EngineHost.Log);
        Assert.Equal(Platform.LanguageGroup.None, Platform.LocaleExtensions.GetLanguageGroup(null));

        // LoggerTagged puts the level and the tag before each message, and writes exceptions as
        // type and message. LoggerNull writes nothing at all.
        var tagged = new Platform.LoggerTagged("Save");
        tagged.LogWarnFormat("{0} bytes", 12);
        tagged.LogException(new InvalidOperationException("disk full"));
        Assert.Contains("[Warning] [Save] 12 bytes", EngineHost.Log);
        Assert.Contains("[Error] [Save] InvalidOperationException: disk full", EngineHost.Log);
        int count = EngineHost.Log.Count;
        new Platform.LoggerNull().LogError("hidden");
        Assert.Equal(count, EngineHost.Log.Count);
    }

    [Fact]
    public void UnconfirmedOrCancelledChoicesAreTakenBack()
    {
        Fresh.Start();
        var m = OpenMenu();
        Fresh.Click(m.vsync.right);
        Assert.True(m.cancel.activeSelf);
        Fresh.Click(m.vsync.right);          // back to the stored value: nothing to apply
        Assert.False(m.cancel.activeSelf);
        Fresh.Click(m.res.right);
        // Clicking Apply starts the same countdown as Return, and the current settings already
        // hold 2560 while it runs.
        Fresh.Click(m.apply);
        Assert.True(m.panel.activeSelf);
        Assert.Equal(2560, GameState.CurrentSettings().resolution.width);
        // Before the countdown ends the panel stays open, showing 1 second left; after it ends,
        // the resolution and row text are back at 1920.
        StepTo(14.5f);
        Assert.True(m.panel.activeSelf);
        Assert.EndsWith("Resetting in 1 seconds", m.panel.GetComponentInChildren<Text>().text);
        StepTo(16.5f);
        Assert.False(m.panel.activeSelf);
        Assert.Equal(1920, GameState.CurrentSettings().resolution.width);
        Assert.Equal("1920 x 1080", m.res.content.text);

        Fresh.Click(m.res.left);
        Fresh.Click(m.full.left);
        // Escape drops the unapplied resolution and fullscreen changes, and the rows show the
        // stored values again.
        Fresh.PressKey(KeyCode.Escape);
        Assert.False(m.cancel.activeSelf);
        Assert.Equal("1920 x 1080", m.res.content.text);
        Assert.Equal("On", m.full.content.text);
        Assert.True(GameState.CurrentSettings().fullScreen);

        // Two steps take music from 8 to 10, and the right arrow then turns non-interactive.
        Fresh.Click(m.music.right);
        Fresh.Click(m.music.right);
        Assert.False(m.music.right.GetComponent<Button>().interactable);
        Fresh.Click(m.music.right);      // refused past the top of the bar
        Assert.Equal(10, GameState.MusicVolume);
    }

    /// <summary>
    /// Steps the engine until unscaled time reaches t, so waits are measured in seconds and not in
    /// frames.
    /// </summary>
    static void StepTo(float t)
    {
        while (Time.unscaledTime < t)
            EngineHost.Step();
    }
}
