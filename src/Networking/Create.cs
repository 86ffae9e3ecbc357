/*
 * Message holding one 16-bit class type; Read and Write each move just that value through the
 * NReader and NWriter supplied by the Message base.
 */
using UnityEngine;

namespace Networking
{
    class Create : Message
    {
        internal ushort ClassType { get; set; }

        internal override MessageID ID { get { return MessageID.CREATE; } }
        internal override Message CreateInstance()
        {
            return new Create();
        }
        protected override void Read(NReader rdr)
        {
            ClassType = rdr.ReadUInt16();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(ClassType);
        }
    }
}
