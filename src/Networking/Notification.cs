/*
 * Notification for an object: a 64-bit object id, a UTF text and an ARGB color whose own Read and
 * Write define its bytes. All three appear in this order in both directions.
 */
namespace Networking
{
    class Notification : Message
    {
        internal long ObjectId { get; set; }
        internal string Text { get; set; }
        internal ARGB Color { get; set; }

        internal override MessageID ID { get { return MessageID.NOTIFICATION; } }
        internal override Message CreateInstance()
        {
            return new Notification();
        }
        protected override void Read(NReader rdr)
        {
            ObjectId = rdr.ReadInt64();
            Text = rdr.ReadUTF();
            Color = ARGB.Read(rdr);
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(ObjectId);
            wtr.WriteUTF(Text);
            Color.Write(wtr);
        }
    }
}
