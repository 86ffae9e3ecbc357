using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelBarManager : MonoBehaviour
{
    private const float FullLevelAmount = 300;
    private static GameObject indicator;
    private static Text levelText;

    // Use this for initialization
    void Start()
    {
        indicator = gameObject.GetComponentsInChildren<Image>().First(comp => comp.gameObject.name == "LevelIndicator").gameObject;
        levelText = gameObject.GetComponentInChildren<Text>();
    }

    internal static void OnUpdate(Player stats)
    {
        // Width is the experience fraction of 300, e.g. 50/200 gives 75; the height stays as it is.
        indicator.AnimateSizeDelta(new Vector2(stats.Experience / (float)stats.ExperienceGoal * FullLevelAmount, ((RectTransform)indicator.transform).sizeDelta.y));
        levelText.text = string.Format("Level {0}", stats.Level);
    }
}
