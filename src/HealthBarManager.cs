/*
 * Sizes the health bar's width to the HP fraction of 525 at a fixed height of 50, and writes
 * "HP/MaxHP" text that shows only when the drawStatText preference is 1. The static fields are
 * filled in Start, so OnUpdate and OnSettingChanged depend on Start having run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class HealthBarManager : MonoBehaviour
{
    private const float FullHealthAmountX = 525;
    private const float FullHealthAmountY = 50;

    private static GameObject indicator;
    private static Text healthText;

    // Use this for initialization
    void Start()
    {
        indicator = gameObject.GetComponentsInChildren<Image>().First(comp => comp.gameObject.name == "HealthIndicator").gameObject;
        healthText = gameObject.GetComponentInChildren<Text>();
        OnSettingChanged();
    }

    internal static void OnUpdate(Entity stats)
    {
        // For example, 300 of 600 HP gives a width of 0.5 × 525 = 262.5.
        indicator.AnimateSizeDelta(new Vector2(stats.HP / (float)stats.MaxHP * FullHealthAmountX, FullHealthAmountY));
        healthText.text = string.Format("{0}/{1}", stats.HP, stats.MaxHP);
    }

    internal static void OnSettingChanged()
    {
        // The preference defaults to 0, so the text stays hidden until it is turned on.
        healthText.gameObject.SetActive(PlayerPrefs.GetInt("drawStatText", 0) == 1);
    }
}
