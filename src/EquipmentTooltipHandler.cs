/*
 * Shows a tooltip panel at the mouse pointer that describes one equipment item. Start stores the
 * panel and its child image named "Image" in static fields and hides the panel, so the static
 * SetItem and ClearItem need Start to have run first. SetItem moves the panel to the pointer, sets
 * the icon and checks the item type against the player's first three slot types. It then fills
 * each child Image and Text, chosen by object name, from the item. LateUpdate hides the tooltip on
 * every frame in which HeldItemHandler holds an item, so dragging takes priority over hovering.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public sealed class EquipmentTooltipHandler : MonoBehaviour {
    static GameObject self;
    static Image itemIcon;

    void Start() {
        self = gameObject;
        // Passing true also searches inactive children, and First throws if no child is named
        // "Image".
        itemIcon = GetComponentsInChildren<Image>(true).First(x => x.gameObject.name == "Image");
        self.SetActive(false);
    }

    void LateUpdate() {
        // LateUpdate runs after every Update, so a tooltip shown this frame is still hidden before
        // drawing while an item is held.
        if (HeldItemHandler.HasItem())
            ClearItem();
    }

    internal static void SetItem(Item newItem, UnityEngine.Sprite icon) {
        self.SetActive(true);
        GameObjectUtils.Move(self, Input.mousePosition.x, Input.mousePosition.y, 0.000f);
        itemIcon.sprite = icon;
        SetItem(newItem, ValidForClass(newItem.BaseItem));
    }

    static bool ValidForClass(JsonItem item) {
        // Only indices 0 to 2 of SlotTypes are checked, and a match at any of them makes the item
        // usable; fewer than three entries would throw.
        for (int i = 0; i < 3; i++)
            if (GameManager.GetInstance.Map.Player.ObjectDesc.SlotTypes[i] == item.Type)
                return true;

        return false;
    }

    internal static void ClearItem() {
        self.SetActive(false);
    }

    static void SetItem(Item item, bool valid) {
        foreach (var icon in self.GetComponentsInChildren<Image>(true)) {
            switch (icon.gameObject.name) {
                // The bar width is XP divided by 50 + (Level - 1) * 100, scaled to 395 and clamped
                // to 0..395; at Level 3 the divisor is 250, so 125 XP gives a width of 197.5.
                case "LevelProgressBar":
                    (icon.transform as RectTransform).sizeDelta = new Vector2(
                        Mathf.Clamp((item.XP / ((50f + ((item.Level - 1f) * 100f)))) * (395f), 0, 395f),
                        (icon.transform as RectTransform).sizeDelta.y);
                    break;
                case "Divider":
                    // The divider is white for usable items and tinted with GameColors.HIT
                    // otherwise.
                    icon.color = valid ? Color.white : GameColors.HIT;
                    break;
            }
        }

        foreach (var text in self.GetComponentsInChildren<Text>(true)) {
            switch (text.gameObject.name) {
                case "Name":
                    // The tier comes first, then either the base name or, when a custom name is
                    // set, that name in purple; a tier 4 item with no custom name reads "T4 "
                    // followed by its base name.
                    text.text = "T" + item.BaseItem.Tier + " " +
                    (Utils.IsNullOrWhiteSpace(item.Name) ? item.BaseItem.Name : "<color=#8900FF>" + item.Name + "</color>");
                    break;
                case "LevelText":
                    text.text = $"Level {item.Level}";
                    break;
                case "Description":
                    text.text = item.BaseItem.Description;
                    break;
                case "Shots":
                    // Single-shot items hide this line, but the text is still written.
                    text.gameObject.SetActive(item.BaseItem.Shots > 1);
                    text.text = $"Shots: <color=#DBDE64>{item.BaseItem.Shots}</color>";
                    break;
                case "Damage":
                    if (item.BaseItem.Projectiles == null) {
                        text.gameObject.SetActive(false);
                    } else {
                        text.gameObject.SetActive(true);
                        // Only the first projectile's damage is shown, and an empty Projectiles
                        // array would throw here.
                        text.text = $"Damage: <color=#DBDE64>{item.BaseItem.Projectiles[0].Damage}</color>";
                    }
                    break;
                case "RateOfFire":
                    // The line is hidden at exactly 1 and shown as a percentage otherwise, so 1.5
                    // reads "150%".
                    text.gameObject.SetActive(item.BaseItem.RateOfFire != 1);
                    text.text = $"Fire Rate: <color=#DBDE64>{item.BaseItem.RateOfFire * 100}%</color>";
                    break;
                case "StatBoosts":
                    if (item.BaseItem.StatsBoost == null) {
                        text.gameObject.SetActive(false);
                        break;
                    }

                    // An empty boost table hides the line, and clearing the text first stops
                    // earlier items' lines from piling up.
                    text.gameObject.SetActive(item.BaseItem.StatsBoost.Count > 0);
                    text.text = string.Empty;
                    foreach (var boost in item.BaseItem.StatsBoost) {
                        // Health and mana gain the full Level - 1, while the other stats gain
                        // floor((Level - 1) / 5); at Level 12 health rises by 11 and attack by 2.
                        // Keys matching none of the listed stats add no line.
                        int delta = item.Level - 1;
                        int bonus = (int)Math.Floor(delta / 5.0);
                        if ((StatsType)boost.Key == StatsType.MaximumHP)
                            text.text += $"Health Points: <color=#DBDE64>{boost.Value + delta}</color> {(delta > 0 ? $"<color=#008000>(+{delta})</color>" : string.Empty)}\n";
                        if ((StatsType)boost.Key == StatsType.MaximumMP)
                            text.text += $"Mana Points: <color=#DBDE64>{boost.Value + delta}</color> {(delta > 0 ? $"<color=#008000>(+{delta})</color>" : string.Empty)}\n";
                        if ((StatsType)boost.Key == StatsType.Attack)
                            text.text += $"Attack: <color=#DBDE64>{boost.Value + bonus}</color> {(bonus > 0 ? $"<color=#008000>(+{bonus})</color>" : string.Empty)}\n";
                        if ((StatsType)boost.Key == StatsType.Defense)
                            text.text += $"Defense: <color=#DBDE64>{boost.Value + bonus}</color> {(bonus > 0 ? $"<color=#008000>(+{bonus})</color>" : string.Empty)}\n";
                        if ((StatsType)boost.Key == StatsType.Speed)
                            text.text += $"Speed: <color=#DBDE64>{boost.Value + bonus}</color> {(bonus > 0 ? $"<color=#008000>(+{bonus})</color>" : string.Empty)}\n";
                        if ((StatsType)boost.Key == StatsType.Vitality)
                            text.text += $"Vitality: <color=#DBDE64>{boost.Value + bonus}</color> {(bonus > 0 ? $"<color=#008000>(+{bonus})</color>" : string.Empty)}\n";
                        if ((StatsType)boost.Key == StatsType.Wisdom)
                            text.text += $"Wisdom: <color=#DBDE64>{boost.Value + bonus}</color> {(bonus > 0 ? $"<color=#008000>(+{bonus})</color>" : string.Empty)}\n";
                        if ((StatsType)boost.Key == StatsType.Dexterity)
                            text.text += $"Dexterity: <color=#DBDE64>{boost.Value + bonus}</color> {(bonus > 0 ? $"<color=#008000>(+{bonus})</color>" : string.Empty)}\n";
                    }
                    break;
                case "Usable":
                    // Shown only for items the player's class cannot use, naming that class from
                    // the player's ObjectDesc.
                    text.gameObject.SetActive(!valid);
                    text.text = $"Not Usable by {GameManager.GetInstance.Map.Player.ObjectDesc.Name}";
                    break;
            }
        }
    }
}
