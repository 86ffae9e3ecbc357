/*
 * A Character for any player. For players other than the local one it adds a half-scale name label
 * below the sprite. OnUpdate stores the inventory and eight stat values, each with its boost, into
 * fixed slots of PlayerStats and Boosts.
 */
using System;
using TMPro;
using UnityEngine;

internal class ServerPlayer : Character, IDisposable, IContainer
{
    public Item[] Inventory { get; set; }
    /// <summary>
    /// Slots: 0 health, 1 MP, 2 defense, 3 attack, 4 speed, 5 vitality, 6 wisdom, 7 dexterity.
    /// Boosts uses the same slots.
    /// </summary>
    public int[] PlayerStats = new int[8];
    public int[] Boosts = new int[8];
    
    /// <summary>
    /// doOnUpdate is passed on; Player passes false so it can run OnUpdate itself later.
    /// </summary>
    internal ServerPlayer(ObjectStats stats, ObjectDescription objectDesc, GameManager manager, bool doOnUpdate = true) : base(stats,objectDesc,manager, doOnUpdate)
    {
        // The local Player gets no name label here.
        if (!(this is Player))
        {
            AddName();
            GameObjectUtils.SetScale(NameText.gameObject, 0.5f, 0.5f);
            GameObjectUtils.MoveLocal(NameText.gameObject,0f,-1.1f);
        }
    }

    internal override void OnUpdate(ObjectStats stat)
    {
        base.OnUpdate(stat);
        for (int i = 0; i < stat.Stats.Length; i++)
        {
            var value = stat.Stats[i].Value;
            switch (stat.Stats[i].Key)
            {
                // The whole array is replaced from the decoded value.
                case StatsType.Inventory:
                    Inventory = Item.Read(value, Manager.GameData);
                    break;
                case StatsType.Attack:
                    PlayerStats[3] = (int)value;
                    break;
                case StatsType.AttackBoost:
                    Boosts[3] = (int)value;
                    break;
                case StatsType.Defense:
                    PlayerStats[2] = (int)value;
                    break;
                case StatsType.DefenseBoost:
                    Boosts[2] = (int)value;
                    break;
                case StatsType.Dexterity:
                    PlayerStats[7] = (int)value;
                    break;
                case StatsType.DexterityBoost:
                    Boosts[7] = (int)value;
                    break;
                case StatsType.Speed:
                    PlayerStats[4] = (int)value;
                    break;
                case StatsType.SpeedBoost:
                    Boosts[4] = (int)value;
                    break;
                case StatsType.Health:
                    PlayerStats[0] = (int)value;
                    break;
                case StatsType.HealthBoost:
                    Boosts[0] = (int)value;
                    break;
                // Slot 1 takes MP, and its boost comes from MaximumMPBoost. Stats not listed are
                // skipped. If a key repeats, its last value wins.
                case StatsType.MP:
                    PlayerStats[1] = (int)value;
                    break;
                case StatsType.MaximumMPBoost:
                    Boosts[1] = (int)value;
                    break;
                case StatsType.Vitality:
                    PlayerStats[5] = (int)value;
                    break;
                case StatsType.VitalityBoost:
                    Boosts[5] = (int)value;
                    break;
                case StatsType.Wisdom:
                    PlayerStats[6] = (int)value;
                    break;
                case StatsType.WisdomBoost:
                    Boosts[6] = (int)value;
                    break;
                default:
                    continue;
            }
        }
    }

    /// <summary>
    /// Only defers to the base; the arrays are left as they are.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
    }
}
