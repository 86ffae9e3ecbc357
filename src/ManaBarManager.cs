/*
 * Sizes the mana bar's width to MP over MaxMP plus MPBoost, scaled to 300, keeping the current
 * height, and writes the same pair as text. The text shows only when the drawStatText preference
 * is 1. The static fields are filled in Start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ManaBarManager : MonoBehaviour
{
    private const float FullManaAmount = 300;
    private static GameObject indicator;
    private static Text manaText;

    // Use this for initialization
    void Start()
    {
        indicator = gameObject.GetComponentsInChildren<Image>().First(comp => comp.gameObject.name == "ManaIndicator").gameObject;
        manaText = gameObject.GetComponentInChildren<Text>();
        OnSettingChanged();
    }

    internal static void OnUpdate(Player stats)
    {
        // For example, MP 50 with MaxMP 80 and MPBoost 20 gives a width of 50 / 100 × 300 = 150
        // and the text "50/100".
        indicator.AnimateSizeDelta(new Vector2(stats.MP / (float)(stats.MaxMP + stats.MPBoost) * FullManaAmount, ((RectTransform)indicator.transform).sizeDelta.y));
        manaText.text = string.Format("{0}/{1}", stats.MP, stats.MaxMP + stats.MPBoost);
    }

    internal static void OnSettingChanged()
    {
        manaText.gameObject.SetActive(PlayerPrefs.GetInt("drawStatText", 0) == 1);
    }
}
