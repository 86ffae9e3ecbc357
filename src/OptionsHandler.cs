/*
 * Runs the options panel: a static table of settings grouped by tab is rendered as rows that slide
 * in and out, and each value is kept in PlayerPrefs under its internalName. Start finds the panel
 * objects and builds the first tab, and Toggle opens or closes the panel while moving input focus.
 * Clicking a row either toggles a bool or arms a key rebind, which Update completes; sliders store
 * floats. Every change runs the option's onChanged callback after the value is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OptionsHandler : MonoBehaviour {
    static bool open = false;

    /// <summary>
    /// The scene instance, kept so the static Toggle can start the closing coroutine.
    /// </summary>
    static OptionsHandler behaviour;
    static GameObject background;
    static GameObject content;

    /// <summary>
    /// Bumped on every tab change; each swipe coroutine records it and stops once it differs, so
    /// rows of an older view stop moving.
    /// </summary>
    static int updateCount = 0;
    static string currentTab = "General";

    static readonly List<GameObject> currentView = new List<GameObject>();

    /// <summary>
    /// Pending key rebind: the option being rebound and its row, or null when none is waiting.
    /// </summary>
    Tuple<Option, GameObject> currentKeyOption;

    /// <summary>
    /// One setting. type is "bool", "key" or "slider", and SetView treats any other type as a
    /// slider. defaultKey applies only to key options with nothing stored.
    /// </summary>
    struct Option {
        internal string internalName;
        internal string clientName;
        internal string type;
        internal string tab;
        internal UnityEngine.Events.UnityAction onChanged;
        internal KeyCode defaultKey;
    }

    /// <summary>
    /// Order within a tab sets row order: the i-th row of the current tab goes to y = 150 - i * 40,
    /// so the third row sits at y = 70.
    /// </summary>
    static readonly List<Option> options = new List<Option> {
        new Option { tab = "General", internalName = "drawHPBars", clientName = "HP Bars", type = "bool" },
        new Option { tab = "General", internalName = "drawStatText", clientName = "Health Meter Text", type = "bool", onChanged = () => {
            HealthBarManager.OnSettingChanged();
            ManaBarManager.OnSettingChanged();
        } },
        new Option { tab = "General", internalName = "cameraOffset", clientName = "Offset Camera", type = "bool" },
        new Option { tab = "Controls", internalName = "interactKey", clientName = "Interact", type = "key", defaultKey = KeyCode.LeftShift },
        new Option { tab = "Controls", internalName = "escapeKey", clientName = "Nexus", type = "key", defaultKey = KeyCode.R },
        new Option { tab = "Controls", internalName = "rotLeftKey", clientName = "Rotate Left", type = "key", defaultKey = KeyCode.Q },
        new Option { tab = "Controls", internalName = "rotRightKey", clientName = "Rotate Right", type = "key", defaultKey = KeyCode.E },
        new Option { tab = "Controls", internalName = "invToggleKey", clientName = "Inventory", type = "key", defaultKey = KeyCode.T },
        new Option { tab = "Controls", internalName = "chatKey", clientName = "Open Chat", type = "key", defaultKey = KeyCode.Return },
        new Option { tab = "Controls", internalName = "HPBarToggleKey", clientName = "Toggle HP Bars", type = "key", defaultKey = KeyCode.H },
        new Option { tab = "Video", internalName = "particleMaster", clientName = "Particle Master", type = "bool" },
        new Option { tab = "Video", internalName = "lighting", clientName = "Lighting", type = "bool", onChanged = () => {
            Networking.TextHandler.AddText(new Networking.Text { TextColor = 0xFF0000, Message = "Changing Lighting System may take a while to go into effect" });
            LightContainer.StaticBasePointLight.GetComponentInParent<UnityEngine.Experimental.Rendering.Universal.Light2D>().intensity = 0.75f;
        } },
        new Option { tab = "Audio", internalName = "masterVolume", clientName = "Master Volume", type = "slider", onChanged = () => AudioHandler.UpdateVolume() },
        new Option { tab = "Audio", internalName = "musicVolume", clientName = "Music Volume", type = "slider", onChanged = () => AudioHandler.UpdateVolume() },
        new Option { tab = "Audio", internalName = "sfxVolume", clientName = "SFX Volume", type = "slider", onChanged = () => AudioHandler.UpdateVolume() }
    };

    void Start() {
        behaviour = this;
        background = GameObject.Find("OptionsBackground");
        content = GameObject.Find("OptionsContent");

        // dir 0 makes rows start at x = -1100 and slide in to -200; the view list is still empty,
        // so nothing is swiped out.
        SetView(0);

        background.SetActive(false);
        open = false;
    }

    void Update() {
        if (open) {
            // Runs every frame while open, easing the panel down from the y = 1000 where Toggle
            // placed it.
            background.AnimateMoveLocal(Vector2.zero);
            if (Input.GetKeyDown(KeyCode.O) || Input.GetKeyDown(KeyCode.Escape)) {
                Toggle();
            }

            if (currentKeyOption != null) {
                // Polls every KeyCode each frame; the first held one in enum order is stored as
                // its int value and ends the rebind.
                foreach (KeyCode i in Enum.GetValues(typeof (KeyCode))) {
                    // The left click that armed the rebind may still be held, which would
                    // otherwise bind the mouse button at once.
                    if (i == KeyCode.Mouse0) {
                        continue;
                    }

                    if (Input.GetKey(i)) {
                        PlayerPrefs.SetInt(currentKeyOption.Item1.internalName, (int) i);
                        currentKeyOption.Item2.GetComponentsInChildren<Text>().First(x => x.gameObject.name == "OptionLineValue").text = i.ToString();
                        currentKeyOption.Item2.GetComponentInChildren<Image>().color = GameColors.ZENLENIX_PURPLE;
                        currentKeyOption = null;
                        break;
                    }
                }
            }
        } else {
            // Closing drops a half-finished rebind so it cannot complete when the panel reopens.
            currentKeyOption = null;
        }
    }

    #region "Interface API"

    /// <summary>
    /// A stored 0 or missing value becomes 1 and returns true; any other value becomes 0 and
    /// returns false. onChanged runs after the write, so callbacks see the new value.
    /// </summary>
    internal static bool ToggleOption(string internalOptionName) {
        Option option = options.First(x => x.internalName == internalOptionName);
        if (Utils.IsNullOrWhiteSpace(option.internalName)) {
            Debug.LogError("Cannot find option with name: " + internalOptionName);
        }

        bool enabled = PlayerPrefs.GetInt(option.internalName) == 0;
        PlayerPrefs.SetInt(option.internalName, enabled ? 1 : 0);

        if (option.onChanged != null) {
            option.onChanged();
        }

        return enabled;
    }

    /// <summary>
    /// Falls back to defaultKey when nothing is stored, so interactKey gives LeftShift until
    /// rebound.
    /// </summary>
    internal static KeyCode GetKeyCode(string internalName) {
        Option option = options.First(x => x.internalName == internalName);
        if (Utils.IsNullOrWhiteSpace(option.internalName)) {
            Debug.LogError("Cannot find option with name: " + internalName);
        }

        return (KeyCode) PlayerPrefs.GetInt(option.internalName, (int) option.defaultKey);
    }

    #endregion

    void OptionClicked(Option option, GameObject obj) {
        AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f);
        if (option.type == "bool") {
            bool isEnabled = ToggleOption(option.internalName);
            obj.GetComponentsInChildren<Text>().First(x => x.gameObject.name == "OptionLineValue").text = isEnabled ? "Enabled" : "Disabled";
            obj.GetComponentInChildren<Image>().color = isEnabled ? Color.green : Color.red;
        } else if (option.type == "key") {
            if (currentKeyOption != null) {
                Option previous = currentKeyOption.Item1;
                currentKeyOption.Item2.GetComponentsInChildren<Text>().First(x => x.gameObject.name == "OptionLineValue")
                .text = ((KeyCode) PlayerPrefs.GetInt(previous.internalName, (int) previous.defaultKey)).ToString();
                currentKeyOption.Item2.GetComponentInChildren<Image>().color = GameColors.ZENLENIX_PURPLE;
            }

            obj.GetComponentsInChildren<Text>().First(x => x.gameObject.name == "OptionLineValue").text = "Press Key...";
            obj.GetComponentInChildren<Image>().color = Color.green;
            currentKeyOption = new Tuple<Option, GameObject>(option, obj);
        }
    }

    /// <summary>
    /// Stores the raw slider value before onChanged runs.
    /// </summary>
    void SliderChanged(Option option, float newValue) {
        PlayerPrefs.SetFloat(option.internalName, newValue);

        if (option.onChanged != null) {
            option.onChanged();
        }
    }

    #region "Swiping"

    /// <summary>
    /// Slides a new row toward x = -200 each frame until its rounded x is -200 or a tab change
    /// bumps updateCount.
    /// </summary>
    IEnumerator SwipeOption(GameObject option) {
        int startUpdateCount = updateCount;
        while (Mathf.Round(option.transform.localPosition.x) != -200 && startUpdateCount == updateCount) {
            option.AnimateMoveLocal(new Vector2(-200, option.transform.localPosition.y));
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// dir below 0 brings new rows in from x = +1100 while old rows leave toward -1100; any other
    /// dir reverses both sides.
    /// </summary>
    void SetView(int dir) {
        // The pending row is about to be destroyed.
        currentKeyOption = null;

        SwipeView(dir);

        Option[] options = 
            OptionsHandler.options.Where(option => option.tab == currentTab).ToArray();
        for (int i = 0; i < options.Length; i++) {
            GameObject optionObject;

            Option option = options[i];
            if (option.type == "bool" || option.type == "key") {
                optionObject = Instantiate(GamePrefabs.OptionLine);
                optionObject.GetComponent<Text>().text = option.clientName;
                optionObject.transform.SetParent(content.transform);
                optionObject.MoveLocal((dir < 0 ? 1 : -1) * 1100, 150 - i * 40);
                optionObject.SetScale(1, 1);

                if (option.type == "bool") {
                    bool newValue = PlayerPrefs.GetInt(option.internalName, 0) == 1;
                    optionObject.GetComponentsInChildren<Text>().First(x => x.gameObject.name == "OptionLineValue").text = newValue ? "Enabled" : "Disabled";
                    optionObject.GetComponentInChildren<Image>().color = newValue ? Color.green : Color.red;
                } else if (option.type == "key") {
                    optionObject.GetComponentsInChildren<Text>().First(x => x.gameObject.name == "OptionLineValue")
                        .text = ((KeyCode) PlayerPrefs.GetInt(option.internalName, (int) option.defaultKey)).ToString();
                    optionObject.GetComponentInChildren<Image>().color = GameColors.ZENLENIX_PURPLE;
                }
                
                // option and optionObject are declared inside the loop, so each listener captures
                // its own row.
                optionObject.GetComponentInChildren<Button>().onClick.AddListener(() => OptionClicked(option, optionObject));
            } else {
                optionObject = Instantiate(GamePrefabs.OptionSlider);
                optionObject.GetComponent<Text>().text = option.clientName;
                optionObject.transform.SetParent(content.transform);
                optionObject.MoveLocal((dir < 0 ? 1 : -1) * 1100, 150 - i * 40);
                optionObject.SetScale(1, 1);

                Slider slider = optionObject.GetComponentInChildren<Slider>();
                slider.value = PlayerPrefs.GetFloat(option.internalName, 1);
                // The listener ignores its argument and reads slider.value.
                optionObject.GetComponentInChildren<Slider>().onValueChanged.AddListener((a) => SliderChanged(option, slider.value));
            }

            StartCoroutine(SwipeOption(optionObject));
            currentView.Add(optionObject);
        }
    }

    /// <summary>
    /// Listeners are removed first so a departing row cannot change settings; a later tab change
    /// stops the slide and the row is destroyed where it is.
    /// </summary>
    IEnumerator SwipeAndDestroyOption(GameObject option, int dir) {
        int startUpdateCount = updateCount;

        Button button = option.GetComponentInChildren<Button>();
        if (button != null) {
            button.onClick.RemoveAllListeners();
        }

        Slider slider = option.GetComponentInChildren<Slider>();
        if (slider != null) {
            slider.onValueChanged.RemoveAllListeners();
        }

        if (dir < 0) {
            while (Mathf.Round(option.transform.localPosition.x) != -1100 && startUpdateCount == updateCount) {
                option.AnimateMoveLocal(new Vector2(-1100, option.transform.localPosition.y));
                yield return new WaitForEndOfFrame();
            }
        } else {
            while (Mathf.Round(option.transform.localPosition.x) != 1100 && startUpdateCount == updateCount) {
                option.AnimateMoveLocal(new Vector2(1100, option.transform.localPosition.y));
                yield return new WaitForEndOfFrame();
            }
        }

        Destroy(option);
    }

    void SwipeView(int dir) {
        // Each coroutine keeps its own row reference, so the list can be cleared at once.
        foreach (GameObject option in currentView) {
            StartCoroutine(SwipeAndDestroyOption(option, dir));
        }

        currentView.Clear();
    }

    /// <summary>
    /// The -1005 target lies past the -1000 bound, so reaching it ends the loop.
    /// </summary>
    IEnumerator LeaveView() {
        while (background.transform.localPosition.y > -1000) {
            background.AnimateMoveLocal(new Vector2(0, -1005));
            yield return new WaitForEndOfFrame();
        }

        background.SetActive(false);
    }

    #endregion

    /// <summary>
    /// Branches on the background's active state rather than on open; opening places it at y = 1000
    /// for Update to slide in.
    /// </summary>
    internal static void Toggle() {
        if (!background.activeSelf) {
            background.MoveLocal(0, 1000);
            background.SetActive(true);
            open = true;
            InputHandler.Focus = typeof(OptionsHandler);
        } else {
            open = false;
            InputHandler.Focus = typeof(Map);
            behaviour.StartCoroutine(behaviour.LeaveView());
        }
    }

    #region "UI Callbacks"

    public void ExitButtonPressed() {
        Toggle();
    }

    /// <summary>
    /// Tabs run General, Controls, Video, Audio: a later tab passes -1, an earlier one 1, so Audio
    /// to Controls passes 1. Other names change currentTab without rebuilding rows.
    /// </summary>
    public void TabButtonPressed(string tabToEnter) {
        if (tabToEnter == currentTab) {
            return;
        }

        string oldTab = currentTab;
        currentTab = tabToEnter;
        // Bumped before SetView so swipes still running from the last change stop.
        updateCount++;

        switch (tabToEnter) {
        case "General":
            SetView(1);
            break;

        case "Controls":
            SetView(oldTab == "General" ? -1 : 1);
            break;

        case "Video":
            SetView(oldTab == "Audio" ? 1 : -1);
            break;

        case "Audio":
            SetView(-1);
            break;
        }
    }

    #endregion

}
