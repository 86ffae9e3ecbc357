/*
 * Message carrying a single byte slot id; Read and Write move only that byte, so slot values range
 * from 0 to 255.
 */
using UnityEngine;

namespace Networking
{
    class InvVault : Message
    {
        internal byte SlotId { get; set; }

        internal override MessageID ID { get { return MessageID.INVVAULT; } }
        internal override Message CreateInstance()
        {
            return new InvVault();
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
