/*
 * Turns a server-side player's base stats plus boosts into an attack rate, a shot cooldown and a
 * movement speed. Stats are read by index, in the order of the PlayerStats enum.
 */
using System.Collections.Concurrent;
using UnityEngine;

internal static class StatUtils
{
    internal enum PlayerStats
    {
        HP = 0,
        MP = 1,
        DEF = 2,
        ATK = 3,
        SPD = 4,
        VIT = 5,
        WIS = 6,
        DEX = 7
    }

    private const float MIN_ATTACK_FREQ = 0.0015f;
    private const float MAX_ATTACK_FREQ = 0.008f;

    internal static int GetStats(this ServerPlayer player, int id)
    {
        // The base value and the boost share the same index.
        return player.PlayerStats[id] + player.Boosts[id];
    }

    internal static float GetAttackFrequency(this ServerPlayer player)
    {
        // The rate grows linearly with DEX: 0 gives 0.0015, 75 gives 0.008, and values above 75
        // push it past MAX_ATTACK_FREQ.
        return MIN_ATTACK_FREQ + (GetStats(player, (int)PlayerStats.DEX) / 75f) * (MAX_ATTACK_FREQ - MIN_ATTACK_FREQ);
    }

    internal static float GetShootCooldown(this ServerPlayer player, Item item)
    {
        if (item == null)
            return 0;
        // With DEX 75 and RateOfFire 2, this gives (1 / 0.008) / 2 = 62.5. A null item has no
        // cooldown.
        return (1f / player.GetAttackFrequency()) * 1f / item.BaseItem.RateOfFire;
    }

    internal static float GetSpeed(this ServerPlayer player)
    {
        // For example, SPD 16 gives 8 + 2 = 10.
        return 8f + (GetStats(player, (int)PlayerStats.SPD) / 8f);
    }
}
