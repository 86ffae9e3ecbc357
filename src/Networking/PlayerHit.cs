/*
 * Reports a player hit: a byte bullet id followed by a 64-bit object id, with Read mirroring
 * Write's order.
 */
namespace Networking
{
    class PlayerHit : Message
    {
        internal byte BulletId { get; set; }
        internal long ObjectId { get; set; }

        internal override MessageID ID { get { return MessageID.PLAYERHIT; } }
        internal override Message CreateInstance()
        {
            return new PlayerHit();
        }
        protected override void Read(NReader rdr)
        {
            BulletId = rdr.ReadByte();
            ObjectId = rdr.ReadInt64();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            wtr.Write(ObjectId);
        }
    }
}
