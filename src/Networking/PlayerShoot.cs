/*
 * Player shot: a byte bullet id, a Position serialized by Position itself, then a float angle.
 * Because Position sits in the middle, its layout decides where Angle starts.
 */
namespace Networking
{
    class PlayerShoot : Message
    {
        internal byte BulletId { get; set; }
        internal Position Position { get; set; }
        internal float Angle { get; set; }

        internal override MessageID ID { get { return MessageID.PLAYERSHOOT; } }
        internal override Message CreateInstance()
        {
            return new PlayerShoot();
        }
        protected override void Read(NReader rdr)
        {
            BulletId = rdr.ReadByte();
            Position = Position.Read(rdr);
            Angle = rdr.ReadSingle();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            Position.Write(wtr);
            wtr.Write(Angle);
        }
    }
}
