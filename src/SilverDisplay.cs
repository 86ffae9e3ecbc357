/*
 * Builds a coin icon with a bold, right-aligned number beside it under a given parent, and exposes
 * the number and visibility. The amount lives only in the label text: SetAmount writes it and
 * GetAmount parses it back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

class SilverDisplay {
    readonly GameObject icon = new GameObject("SilverCoin");
    readonly GameObject text = new GameObject("Amount");
    readonly TextMeshProUGUI textComponent;

    internal SilverDisplay(Transform parent, EmbeddedData gameData, Vector2 position) {
        icon.transform.SetParent(parent);
        text.transform.SetParent(icon.transform);

        icon.AddComponent<Image>().sprite = gameData.GetSprite("Objects", 6);
        (icon.transform as RectTransform).sizeDelta = new Vector2(20, 20);
        icon.transform.localPosition = position;

        textComponent = text.AddComponent<TextMeshProUGUI>();
        textComponent.alignment = TextAlignmentOptions.MidlineRight;
        textComponent.text = "-1";
        textComponent.font = GameFonts.DefaultTMP;
        textComponent.fontSize = 12;
        textComponent.fontStyle = FontStyles.Bold;
        (text.transform as RectTransform).sizeDelta = new Vector2(100, 20);

        text.transform.SetParent(icon.transform);
        // The 100-wide label centred at x = -60 spans -110 to -10, so its right edge meets the
        // 20-wide icon's left edge at -10.
        text.transform.localPosition = new Vector2(-60, 0);
    }

    internal void SetAmount(int amount) {
        textComponent.text = amount.ToString();
    }

    internal int GetAmount() {
        return Utils.IntParseFast(textComponent.text);
    }

    internal void SetTextColor(Color color) {
        textComponent.color = color;
    }

    /// <summary>
    /// The label is a child of the icon, so it scales with it.
    /// </summary>
    internal void SetScale(float xScale, float yScale) {
        icon.SetScale(xScale, yScale);
    }

    internal bool Enabled {
        set {
            icon.SetActive(value);
            text.SetActive(value);
        }
        // Reads only the icon, which the setter keeps in step with the label.
        get {
            return icon.activeSelf;
        }
    }
}
