/*
 * Describes a map: size, name, seed, background, difficulty, teleport permission, music and three
 * 16-bit counters. Strings go through the UTF helpers of the reader and writer, and all other
 * fields are fixed-width.
 */
namespace Networking
{
    class MapInfo : Message
    {
        internal ushort Width { get; set; }
        internal ushort Height { get; set; }
        internal string Name { get; set; }
        internal sbyte Difficulty { get; set; }
        internal uint Seed { get; set; }
        internal byte Background { get; set; }
        internal bool AllowTeleport { get; set; }
        internal string Music { get; set; }
        internal ushort EventBoost { get; set; }
        internal ushort EnemyBoost { get; set; }
        internal ushort MaxPlayers { get; set; }

        internal override MessageID ID { get { return MessageID.MAPINFO; } }
        internal override Message CreateInstance()
        {
            return new MapInfo();
        }
        protected override void Read(NReader rdr)
        {
            Width = rdr.ReadUInt16();
            Height = rdr.ReadUInt16();
            Name = rdr.ReadUTF();
            // The wire order differs from the declaration order: Seed, Background and then
            // Difficulty follow Name, and Write mirrors this exact sequence.
            Seed = rdr.ReadUInt32();
            Background = rdr.ReadByte();
            // Difficulty is signed, so its byte carries values from -128 to 127.
            Difficulty = rdr.ReadSByte();
            AllowTeleport = rdr.ReadBoolean();
            Music = rdr.ReadUTF();
            EventBoost = rdr.ReadUInt16();
            EnemyBoost = rdr.ReadUInt16();
            MaxPlayers = rdr.ReadUInt16();
        }
        protected override void Write(NWriter wtr)
        {
            wtr.Write(Width);
            wtr.Write(Height);
            wtr.WriteUTF(Name);
            wtr.Write(Seed);
            wtr.Write(Background);
            wtr.Write(Difficulty);
            wtr.Write(AllowTeleport);
            wtr.WriteUTF(Music);
            wtr.Write(EventBoost);
            wtr.Write(EnemyBoost);
            wtr.Write(MaxPlayers);
        }
    }
}
