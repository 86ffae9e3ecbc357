/*
 * Message carrying a single 64-bit container id, written and read as the whole body with no other
 * fields.
 */
namespace Networking
{
    class InvClaim : Message
    {
        internal long ContainerId { get; set; }

        internal override MessageID ID { get { return MessageID.INVCLAIM; } }
        internal override Message CreateInstance()
        {
            return new InvClaim();
        }
        protected override void Read(NReader rdr)
        {
            ContainerId = rdr.ReadInt64();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(ContainerId);
        }
    }
}
