/*
 * Message carrying one byte slot id, so slot numbers are limited to 0 through 255 on the wire.
 */
using UnityEngine;

namespace Networking
{
    class InvDrop : Message
    {
        internal byte SlotId { get; set; }

        internal override MessageID ID { get { return MessageID.INVDROP; } }
        internal override Message CreateInstance()
        {
            return new InvDrop();
        }
        protected override void Read(NReader rdr)
        {
            SlotId = rdr.ReadByte();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(SlotId);
        }
    }
}
