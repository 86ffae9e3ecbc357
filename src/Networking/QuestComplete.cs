/*
 * Sends quest progress: a percentage byte, a text, and a list of quests. Only when that list is
 * non-empty does it also send a shared expiry time and a list of daily quests. Write filters both
 * lists to types known to their dictionaries and orders the regular quests. Read rebuilds the
 * quest objects from type bytes and status values.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Networking
{
    class QuestComplete : Message
    {
        internal byte PercentDone { get; set; }
        internal string Text { get; set; }
        internal QuestState[] Quests { get; set; }
        internal DailyQuestState[] DailyQuests { get; set; }

        internal override MessageID ID { get { return MessageID.QUEST_COMPLETE; } }
        internal override Message CreateInstance()
        {
            return new QuestComplete();
        }
        protected override void Read(NReader rdr)
        {
            PercentDone = rdr.ReadByte();
            Text = rdr.ReadUTF();

            byte questLen = rdr.ReadByte();
            // With no quests the body ends here, leaving Quests and DailyQuests null; Write
            // produces the same early end.
            if (questLen == 0)
                return;

            Quests = new QuestState[questLen];
            for (int i = 0; i < questLen; i++)
            {
                Quests[i] = new QuestState((QuestState.Quests)rdr.ReadByte(), rdr.ReadInt32());
            }

            // One expiry time is read and given to every daily quest.
            DateTime expire = DateTime.FromBinary(rdr.ReadInt64());
            DailyQuests = new DailyQuestState[rdr.ReadByte()];
            for (int i = 0; i < DailyQuests.Length; i++)
            {
                DailyQuests[i] = new DailyQuestState((DailyQuestState.DailyQuests)rdr.ReadByte(), rdr.ReadUInt16(), expire);
            }
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(PercentDone);
            wtr.WriteUTF(Text);
            if (Quests == null)
            {
                wtr.Write((byte)0);
                return;
            }

            // Drops quests whose type is not in QuestDict, puts completed ones first, then orders
            // the rest by ascending Status. For example, a completed A, a B with Status 2 and an
            // unknown C give A, B and a count of 2.
            var quests = Quests.Where(x => QuestState.QuestDict.ContainsKey(x.Type)).OrderBy(x => x.Complete ? -1 : x.Status);
            wtr.Write((byte)quests.Count());
            // If the filter removed every quest, the daily section is skipped, so Read's early
            // return still matches.
            if (!quests.Any())
                return;
            foreach (var quest in quests)
            {
                wtr.Write((byte)quest.Type);
                wtr.Write(quest.Status);
            }

            // Only the first daily quest's expiry is sent, so all daily quests share it on the
            // wire.
            wtr.Write(DailyQuests.FirstOrDefault().ExpireTime.ToBinary());
            var daily = DailyQuests.Where(x => DailyQuestState.DailyQuestDict.ContainsKey(x.Type));
            wtr.Write((byte)daily.Count());
            foreach (var quest in daily)
            {
                wtr.Write((byte)quest.Type);
                wtr.Write(quest.Status);
            }
        }
    }
}
