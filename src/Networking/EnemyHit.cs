/*
 * Reports an enemy hit by a bullet: a byte bullet id, then the 64-bit target id, with Read taking
 * the fields in the order Write emits them.
 */
namespace Networking
{
    class EnemyHit : Message
    {
        internal byte BulletId { get; set; }
        internal long TargetId { get; set; }

        internal override MessageID ID { get { return MessageID.ENEMYHIT; } }
        internal override Message CreateInstance()
        {
            return new EnemyHit();
        }
        protected override void Read(NReader rdr)
        {
            BulletId = rdr.ReadByte();
            TargetId = rdr.ReadInt64();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            wtr.Write(TargetId);
        }
    }
}
