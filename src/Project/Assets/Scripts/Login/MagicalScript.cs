/*
 * Hidden gestures toggle parts of the interface, with one persistent instance per session. Each
 * frame, Update counts input events on hold and up/down events from both the normal and secret
 * event lists. Three or more holds kept for TIME seconds flip the GUI element's enabled state.
 * Quick taps build up tapDecay until it flips HidePartOfInterface, which shows or hides the
 * version label and bug report button. DevOptionsToggle creates the instance, or destroys it after
 * re-enabling the GUI and showing the interface.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicalScript : MonoBehaviour {
    private const float TIME = 1.0f;
    /// <summary>
    /// Static so the hidden state outlives the instance and can be reapplied by Reload.
    /// </summary>
    private static bool hidePartOfInterface = false;
    private bool ishidden = false;
    private static MagicalScript Instance = null;
    /// <summary>
    /// Each up or down event adds 0.5 and the value drains by unscaled seconds, so about five full
    /// taps (down plus up) within roughly a second reach 5.0.
    /// </summary>
    private float tapDecay = 0.0f;
    private float holdTimeLeft = TIME;

    public static bool HidePartOfInterface {
        get { return hidePartOfInterface; }
        private set {
            hidePartOfInterface = value;
            DevOptions.IsAdmin = DevOptions.IsAdmin;

            VersionScript versionLabel = ElementManager.GetIfContains<VersionScript>("GameVersion");
            if (versionLabel != null) {
                versionLabel.ChangeView(!value);
            }

            if (BugReportButton.instance != null) {
                BugReportButton.instance.gameObject.SetActive(!value);
            }
        }
    }

    void Start() {
        if (Instance == null) {
            Instance = this;
            HidePartOfInterface = false;
            GameObject.DontDestroyOnLoad(this);
        } else {
            // Only this component is removed from a duplicate, not its GameObject.
            GameObject.Destroy(this);
        }
    }

    /// <summary>
    /// Pushes the stored value through the setter again to refresh the label and button.
    /// </summary>
    public static void Reload() {
        if (Instance != null) {
            HidePartOfInterface = hidePartOfInterface;
        }
    }

    public static void DevOptionsToggle() {
        if (Instance == null) {
            GameObject gameObject = new GameObject("MagicalScriptObject");
            gameObject.AddComponent<MagicalScript>();
        } else {
            ElementManager.Get("GUI").IsEnabled = true;
            HidePartOfInterface = false;
            GameObject.Destroy(Instance.gameObject);
        }
    }

    void Update() {
        int numHolds = 0;

        foreach (KeyValuePair<int, InputEvent> inputEventPair in InputManager.Instance.GetAllEvents()) {
            if (inputEventPair.Value.isValid() && inputEventPair.Value.onHold()) {
                numHolds++;
            }

            if (inputEventPair.Value.onUp() || inputEventPair.Value.onDown()) {
                tapDecay += 0.5f;
            }
        }

        foreach (InputEvent inputEvent in InputManager.Instance.GetAllSecretEvents()) {
            if (inputEvent.isValid() && inputEvent.onHold()) {
                numHolds++;
            }

            if (inputEvent.onUp() || inputEvent.onDown()) {
                tapDecay += 0.5f;
            }
        }

        // Any frame with fewer than three holds restarts the countdown.
        if (numHolds >= 3) {
            holdTimeLeft -= Time.unscaledDeltaTime;
        } else {
            holdTimeLeft = TIME;
        }

        if (holdTimeLeft <= 0) {
            holdTimeLeft = TIME;
            // ishidden starts false, so the first long hold enables the GUI and the next one
            // disables it.
            if (ishidden) {
                ElementManager.Get("GUI").IsEnabled = false;
            } else {
                ElementManager.Get("GUI").IsEnabled = true;
            }
            ishidden = !ishidden;
        }

        if (tapDecay >= 5.0) {
            tapDecay = 0.0f;
            HidePartOfInterface = !HidePartOfInterface;
        }

        // Decay runs after the threshold check, so taps arriving in the same frame still count in
        // full.
        if (tapDecay > 0.0f) {
            tapDecay -= Time.unscaledDeltaTime;
        }
    }

}
