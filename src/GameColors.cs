/*
 * Parses a fixed hex string into each static Color field when this component's Start runs. Code
 * that reads a field before then gets Color's default value. A failed parse logs an error and
 * leaves that field at its default.
 */
using UnityEngine;

internal sealed class GameColors : MonoBehaviour {
    /// <summary>
    /// The tooltip's custom-name markup uses the same hex string, and HeaderColor fades text toward
    /// this color.
    /// </summary>
    internal static Color GILGOR_PURPLE;
    internal static Color ZENLENIX_PURPLE;
    internal static Color MINIMAP_SELF;
    internal static Color MINIMAP_OTHERPLAYER;
    internal static Color INVENTORY_HIGHLIGHT;
    internal static Color MINIMAP_ENEMY;
    internal static Color HP_GREEN;
    internal static Color HP_OUT_GREEN;
    internal static Color HP_ORANGE;
    internal static Color HP_OUT_ORANGE;
    internal static Color HP_RED;
    internal static Color HP_OUT_RED;
    /// <summary>
    /// EquipmentTooltipHandler uses this to tint the divider of items the player cannot use.
    /// </summary>
    internal static Color HIT;
    internal static Color ArmorBreak;

    /// <summary>
    /// Unity calls Start once, before this component's first Update, and only if the component is
    /// enabled, so every other reader depends on that having happened.
    /// </summary>
    void Start() {
        if (!ColorUtility.TryParseHtmlString("#8900FF", out GILGOR_PURPLE))
            Debug.LogError("Error loading color 8900FF in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#6A0DAD", out ZENLENIX_PURPLE))
            Debug.LogError("Error loading color 6A0DAD in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#00F9FF", out MINIMAP_SELF))
            Debug.LogError("Error loading color 00F9FF in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#007AFF", out MINIMAP_OTHERPLAYER))
            Debug.LogError("Error loading color 007AFF in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#FFF8A8", out INVENTORY_HIGHLIGHT))
            Debug.LogError("Error loading color FFF8A8 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#FF0F0F", out MINIMAP_ENEMY))
            Debug.LogError("Error loading color FF0F0F in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#00ee00", out HP_GREEN))
            Debug.LogError("Error loading color 00cc00 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#003500", out HP_OUT_GREEN))
            Debug.LogError("Error loading color 003500 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#FF8000", out HP_ORANGE))
            Debug.LogError("Error loading color FF8000 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#4e2700", out HP_OUT_ORANGE))
            Debug.LogError("Error loading color 4e2700 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#e60000", out HP_RED))
            Debug.LogError("Error loading color e60000 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#350000", out HP_OUT_RED))
            Debug.LogError("Error loading color 350000 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#FF7070", out HIT))
            Debug.LogError("Error loading color FF7070 in GameColors.cs");
        if (!ColorUtility.TryParseHtmlString("#A300A3", out ArmorBreak))
            Debug.LogError("Error loading color A300A3 in GameColors.cs");
    }
}
