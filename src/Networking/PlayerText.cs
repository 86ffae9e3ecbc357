/*
 * Message carrying one UTF string as its entire body, written with WriteUTF and read back with
 * ReadUTF.
 */
namespace Networking
{
    class PlayerText : Message
    {
        internal string Text { get; set; }

        internal override MessageID ID { get { return MessageID.PLAYERTEXT; } }
        internal override Message CreateInstance()
        {
            return new PlayerText();
        }
        protected override void Read(NReader rdr)
        {
            Text = rdr.ReadUTF();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.WriteUTF(Text);
        }
    }
}
