/*
 * Drives the shared interaction prompt around a per-tick protocol: PreTick clears the state, the
 * Try methods called during the tick record what the player can interact with, and PostTick fades
 * the matching UI in and fires the recorded action. The button click and the interact key both run
 * the same stored callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PartyManager : MonoBehaviour {
    /// <summary>
    /// Which prompt kind the current tick requested; a later Try call in the same tick replaces an
    /// earlier one.
    /// </summary>
    internal static string currentEnabled;
    static UnityAction callback;
    static Button allUseButton;
    static Text allUseTooltip;
    static Text allUseText;
    static GenericInventory containerDisplay;

    void Start() {
        allUseButton = GameObject.Find("AllUseButton").GetComponent<Button>();
        allUseTooltip = GameObject.Find("AllUseButtonTooltip").GetComponent<Text>();
        allUseText = GameObject.Find("AllUseButtonText").GetComponent<Text>();
        containerDisplay = GameObject.Find("ContainerDisplay").GetComponent<GenericInventory>();
        currentEnabled = "";

        allUseButton.onClick.AddListener(() => {
            callback?.Invoke();
        });
    }
    
    internal static void PreTick() {
        currentEnabled = "";
        callback = null;
        containerDisplay.SetEnabled(false);
    }

    internal static void PostTick() {
        // Positive values fade an element in and negative ones fade it out, so only the element
        // matching the request appears; Portal and NPC share the button.
        switch (currentEnabled) {
        case "Portal":
            allUseButton.gameObject.ChangeUIAlpha(7.5f);
            containerDisplay.gameObject.ChangeChildrenUIAlpha(-7.5f);
            break;

        case "Container":
            containerDisplay.gameObject.ChangeChildrenUIAlpha(7.5f);
            allUseButton.gameObject.ChangeUIAlpha(-7.5f);
            break;

        case "NPC":
            allUseButton.gameObject.ChangeUIAlpha(7.5f);
            containerDisplay.gameObject.ChangeChildrenUIAlpha(-7.5f);
            break;

        default:
            allUseButton.gameObject.ChangeUIAlpha(-7.5f);
            containerDisplay.gameObject.ChangeChildrenUIAlpha(-7.5f);
            break;
        }

        // The key acts only while the map holds input focus, so typing in other panels does not
        // trigger it.
        if (Input.GetKeyDown(OptionsHandler.GetKeyCode("interactKey")) && InputHandler.Focus == typeof (Map) && callback != null) {
            AudioHandler.PlaySound("Fantasy/Special Click 03", 0.33f);
            callback();
        }
    }
    
    internal static bool TryPortal(string dungeonName, UnityAction callback) {
        currentEnabled = "Portal";
        PartyManager.callback = callback;
        allUseText.text = "Enter";
        allUseTooltip.text = dungeonName;
        return true;
    }

    internal static bool TryContainer(SimpleEntity container) {
        if (!(container is IContainer)) {
            return false;
        }

        // Containers set no callback, so the interact key and button do nothing; the display
        // itself is the interaction.
        callback = null;
        currentEnabled = "Container";
        containerDisplay.Set(container);
        containerDisplay.SetEnabled(true);
        return true;
    }

    internal static bool TryNPC(SimpleEntity npc, UnityAction callback) {
        currentEnabled = "NPC";
        PartyManager.callback = callback;
        allUseText.text = "Talk";
        allUseTooltip.text = npc.ObjectDesc.Name;
        return true;
    }
}
