/*
 * Describes an enemy volley: owner id, bullet id, bullet index, starting angle, damage, number of
 * shots and the angle step between shots. Read and Write share one field order, and only these two
 * methods define the wire layout.
 */
namespace Networking
{
    class EnemyShoot : Message
    {
        internal long OwnerId { get; set; }
        internal byte BulletId { get; set; }
        internal int BulletIndex { get; set; }
        internal float Angle { get; set; }
        internal ushort Damage { get; set; }
        internal byte NumShots { get; set; }
        internal float AngleInc { get; set; }

        internal override MessageID ID { get { return MessageID.ENEMYSHOOT; } }
        internal override Message CreateInstance()
        {
            return new EnemyShoot();
        }
        protected override void Read(NReader rdr)
        {
            OwnerId = rdr.ReadInt64();
            BulletId = rdr.ReadByte();
            // BulletIndex is a full 32-bit int while BulletId is a single byte, so the two take
            // different widths on the wire.
            BulletIndex = rdr.ReadInt32();
            Angle = rdr.ReadSingle();
            Damage = rdr.ReadUInt16();
            NumShots = rdr.ReadByte();
            AngleInc = rdr.ReadSingle();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(OwnerId);
            wtr.Write(BulletId);
            wtr.Write(BulletIndex);
            wtr.Write(Angle);
            wtr.Write(Damage);
            wtr.Write(NumShots);
            wtr.Write(AngleInc);
        }
    }
}
