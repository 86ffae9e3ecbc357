/*
 * Per-tick update: tick id, server time, two float rates, a player count and a list of object
 * stats. The list is length-prefixed with a UInt16, so it holds at most 65535 entries, and
 * ObjectStats serializes each entry.
 */
namespace Networking
{
    class NewTick : Message
    {
        internal int TickId { get; set; }
        internal long ServerTime { get; set; }
        internal float TPS { get; set; }
        internal float MSPT { get; set; }
        internal ushort PlayersInWorld { get; set; }
        internal ObjectStats[] UpdateStatuses { get; set; }

        internal override MessageID ID { get { return MessageID.NEWTICK; } }
        internal override Message CreateInstance()
        {
            return new NewTick();
        }
        protected override void Read(NReader rdr)
        {
            TickId = rdr.ReadInt32();
            ServerTime = rdr.ReadInt64();
            TPS = rdr.ReadSingle();
            MSPT = rdr.ReadSingle();
            PlayersInWorld = rdr.ReadUInt16();
            // Allocates the array from the count prefix; a count of zero gives an empty array
            // rather than null.
            UpdateStatuses = new ObjectStats[rdr.ReadUInt16()];
            for (int i = 0; i < UpdateStatuses.Length; i++)
            {
                UpdateStatuses[i] = ObjectStats.Read(rdr);
            }
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(TickId);
            wtr.Write(ServerTime);
            wtr.Write(TPS);
            wtr.Write(MSPT);
            wtr.Write(PlayersInWorld);
            // Write needs UpdateStatuses to be set; its length is cast to a UInt16 to match the
            // prefix that Read expects.
            wtr.Write((ushort)UpdateStatuses.Length);

            foreach (ObjectStats i in UpdateStatuses)
                i.Write(wtr);
        }
    }
}
