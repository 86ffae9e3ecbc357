/// <summary>
/// The stat codes of StatsCodes as the key type of ObjectStats; several names share a code.
/// </summary>
internal enum StatsType : byte
{
    MaximumHP = StatsCodes.MaximumHP,
    MaxHP_0 = StatsCodes.MaximumHP,
    Health = StatsCodes.MaximumHP,
    HP_0 = StatsCodes.HP,
    Size_0 = StatsCodes.Size,
    MaximumMP = StatsCodes.MaximumMP,
    MP = StatsCodes.MP,
    NextLevelExp = StatsCodes.ExperienceGoal,
    Exp = StatsCodes.Experience,
    Level = StatsCodes.Level,
    Inventory = StatsCodes.Inventory,
    IdsItems_0 = StatsCodes.Inventory,
    Attack = StatsCodes.Attack,
    Defense = StatsCodes.Defense,
    Speed = StatsCodes.Speed,
    Vitality = StatsCodes.Vitality,
    Wisdom = StatsCodes.Wisdom,
    Dexterity = StatsCodes.Dexterity,
    Name_0 = StatsCodes.Name,
    GoldNum = StatsCodes.Silver,
    HealthBoost = StatsCodes.HPBoost,
    MaximumMPBoost = StatsCodes.MPBoost,
    AttackBoost = StatsCodes.AttackBonus,
    DefenseBoost = StatsCodes.DefenseBonus,
    SpeedBoost = StatsCodes.SpeedBonus,
    VitalityBoost = StatsCodes.VitalityBonus,
    WisdomBoost = StatsCodes.WisdomBonus,
    DexterityBoost = StatsCodes.DexterityBonus
}

internal static class StatsTypeExtensions
{
    /// <summary>
    /// Strings go on the wire as UTF with a 16-bit length.
    /// </summary>
    internal static bool IsUTF(this StatsType stat) => (int)stat == StatsCodes.Name;

    /// <summary>
    /// The inventory goes as a byte array with a ushort length, the format Item.Read reads.
    /// </summary>
    internal static bool IsByteArray(this StatsType stat) => (int)stat == StatsCodes.Inventory;
}
