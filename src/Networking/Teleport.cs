/*
 * Message carrying only the 64-bit id of an object, written and read as the whole body.
 */
namespace Networking
{
    class Teleport : Message
    {
        internal long ObjectId { get; set; }

        internal override MessageID ID { get { return MessageID.TELEPORT; } }
        internal override Message CreateInstance()
        {
            return new Teleport();
        }
        protected override void Read(NReader rdr)
        {
            ObjectId = rdr.ReadInt64();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(ObjectId);
        }
    }
}
