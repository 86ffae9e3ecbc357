/*
 * Slides a quest popup on screen for five seconds after each QuestComplete packet, grows a bar
 * toward the reported percentage, then slides it back off. The timer's Enabled flag alone picks
 * which position Update animates toward.
 */
using System;
using TMPro;
using UnityEngine;

// Popup that slides in and shows quest prompts along with a completion bar
public sealed class QuestPopup : MonoBehaviour {
    public TextMeshProUGUI QuestText;
    public TextMeshProUGUI StatusText;
    public RectTransform StatusBar;
    
    internal static QuestPopup GetInstance;

    private Vector2 desiredStatusBar;

    /// <summary>
    /// AutoReset is false, so it fires once and Enabled turns false after 5000 ms, which sends the
    /// popup away.
    /// </summary>
    private System.Timers.Timer openTimer;

    private void Start() {
        if (GetInstance == null) {
            GetInstance = this;
        }
        else {
            Debug.LogWarning("Only one QuestPopup should be active at once");
        }

        GameObjectUtils.MoveLocal(gameObject, 765, -110, 0);
        desiredStatusBar = Vector2.zero;

        openTimer = new System.Timers.Timer(5000);
        openTimer.AutoReset = false;
    }

    private void Update() {
        if (openTimer.Enabled) {
            Utils.AnimateMoveLocal(gameObject, new Vector2(765, -465));
            if(gameObject.transform.localPosition.y > -470f) {
                Utils.AnimateSizeDelta(StatusBar, desiredStatusBar, 5f);
                // Percent is bar width over the full 335; width 167.5 gives 50%, and Ceiling turns
                // any partial value such as 0.3 into 1%.
                StatusText.text = (Math.Ceiling((StatusBar.sizeDelta.x / 335) * 100)) + "%";
            }
        }
        else
            Utils.AnimateMoveLocal(gameObject, new Vector2(765, -650));
    }

    // Changes the size of the status bar to reflect the quest completion and show a text prompt
    internal void OnPacket(Networking.QuestComplete packet) {
        // Stop then Start restarts the five-second window, so a new packet extends the display.
        openTimer.Stop();
        openTimer.Start();
        QuestText.text = packet.Text;
        StatusBar.sizeDelta = new Vector2(0, 27.5f);
        // For example, PercentDone 40 gives a target width of 134.
        desiredStatusBar = new Vector2(335 * (packet.PercentDone / 100f), 27.5f);
        StatusText.text = "0%";
    }
}
