/*
 * Named integer codes for stat kinds. The numbers have gaps, such as 10 to 19, 23 to 25 and 81 to
 * 95. Because these are const, each value is copied into the calling code when it is compiled, so
 * changing one means rebuilding the code that uses it.
 */
using UnityEngine;

internal class StatsCodes
{
    /// <summary>
    /// Codes 0 to 9 run with no gaps, and each maximum or goal comes just before its current value:
    /// MaximumHP then HP, MaximumMP then MP, ExperienceGoal then Experience.
    /// </summary>
    internal const int MaximumHP = 0;
    internal const int HP = 1;
    internal const int Size = 2;
    internal const int MaximumMP = 3;
    internal const int MP = 4;
    internal const int ExperienceGoal = 5;
    internal const int Experience = 6;
    internal const int Level = 7;
    internal const int Inventory = 8;
    internal const int ItemEffectStatus = 9;
    /// <summary>
    /// The core stats run from 20 to 28 and skip 23 to 25.
    /// </summary>
    internal const int Attack = 20;
    internal const int Defense = 21;
    internal const int Speed = 22;
    internal const int Vitality = 26;
    internal const int Wisdom = 27;
    internal const int Dexterity = 28;
    internal const int Effects = 29;
    internal const int Stars = 30;
    internal const int Name = 31;
    internal const int Texture1 = 32;
    internal const int Texture2 = 33;
    internal const int MerchantMerchandiseType = 34;
    internal const int Silver = 35;
    internal const int SellablePrice = 36;
    internal const int PortalUsable = 37;
    internal const int AccountId = 38;
    internal const int CurrentFame = 39;
    internal const int SellablePriceCurrency = 40;
    internal const int ObjectConnection = 41;
    internal const int MerchantRemainingCount = 42;
    internal const int MerchantRemainingMinute = 43;
    internal const int MerchantDiscount = 44;
    /// <summary>
    /// Codes 46 to 53 cover HP and MP boosts, then bonuses for Attack, Defense, Speed, Vitality,
    /// Wisdom and Dexterity, in the same order as the core stats.
    /// </summary>
    internal const int HPBoost = 46;
    internal const int MPBoost = 47;
    internal const int AttackBonus = 48;
    internal const int DefenseBonus = 49;
    internal const int SpeedBonus = 50;
    internal const int VitalityBonus = 51;
    internal const int WisdomBonus = 52;
    internal const int DexterityBonus = 53;
    internal const int NameChosen = 56;
    internal const int Fame = 57;
    /// <summary>
    /// Unlike the pairs at the top, the goal here comes after its current value.
    /// </summary>
    internal const int FameGoal = 58;
    internal const int Glowing = 59;
    internal const int SinkOffset = 60;
    internal const int AltTextureIndex = 61;
    internal const int Guild = 62;
    internal const int GuildRank = 63;
    internal const int OxygenBar = 64;
    internal const int XpBoosterActive = 65;
    internal const int XpBoosterTime = 66;
    internal const int LootDropBoostTimer = 67;
    internal const int LootTierBoostTimer = 68;
    internal const int Backpack = 71;
    internal const int Has_Backpack = 79;
    internal const int Skin = 80;
    internal const int Effects2 = 96;
    internal const int Admin = 98;
    internal const int EnemyType = 99;
    internal const int DropEvent = 100;
    internal const int ConsecBlows = 101;
    internal const int AccXP = 102;
    internal const int AccLevel = 103;
    internal const int ShopKeepStatus = 104;
    internal const int ShopKeepAllowedTypes = 105;
    internal const int PortalHasTypes = 106;
}
