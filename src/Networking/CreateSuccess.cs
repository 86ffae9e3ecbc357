/*
 * Message reporting a successful create: a 64-bit object id followed by a 16-bit character id,
 * which Read and Write handle in that same order.
 */
using UnityEngine;

namespace Networking
{
    class CreateSuccess : Message
    {
        internal long ObjectID { get; set; }
        internal ushort CharacterID { get; set; }

        internal override MessageID ID { get { return MessageID.CREATE_SUCCESS; } }
        internal override Message CreateInstance()
        {
            return new CreateSuccess();
        }
        protected override void Read(NReader rdr)
        {
            ObjectID = rdr.ReadInt64();
            CharacterID = rdr.ReadUInt16();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(ObjectID);
            wtr.Write(CharacterID);
        }
    }
}
