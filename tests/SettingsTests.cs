/*
 * Checks the settings screens against PlayerPrefs and the static Settings and Controls. Each test
 * starts a fresh host, and Load builds its scene through a callback registered under the scene's
 * name. Input comes as clicks and key taps through EngineHost. The widget scene pairs a toggle and
 * a slider with PlayerPrefs components, and the key scene wires key buttons to a KeyListener and a
 * KeySettings panel. Tests put back the static values they change, since the tests that follow
 * share them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    Toggle toggle;
    Slider slider;
    Tooltip tip;
    KeyListener listener;
    KeySettings keySettings;
    KeyButton attack, thrower, defend, drop, rotate, cameraUp;
    /// <summary>
    /// The normal color a key button takes when it is flagged as clashing, used by Red.
    /// </summary>
    static readonly Color red = new Color(249f / 255f, 44f / 255f, 44f / 255f);

    /// <summary>
    /// Registers the build callback under the scene name, loads the scene and steps once so its
    /// objects have started.
    /// </summary>
    void Load(string scene, System.Action build)
    {
        EngineHost.RegisterScene(scene, build);
        SceneManager.LoadScene(scene);
        EngineHost.Step();
    }

    void WidgetScene()
    {
        toggle = Scenes.Add<Toggle>("Blood");
        BooleanPlayerPrefsToggle t = toggle.gameObject.AddComponent<BooleanPlayerPrefsToggle>();
        t.playerPrefsValue = t.settingsVariableName = "blood";
        slider = Scenes.Add<Slider>("Music");
        // The slider value is set before its PlayerPrefs component is added.
        slider.value = 0.3f;
        FloatPlayerPrefsSlider s = slider.gameObject.AddComponent<FloatPlayerPrefsSlider>();
        s.playerPrefsValue = s.settingsVariableName = "musicVolume";
    }

    [Fact]
    public void SettingsWidgetsKeepPlayerPrefsAndSettingsInStep()
    {
        TestHost.Start();
        Settings.blood = true;
        Settings.musicVolume = 0.5f;
        // With a fresh prefs file, loading should write the widgets' own values (0 for the toggle,
        // 0.3 for the slider) into PlayerPrefs and leave Settings untouched.
        Load("Widgets", WidgetScene);
        Assert.Equal(0, PlayerPrefs.GetInt("blood"));
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("musicVolume"));
        Assert.True(Settings.blood);
        Assert.Equal(0.5f, Settings.musicVolume);

        PlayerPrefs.SetInt("blood", 1);
        // A stored -2 should end as 0, the slider's minimum, in the slider, Settings and
        // PlayerPrefs; a stored 1 should turn the toggle and Settings.blood on.
        PlayerPrefs.SetFloat("musicVolume", -2f);
        Settings.blood = false;
        Load("Widgets", WidgetScene);
        Assert.True(toggle.isOn);
        Assert.True(Settings.blood);
        Assert.Equal(0f, slider.value);
        Assert.Equal(0f, Settings.musicVolume);
        Assert.Equal(0f, PlayerPrefs.GetFloat("musicVolume"));

        // Clicking the toggle and moving the slider should write through to both PlayerPrefs and
        // Settings.
        EngineHost.Click(toggle.gameObject);
        slider.value = 0.7f;
        Assert.Equal(0, PlayerPrefs.GetInt("blood"));
        Assert.False(Settings.blood);
        Assert.Equal(0.7f, PlayerPrefs.GetFloat("musicVolume"));
        Assert.Equal(0.7f, Settings.musicVolume);
        // Puts the static Settings back for the tests that follow.
        Settings.blood = true;
        Settings.musicVolume = 1f;
    }

    /// <summary>
    /// Builds a key row under KeySettings: a Text with the name, a TextTooltip with the
    /// description, and a child button whose KeyButton is bound to the Controls field named by
    /// field. game sets gameButton and other sets requireOtherKey.
    /// </summary>
    KeyButton Key(string field, bool game, bool other = false)
    {
        GameObject row = Scenes.Obj(field, keySettings.gameObject);
        row.AddComponent<Text>().text = field + " name";
        row.AddComponent<TextTooltip>().text = field + " desc";
        KeyButton k = Scenes.NewButton("Button", row).gameObject.AddComponent<KeyButton>();
        k.controlsName = field;
        k.gameButton = game;
        k.requireOtherKey = other;
        k.keyListenerPanel = listener;
        return k;
    }

    void KeyScene()
    {
        tip = Scenes.Add<Tooltip>("Tooltip");
        tip.tooltipPanel = Scenes.Obj("Panel", tip.gameObject);
        listener = Scenes.Add<KeyListener>("KeyListener");
        GameObject l = listener.gameObject;
        listener.confirmKeyButton = Scenes.NewButton("Confirm", l);
        listener.cancelKeyButton = Scenes.NewButton("Cancel", l);
        listener.confirmKeyButton.gameObject.AddComponent<MouseHoverDetection>();
        listener.cancelKeyButton.gameObject.AddComponent<MouseHoverDetection>();
        listener.optionNameText = Scenes.Label("Name", l);
        listener.currentKeyText = Scenes.Label("Key", l);
        // The listener panel starts hidden; clicking a key button opens it.
        l.SetActive(false);
        keySettings = Scenes.Add<KeySettings>("KeySettings");
        keySettings.restoreDefaultsButton = Scenes.NewButton("Restore", null);
        keySettings.backToMenuButton = Scenes.NewButton("Back", null);
        keySettings.illegalKeyAssignmentPanel = Scenes.Obj("Illegal");
        keySettings.illegalKeyAssignmentPanel.SetActive(false);
        attack = Key("attackKey", true);
        thrower = Key("throwKey", true, true);
        defend = Key("defendKey", true);
        drop = Key("dropKey", true);
        rotate = Key("rotateClockwiseKey", false);
        cameraUp = Key("cameraUpKey", false);
    }

    static string Shown(KeyButton k) => k.GetComponentInChildren<Text>().text;
    /// <summary>
    /// A button counts as red only when its whole ColorBlock equals the default block with the red
    /// normal color.
    /// </summary>
    static bool Red(KeyButton k) => k.GetComponent<Button>().colors == RedBlock();
    static ColorBlock RedBlock() { ColorBlock c = ColorBlock.defaultColorBlock; c.normalColor = red; return c; }
    static bool Plain(params KeyButton[] ks) => System.Array.TrueForAll(ks, k => k.GetComponent<Button>().colors == ColorBlock.defaultColorBlock);

    [Fact]
    public void RebindingAKeyThroughTheKeyListenerSavesIt()
    {
        TestHost.Start();
        Controls.restoreDefaults();
        Load("Keys", KeyScene);
        Assert.Equal("X", Shown(drop));
        Assert.True(Plain(attack, thrower, defend, drop, rotate, cameraUp));

        // Clicking the drop button should open the listener, hide the tooltip panel and show the
        // row's name, its description and the current key.
        EngineHost.Click(drop.gameObject);
        EngineHost.Step();
        Assert.True(listener.gameObject.activeSelf);
        Assert.False(tip.tooltipPanel.activeSelf);
        Assert.StartsWith("<size=37>dropKey name|</size><i>dropKey desc</i>", listener.optionNameText.text);
        Assert.Equal("X", listener.currentKeyText.text);

        GameObject confirm = listener.confirmKeyButton.gameObject;
        // A key typed while the pointer is over Confirm should not be taken; after the pointer
        // leaves, the Mouse0 press should become the candidate.
        EngineHost.PointerEnter(confirm);
        EngineHost.Tap(KeyCode.M);
        EngineHost.Step();
        Assert.Equal("X", listener.currentKeyText.text);
        EngineHost.PointerExit(confirm);
        EngineHost.Tap(KeyCode.Mouse0);
        EngineHost.Step();
        Assert.Equal("Mouse0", listener.currentKeyText.text);

        // cameraUpKey is changed directly, and it should show as Z once Confirm is clicked, so the
        // screen must refresh every button then. The new Mouse0 on drop clashes with attack's
        // Mouse0, so both should turn red.
        Controls.cameraUpKey = KeyCode.Z;
        EngineHost.PointerEnter(confirm);
        EngineHost.Click(confirm);
        Assert.Equal(KeyCode.Mouse0, Controls.dropKey);
        Assert.Equal("Mouse0", Shown(drop));
        Assert.Equal("Z", Shown(cameraUp));
        Assert.Equal((int)KeyCode.Mouse0, PlayerPrefs.GetInt("dropKey"));
        Assert.True(Red(attack) && Red(drop) && Plain(thrower));
        Assert.False(listener.gameObject.activeSelf);

        EngineHost.Click(drop.gameObject);
        EngineHost.Tap(KeyCode.K);
        EngineHost.Step();
        Assert.Equal("K", listener.currentKeyText.text);
        // Cancel should drop the K candidate, leaving both the control and its saved pref at
        // Mouse0.
        EngineHost.Click(listener.cancelKeyButton.gameObject);
        Assert.Equal(KeyCode.Mouse0, Controls.dropKey);
        Assert.Equal((int)KeyCode.Mouse0, PlayerPrefs.GetInt("dropKey"));
        Assert.False(listener.gameObject.activeSelf);
        Controls.restoreDefaults();
    }

    [Fact]
    public void ConflictsBlockLeavingUntilDefaultsAreRestored()
    {
        TestHost.Start();
        Controls.restoreDefaults();
        Controls.dropKey = KeyCode.Mouse0;
        // Drop clashes with attack on Mouse0 and cameraUp is unset, so all three buttons should be
        // red at load.
        Controls.cameraUpKey = KeyCode.None;
        Load("Keys", KeyScene);
        Assert.True(Red(attack) && Red(drop) && Red(cameraUp));
        Assert.True(Plain(thrower, defend, rotate));

        // Back should be refused while clashes remain: the illegal-assignment panel shows and the
        // scene stays Keys.
        EngineHost.Click(keySettings.backToMenuButton.gameObject);
        EngineHost.Step();
        Assert.True(keySettings.illegalKeyAssignmentPanel.activeSelf);
        Assert.Equal("Keys", SceneManager.GetActiveScene().name);

        // Restoring defaults should save them (drop back to X) and clear every red mark, after
        // which Back loads MainMenu.
        EngineHost.Click(keySettings.restoreDefaultsButton.gameObject);
        Assert.Equal(KeyCode.Y, Controls.cameraUpKey);
        Assert.Equal((int)KeyCode.X, PlayerPrefs.GetInt("dropKey"));
        Assert.Equal("Y", Shown(cameraUp));
        Assert.True(Plain(attack, thrower, defend, drop, rotate, cameraUp));

        EngineHost.Click(keySettings.backToMenuButton.gameObject);
        EngineHost.Step();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EscapeOpensThePauseMenuWithTimeStillAndClosesItWithTimeBack()
    {
        TestHost.Start();
        PauseMenu pause = Scenes.NewPauseMenu();
        Scenes.Add<CursorController>("CursorController");
        // Using a time scale of 0.5 shows that closing the pause menu restores the earlier scale
        // rather than 1.
        Time.timeScale = 0.5f;
        EngineHost.Step();
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        EngineHost.Tap(KeyCode.Escape);
        EngineHost.Run(0.05f);
        Assert.True(pause.backGroundPanel.activeSelf);
        Assert.Equal((0f, CursorLockMode.None), (Time.timeScale, Cursor.lockState));
        EngineHost.Tap(KeyCode.Escape);
        EngineHost.Run(0.05f);
        Assert.False(pause.backGroundPanel.activeSelf);
        Assert.Equal((0.5f, CursorLockMode.Locked), (Time.timeScale, Cursor.lockState));
    }

    [Fact]
    public void ControlsSaveAndLoadByFieldName()
    {
        TestHost.Start();
        PlayerPrefs.SetInt("attackKey", (int)KeyCode.Mouse1);
        // attackKey should come from the stored pref; defendKey has no pref in the fresh file and
        // should load as None.
        Controls.loadControls();
        Assert.Equal(KeyCode.Mouse1, Controls.attackKey);
        Assert.Equal(KeyCode.None, Controls.defendKey);
        Controls.restoreDefaults();
        // Saving should write each control under its field name.
        Controls.saveControls();
        Assert.Equal((int)KeyCode.E, PlayerPrefs.GetInt("defendKey"));
        Assert.Equal((int)KeyCode.Mouse0, PlayerPrefs.GetInt("attackKey"));
    }
}
