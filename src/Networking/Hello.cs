namespace Networking
{
    /// <summary>
    /// First message on a connection. Wire order is GUID, Password, GameId, BuildVersion, then the
    /// MapInfo bytes with an int32 length.
    /// </summary>
    class Hello : Message
    {
        internal string GUID { get; set; }
        internal string Password { get; set; }
        internal int GameId { get; set; }
        internal string BuildVersion { get; set; }
        internal byte[] MapInfo { get; set; }

        internal override MessageID ID { get { return MessageID.HELLO; } }
        internal override Message CreateInstance()
        {
            return new Hello();
        }
        protected override void Read(NReader rdr)
        {
            GUID = rdr.ReadUTF();
            Password = rdr.ReadUTF();
            GameId = rdr.ReadInt32();
            BuildVersion = rdr.ReadUTF();
            MapInfo = rdr.ReadBytes(rdr.ReadInt32());
        }
        protected override void Write(NWriter wtr)
        {
            wtr.WriteUTF(GUID);
            wtr.WriteUTF(Password);
            wtr.Write(GameId);
            wtr.WriteUTF(BuildVersion);
            wtr.Write(MapInfo.Length);
            wtr.Write(MapInfo);
        }
    }
}
