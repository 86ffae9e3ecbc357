/*
 * Shows a popup for a player picked from chat, with teleport, private message and block actions.
 * Enable moves it to the mouse, records the player and sets openedThisFrame. LateUpdate hides the
 * popup on a later left click whose UI raycast finds no object with this popup's name. Update
 * keeps the portrait in step with the player's live sprite and facing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public sealed class ChatTooltipHandler : MonoBehaviour {
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Image playerSprite;

    [SerializeField]
    private Button teleportButton;
    [SerializeField]
    private Button messageButton;
    [SerializeField]
    private Button blockButton;

    /// <summary>
    /// Set by the first instance to Start; any later instance only logs a warning and never wires
    /// its buttons.
    /// </summary>
    internal static ChatTooltipHandler GetInstance;

    /// <summary>
    /// Names of the players blocked in this run of the game; TextHandler drops their lines.
    /// </summary>
    internal static readonly HashSet<string> Blocked = new HashSet<string>();

    private ServerPlayer selectedPlayer;

    /// <summary>
    /// Set by Enable so the next LateUpdate skips the outside-click check; without it the click
    /// that opened the popup would close it at once.
    /// </summary>
    private bool openedThisFrame;

    private void Start() {
        if (GetInstance == null) {
            GetInstance = this;

            teleportButton.onClick.AddListener(Teleport);
            messageButton.onClick.AddListener(Message);
            blockButton.onClick.AddListener(Block);
        } else {
            Debug.LogWarning("Only one ChatTooltipHandler should be active at once");
        }

        // Every instance starts hidden until Enable is called.
        gameObject.SetActive(false);
    }

    private void Teleport() {
        if (selectedPlayer == null)
            return;

        CameraScript.CurrentNetwork.SendMessage(new Networking.Teleport { ObjectId = selectedPlayer.Id });
        gameObject.SetActive(false);
    }

    private void Message() {
        if (selectedPlayer == null)
            return;

        // Opens chat prefilled with "/tell Name " so only the message text is left to type.
        InputHandler.GetInstance.EnterChat($"/tell {selectedPlayer.Name} ");
        gameObject.SetActive(false);
    }

    private void Block() {
        if (selectedPlayer == null)
            return;

        // A HashSet ignores duplicates, so blocking the same name twice keeps one entry but still
        // posts the notice.
        Blocked.Add(selectedPlayer.Name);
        Networking.TextHandler.AddText(new Networking.Text { TextColor = 0xff0000, Message = $"{selectedPlayer.Name} has been blocked" });
        gameObject.SetActive(false);
    }

    private void Update() {
        // Copies the sprite every frame and mirrors flipX as a 180 degree Y rotation;
        // selectedPlayer must already be set by Enable.
        playerSprite.sprite = selectedPlayer.SpriteChild.sprite;
        GameObjectUtils.SetRotation(playerSprite.gameObject, 0, selectedPlayer.SpriteChild.flipX ? 180 : 0, 0);
    }

    private void LateUpdate() { // Event system ordering
        if (openedThisFrame) {
            openedThisFrame = false;
            return;
        }

        if (Input.GetMouseButtonDown(0)) {
            PointerEventData pointer = new PointerEventData(EventSystem.current) {
                position = Input.mousePosition
            };
            List<RaycastResult> results = new List<RaycastResult>();

            EventSystem.current.RaycastAll(pointer, results);
            // Matching is by name, so only a hit on an object named exactly like this popup keeps
            // it open.
            foreach (RaycastResult r in results)
                if (r.gameObject.name.Equals(gameObject.name))
                    return;

            gameObject.SetActive(false);
        }
    }

    internal void Enable(ServerPlayer player) {
        GameObjectUtils.Move(gameObject, Input.mousePosition.x, Input.mousePosition.y, 0);
        gameObject.SetActive(true);

        openedThisFrame = true;

        selectedPlayer = player;
        nameText.text = player.Name;
        playerSprite.sprite = player.SpriteChild.sprite;
    }

    private void OnDestroy() {
        teleportButton.onClick.RemoveAllListeners();
        blockButton.onClick.RemoveAllListeners();
        messageButton.onClick.RemoveAllListeners();
    }
}
