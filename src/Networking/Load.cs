/*
 * Message carrying one 16-bit character id; the entire body is written and read as a single
 * UInt16.
 */
namespace Networking
{
    class Load : Message
    {
        internal ushort CharacterId { get; set; }

        internal override MessageID ID { get { return MessageID.LOAD; } }
        internal override Message CreateInstance()
        {
            return new Load();
        }
        protected override void Read(NReader rdr)
        {
            CharacterId = rdr.ReadUInt16();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(CharacterId);
        }
    }
}
