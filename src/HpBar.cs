/*
 * Puts a coloured health bar on a character's canvas and colours and resizes it from HP and MaxHP
 * on each Update call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

//Unity UI used for hp bar over entities

internal class HpBar
{
    private readonly Character owner;

    private Image outlineImage;
    private Image indicatorImage;

    internal HpBar(Character owner)
    {
        this.owner = owner;

        // Without a canvas, no bar is built and both image fields stay null.
        if (!owner.HasCanvas())
            return;

        GameObject hpBar = Object.Instantiate(GamePrefabs.HpOutline);
        hpBar.transform.SetParent(owner.Canvas.transform);
        GameObjectUtils.SetScale(hpBar, 1, 1, 0);
        GameObjectUtils.MoveLocal(hpBar, 0, -0.75f, 0);

        outlineImage = hpBar.GetComponent<Image>();
        indicatorImage = hpBar.GetComponentsInChildren<Image>().First(x => x.gameObject.name == "HpInside");
        Update();
    }

    internal void Update()
    {
        // A MaxHP of 0 hides the bar before the division below. The drawHPBars preference defaults
        // to 0, so bars stay hidden unless it is set nonzero.
        if (owner.MaxHP == 0 || PlayerPrefs.GetInt("drawHPBars", 0) == 0)
        {
            outlineImage.gameObject.SetActive(false);
            return;
        }
        else
        {
            outlineImage.gameObject.SetActive(true);
        }

        float percent = (float)owner.HP / owner.MaxHP;

        // For example, 30 of 100 HP gives 0.3, which means orange colours and a width of 1.15 *
        // 0.3 = 0.345.
        if (percent >= 0.5)
        {
            indicatorImage.color = GameColors.HP_GREEN;
            outlineImage.color = GameColors.HP_OUT_GREEN;
        }
        else if (percent >= 0.25)
        {
            indicatorImage.color = GameColors.HP_ORANGE;
            outlineImage.color = GameColors.HP_OUT_ORANGE;
        }
        else
        {
            indicatorImage.color = GameColors.HP_RED;
            outlineImage.color = GameColors.HP_OUT_RED;
        }

        // Width never drops below 0.001, even at zero HP.
        indicatorImage.rectTransform.sizeDelta = new Vector2(Mathf.Max(0.001f, 1.15f * percent), indicatorImage.rectTransform.sizeDelta.y);
    }

    internal void Dispose()
    {
        // Only drops the references; the bar's GameObject is not destroyed here.
        outlineImage = null;
        indicatorImage = null;
    }
}
