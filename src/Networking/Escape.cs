/*
 * Message with no data fields; Write always sends the int 1 as its body, and Read consumes and
 * discards one int so the stream stays aligned.
 */
namespace Networking
{
    class Escape : Message
    {
        internal override MessageID ID { get { return MessageID.ESCAPE; } }
        internal override Message CreateInstance()
        {
            return new Escape();
        }
        protected override void Read(NReader rdr)
        {
            rdr.ReadInt32();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(1);
        }
    }
}
