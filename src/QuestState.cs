/*
 * Tracks progress toward one quest. A QuestState pairs a quest kind with a running Status count,
 * and QuestDict gives each kind its description, icon object type, experience reward and
 * completion threshold. Completion is not stored: it is worked out by comparing Status with that
 * threshold. Every QuestState shares the one static table, so a change to it affects all
 * instances.
 */
using System.Collections.Generic;

#pragma warning disable 0649
internal sealed class QuestState
{
    /// <summary>
    /// Quest identifiers backed by a byte and numbered from 0 in declaration order, so USE_ABILITY
    /// is 0 and REBIRTH is 27. Inserting or reordering members changes the value of every member
    /// after it.
    /// </summary>
    internal enum Quests : byte
    {
        USE_ABILITY,
        KILL_ENEMY,
        KILL_1000_ENEMY,
        KILL_100000_ENEMY,
        ENTER_REALM,
        ENTER_GODLAND,
        FINISH_DUNGEON,
        FIND_FAKE_WHITE,
        FIND_WHITE_BAG,
        DRINK_POTION,
        MAX_CHARACTER,
        JOIN_GUILD,
        REACH_LVL_20,
        REACH_LVL_50,
        LEVEL_ITEM,
        EVOLVE_ANCIENT,
        EVOLVE_DEMONIC,
        SEND_MESSAGE,
        COMPLETE_25_TROPHY,
        COMPLETE_50_TROPHY,
        COMPLETE_75_TROPHY,
        COMPLETE_100_TROPHY,
        COMPLETE_GAMBLE,
        COMPLETE_TRADE,
        REACH_1000_FAME,
        REACH_10000_FAME,
        DIE,
        REBIRTH
    }

    /// <summary>
    /// Fixed metadata for one quest kind. NeededForCompletion is the Status at which the quest
    /// counts as complete, for example 1000 for KILL_1000_ENEMY, or the level number for the
    /// REACH_LVL quests.
    /// </summary>
    internal struct QuestInfo
    {
        public string Description;
        public ushort IconObjType;
        public int ExpReward;
        public int NeededForCompletion;

    }
    /// <summary>
    /// Static table of quest metadata keyed by quest kind, built when the class is first used. Nine
    /// kinds have no entry, among them the trophy, fame, evolve and REBIRTH kinds, so any reader
    /// must handle absent keys. Entries do not follow enum order, and some share an icon object
    /// type, as ENTER_REALM and FINISH_DUNGEON do.
    /// </summary>
    internal static Dictionary<Quests, QuestInfo> QuestDict = new Dictionary<Quests, QuestInfo>()
    {
        {  Quests.USE_ABILITY, new QuestInfo()
            {
                Description = "Use Your Ability",
                IconObjType = 0x1AAA,
                ExpReward = 25,
                NeededForCompletion = 1
            }
        },
        {  Quests.KILL_ENEMY, new QuestInfo()
            {
                Description = "Kill an Enemy",
                IconObjType = 0x724,
                ExpReward = 25,
                NeededForCompletion = 1,
            }
        },
        {  Quests.KILL_1000_ENEMY, new QuestInfo()
            {
                Description = "Kill 1,000 Enemies",
                IconObjType = 0x725,
                ExpReward = 50,
                NeededForCompletion = 1000,
            }
        },
        {  Quests.KILL_100000_ENEMY, new QuestInfo()
            {
                Description = "Kill 100,000 Enemies",
                IconObjType = 0x726,
                ExpReward = 200,
                NeededForCompletion = 100000,

            }
        },
        {  Quests.ENTER_REALM, new QuestInfo()
            {
                Description = "Enter the Realm",
                IconObjType = 0x703,
                ExpReward = 25,
                NeededForCompletion = 1,
            }
        },
        {  Quests.ENTER_GODLAND, new QuestInfo()
            {
                Description = "Enter the Godlands",
                IconObjType = 0x653,
                ExpReward = 40,
                NeededForCompletion = 1,
            }
        },
        {  Quests.FINISH_DUNGEON, new QuestInfo()
            {
                Description = "Finish a Dungeon",
                IconObjType = 0x703,
                ExpReward = 35,
                NeededForCompletion = 1,
            }
        },
        {  Quests.FIND_FAKE_WHITE, new QuestInfo()
            {
                Description = "Find a \"White Bag\"",
                IconObjType = 0x50C,
                ExpReward = 20,
                NeededForCompletion = 1,
            }
        },
        {  Quests.FIND_WHITE_BAG, new QuestInfo()
            {
                Description = "Find a White Bag",
                IconObjType = 0x50C,
                ExpReward = 75,
                NeededForCompletion = 1,
            }
        },
        {  Quests.DRINK_POTION, new QuestInfo()
            {
                Description = "Drink a Stat Potion",
                IconObjType = 0x13E6,
                ExpReward = 50,
                NeededForCompletion = 1,
            }
        },
        {  Quests.MAX_CHARACTER, new QuestInfo()
            {
                Description = "Max Stats on a character",
                IconObjType = 0x30E,
                ExpReward = 100,
                NeededForCompletion = 8,
            }
        },
        {  Quests.JOIN_GUILD, new QuestInfo()
            {
                Description = "Join a Guild",
                IconObjType = 0x1DF,
                ExpReward = 40,
                NeededForCompletion = 1,
            }
        },
        {  Quests.SEND_MESSAGE, new QuestInfo()
            {
                Description = "Send a Chat Message",
                IconObjType = 0xF2A,
                ExpReward = 25,
                NeededForCompletion = 1,
            }
        },
        {  Quests.LEVEL_ITEM, new QuestInfo()
            {
                Description = "Level up an Item",
                IconObjType = 0xF2B,
                ExpReward = 40,
                NeededForCompletion = 1,
            }
        },
        {  Quests.DIE, new QuestInfo()
            {
                Description = "Die to an Enemy",
                IconObjType = 0x735,
                ExpReward = 30,
                NeededForCompletion = 1,
            }
        },
        {  Quests.REACH_LVL_20, new QuestInfo()
            {
                Description = "Reach Level 20",
                IconObjType = 0xF2B,
                ExpReward = 30,
                NeededForCompletion = 20,
            }
        },
        {  Quests.REACH_LVL_50, new QuestInfo()
            {
                Description = "Reach Level 50",
                IconObjType = 0xF2B,
                ExpReward = 50,
                NeededForCompletion = 50,
            }
        },
        {  Quests.COMPLETE_GAMBLE, new QuestInfo()
            {
                Description = "Gamble with Somebody",
                IconObjType = 0xF04,
                ExpReward = 25,
                NeededForCompletion = 1,
            }
        },
        {  Quests.COMPLETE_TRADE, new QuestInfo()
            {
                Description = "Trade with Somebody",
                IconObjType = 0xF04,
                ExpReward = 25,
                NeededForCompletion = 1,
            }
        },
    };
    /// <summary>
    /// Only the constructor sets this, so a quest state keeps the same kind for its whole life.
    /// </summary>
    internal Quests Type { get; private set; }
    /// <summary>
    /// The raw progress count. Any code can set it, nothing clamps it, and it can go past
    /// NeededForCompletion.
    /// </summary>
    internal int Status { get; set; }
    internal bool Complete
    {
        get
        {
            // A kind with no table entry never reports complete, whatever its Status.
            if (!QuestDict.ContainsKey(Type))
                return false;
            // For KILL_1000_ENEMY, a Status of 999 gives false and a Status of 1000 or more gives
            // true.
            return Status >= QuestDict[Type].NeededForCompletion;
        }
        set
        {
            // Sets Status to exactly the threshold. Unlike the getter, this reads QuestDict with
            // no key check, so a kind with no entry throws KeyNotFoundException.
            Status = QuestDict[Type].NeededForCompletion;
        }
    }

    /// <summary>
    /// Status is stored exactly as passed in, so Complete reflects a restored count at once.
    /// </summary>
    internal QuestState(Quests type, int status)
    {
        Type = type;
        Status = status;
    }
}
#pragma warning restore 0649
