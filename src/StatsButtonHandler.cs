/*
 * Shows a stats panel while the button is held down and hides it when the button is released,
 * filling the panel's labels from the owner's base stats. The owner lives in a static field, so
 * SetOwner must run before the first press, and every instance shares that one owner.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsButtonHandler : MonoBehaviour
{
    public GameObject background;

    /// <summary>
    /// The field is static, so the last SetOwner call sets the owner for every handler.
    /// </summary>
    private static Player owner;

    internal static void SetOwner(Player player)
    {
        owner = player;
    }

    public void PointerDown()
    {
        background.SetActive(true);
        // Each label is found by the stat name it already contains. It is rewritten with the same
        // name, so it still matches on the next press. Labels that name no stat are left as they
        // are.
        foreach (Text text in background.GetComponentsInChildren<Text>())
            if (text.text.Contains("Dexterity"))
            {
                // Indices follow the order HP, MP, DEF, ATK, SPD, VIT, WIS, DEX. Only base stats
                // are shown here; boosts are not added, unlike in StatUtils.GetStats.
                text.text = "Dexterity: " + owner.PlayerStats[7];
                // A stat at or above element 2 of the class's matching array is drawn yellow; any
                // lower value is drawn white.
                text.color = owner.PlayerStats[7] >= owner.ObjectDesc.PlayerDexterity[2] ? Color.yellow : Color.white;
            }
            else if (text.text.Contains("Speed"))
            {
                text.text = "Speed: " + owner.PlayerStats[4];
                text.color = owner.PlayerStats[4] >= owner.ObjectDesc.PlayerSpeed[2] ? Color.yellow : Color.white;
            }
            else if (text.text.Contains("Vitality"))
            {
                text.text = "Vitality: " + owner.PlayerStats[5];
                text.color = owner.PlayerStats[5] >= owner.ObjectDesc.PlayerVitality[2] ? Color.yellow : Color.white;
            }
            else if (text.text.Contains("Wisdom"))
            {
                text.text = "Wisdom: " + owner.PlayerStats[6];
                text.color = owner.PlayerStats[6] >= owner.ObjectDesc.PlayerWisdom[2] ? Color.yellow : Color.white;
            }
            else if (text.text.Contains("Defense"))
            {
                text.text = "Defense: " + owner.PlayerStats[2];
                text.color = owner.PlayerStats[2] >= owner.ObjectDesc.PlayerDefense[2] ? Color.yellow : Color.white;
            }
            else if (text.text.Contains("Attack"))
            {
                text.text = "Attack: " + owner.PlayerStats[3];
                text.color = owner.PlayerStats[3] >= owner.ObjectDesc.PlayerAttack[2] ? Color.yellow : Color.white;
            }
    }

    public void PointerUp()
    {
        background.SetActive(false);
    }
}
