/*
 * Carries an ally's shot as a fixed-layout message: a byte bullet id, a 64-bit owner id, a 16-bit
 * container type and a float angle, read and written in that same order.
 */
namespace Networking
{
    class AllyShoot : Message
    {
        internal byte BulletId { get; set; }
        internal long OwnerId { get; set; }
        internal ushort ContainerType { get; set; }
        internal float Angle { get; set; }

        internal override MessageID ID { get { return MessageID.ALLYSHOOT; } }
        internal override Message CreateInstance()
        {
            return new AllyShoot();
        }
        protected override void Read(NReader rdr)
        {
            // Read must take the fields in exactly the order Write emits them, or every later
            // field is misaligned.
            BulletId = rdr.ReadByte();
            OwnerId = rdr.ReadInt64();
            ContainerType = rdr.ReadUInt16();
            Angle = rdr.ReadSingle();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(BulletId);
            wtr.Write(OwnerId);
            wtr.Write(ContainerType);
            wtr.Write(Angle);
        }
    }
}
