/*
 * Shows the five most recent chat lines, newest in slot 0, each cleared after a timeout. OnNewChat
 * shifts older lines up a slot and writes the new one; Update counts down each slot's timer and,
 * on Ctrl+left-click while the map has focus, opens the player tooltip for the sender of the
 * clicked line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Networking;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class RecentChatHandler : MonoBehaviour {
    static readonly List<TextMeshProUGUI> children = new List<TextMeshProUGUI>(5);
    /// <summary>
    /// Per-slot state kept in step with children: milliseconds left on screen and the sender's
    /// object id, -1 when none.
    /// </summary>
    readonly TextData[] data = new TextData[5];

    struct TextData {
        internal float time;
        internal long owner;
    }

    static GameObject self;

    void Start() {
        children.Clear();
        for (int i = 0; i < children.Capacity; i++) {
            // Slots are found by object name, so the text children must be named 0 through 4.
            children.Add(GetComponentsInChildren<TextMeshProUGUI>().First(x => x.gameObject.name == i.ToString()));
            data[i] = new TextData() { time = 0, owner = -1 };
        }

        self = gameObject;
    }

    void Update() {
        for (int i = 0; i < children.Count; i++) {
            // deltaTime is scaled to milliseconds to match the 10000 set for a new line, giving
            // about ten seconds on screen.
            data[i].time -= Time.deltaTime * 1000;
            if (data[i].time <= 0) {
                children[i].text = string.Empty;
            }
        }

        if (InputHandler.Focus == typeof (Map) && Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(0)) {
            var pointer = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, results);
            foreach (var result in results.Where(x => children.ConvertAll(y => y.gameObject).Contains(x.gameObject))) {
                var line = result.gameObject.GetComponent<TextMeshProUGUI>();
                long refId = data[children.IndexOf(line)].owner;
                // An unknown sender ends the search; a sender that is not a player ends the whole
                // Update.
                if (!GameManager.GetInstance.Map.Entities.TryGetValue(refId, out var entity)) {
                    break;
                }

                if (!(entity is ServerPlayer)) {
                    return;
                }

                ChatTooltipHandler.GetInstance.Enable(entity as ServerPlayer);
            }
        }
    }

    internal static void Clear() {
        for (int i = 0; i < children.Count; i++) {
            children[i].text = string.Empty;
        }
    }

    internal static void SetActive(bool value) {
        self.SetActive(value);
    }

    internal void OnNewChat(Text packet) {
        MoveUp();

        StringBuilder builder = new StringBuilder();
        if (!Utils.IsNullOrWhiteSpace(packet.Name)) {
            // X6 writes the color as six hex digits, so 0xFF0000 becomes <color=#FF0000>.
            builder.Append("<color=#" + packet.NameColor.ToString("X6") + ">");
            builder.Append(packet.Name);
            builder.Append("</color>");
            builder.Append(": ");
        }

        builder.Append("<color=#" + packet.TextColor.ToString("X6") + ">");
        builder.Append(packet.Message);
        builder.Append("</color>");
        builder.Append("\n");

        children[0].text = builder.ToString();
        data[0].time = 10000;
        data[0].owner = packet.ObjectId;
    }

    void MoveUp() {
        // Runs from the top down so each slot copies its lower neighbour before that neighbour is
        // overwritten; the line in slot 4 is dropped.
        for (int i = children.Count - 1; i > 0; i--) {
            children[i].text = children[i - 1].text;
            data[i] = data[i - 1];
        }
    }
}
