/*
 * Tracks one daily quest: its kind, a progress counter and an expiry time. A static table gives
 * each kind its text, icon object type and target count, and Complete compares the counter against
 * that target.
 */
using System;
using System.Collections.Generic;

internal sealed class DailyQuestState
{
    internal struct DailyQuestInfo
    {
        internal string Description;
        internal ushort IconObjType;
        internal ushort NeededForCompletion;
    }

    internal enum DailyQuests : byte
    {
        FINISH_10_DUNGEON,
        DRINK_3_POTION,
        COMPLETE_THE_SHATTERS,
        COMPLETE_YAMAS_CRYPT,
        DEFEAT_EVENTS,
        DEFEAT_ORYX
    }

    /// <summary>
    /// Holds one entry for each of the six quest kinds; NeededForCompletion is the Status value at
    /// which the quest counts as done.
    /// </summary>
    internal static readonly Dictionary<DailyQuests, DailyQuestInfo> DailyQuestDict = new Dictionary<DailyQuests, DailyQuestInfo>()
    {
        { DailyQuests.FINISH_10_DUNGEON, new DailyQuestInfo { 
             Description = "Finish 10 Dungeons", IconObjType = 0x0703, NeededForCompletion = 10 } },
        {DailyQuests.DRINK_3_POTION, new DailyQuestInfo { 
             Description = "Drink 3 Stat Potions", IconObjType = 0x13E6, NeededForCompletion = 3 } },
        { DailyQuests.COMPLETE_THE_SHATTERS, new DailyQuestInfo { 
             Description = "Complete the Shatters", IconObjType = 0x727E, NeededForCompletion = 1 } },
        { DailyQuests.COMPLETE_YAMAS_CRYPT, new DailyQuestInfo { 
             Description = "Complete the Yama's Crypt", IconObjType = 0x0F0C, NeededForCompletion = 1 } },
        { DailyQuests.DEFEAT_EVENTS, new DailyQuestInfo { 
             Description = "Deafeat 5 Realm Events", IconObjType = 0x0D54, NeededForCompletion = 5 } },
        { DailyQuests.DEFEAT_ORYX, new DailyQuestInfo { 
             Description = "Defeat Oryx the Mad God", IconObjType = 0x0932, NeededForCompletion = 1 } }
    };

    internal DailyQuests Type { get; private set; }
    internal ushort Status { get; set; }
    internal bool Complete
    {
        get
        {
            // Covers a type with no table entry, such as a byte cast to DailyQuests outside the
            // six defined values.
            if (!DailyQuestDict.ContainsKey(Type))
                return false;

            // For DRINK_3_POTION, Status 2 gives false and Status 3 or more gives true.
            return Status >= DailyQuestDict[Type].NeededForCompletion;
        }
        set
        {
            // Writes the target into Status, e.g. 10 for FINISH_10_DUNGEON; unlike the getter this
            // indexes the table directly, so a type with no entry throws KeyNotFoundException.
            Status = DailyQuestDict[Type].NeededForCompletion;
        }
    }
    internal DateTime ExpireTime { get; set; }

    internal DailyQuestState(DailyQuests type, ushort status, DateTime expireTime)
    {
        Type = type;
        Status = status;
        ExpireTime = expireTime;
    }
}
