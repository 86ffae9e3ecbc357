/*
 * Encodes a damage event: target id, the set of condition effects, damage amount, killed flag,
 * bullet id, source object id and pierce flag. The effect flags do not travel as a 64-bit mask.
 * They are sent as a count byte followed by one byte per set bit index, and Read turns those back
 * into the mask.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Networking
{
    class Damage : Message
    {
        internal long TargetId { get; set; }
        internal ConditionEffects Effects { get; set; }
        internal ushort Dmg { get; set; }
        internal bool Killed { get; set; }
        internal byte BulletId { get; set; }
        internal long ObjectId { get; set; }
        internal bool Pierce { get; set; }

        internal override MessageID ID { get { return MessageID.DAMAGE; } }
        internal override Message CreateInstance()
        {
            return new Damage();
        }
        protected override void Read(NReader rdr)
        {
            TargetId = rdr.ReadInt64();
            // len is the number of effect indices that follow; zero leaves Effects empty.
            byte len = rdr.ReadByte();
            Effects = (ConditionEffects)0UL;
            for (int j = 0; j < len; j++)
            {
                // Each byte is a bit position; for example, indices 0 and 3 rebuild the mask 1 | 8
                // = 9.
                Effects |= (ConditionEffects)(1UL << rdr.ReadByte());
            }
            Dmg = rdr.ReadUInt16();
            Killed = rdr.ReadBoolean();
            BulletId = rdr.ReadByte();
            ObjectId = rdr.ReadInt64();
            Pierce = rdr.ReadBoolean();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(TargetId);
            List<byte> effectIndices = new List<byte>();
            // Scans all 64 bit positions and records each set one; a mask of 9 yields indices 0
            // and 3, which are written as count 2 followed by 0 and 3.
            for (byte i = 0; i < 64; i++)
                if (((ulong)Effects & (1UL << i)) != 0)
                    effectIndices.Add(i);
            wtr.Write((byte)effectIndices.Count);
            foreach (byte i in effectIndices)
                wtr.Write(i);
            wtr.Write(Dmg);
            wtr.Write(Killed);
            wtr.Write(BulletId);
            wtr.Write(ObjectId);
            wtr.Write(Pierce);
        }
    }
}
