/// <summary>
/// Reads what NWriter writes: multi-byte integers, floats and doubles in network (big-endian) byte
/// order, and strings as UTF-8. ReadString stays
/// BinaryReader's own 7-bit length format.
/// </summary>
public class NReader : System.IO.BinaryReader
{
    public NReader(System.IO.Stream s) : base(s, System.Text.Encoding.UTF8) { }
    public override short ReadInt16() =>
                        System.Net.IPAddress.NetworkToHostOrder(base.ReadInt16());
    public override int ReadInt32() =>
                        System.Net.IPAddress.NetworkToHostOrder(base.ReadInt32());
    public override long ReadInt64() =>
                        System.Net.IPAddress.NetworkToHostOrder(base.ReadInt64());
    public override ushort ReadUInt16() =>
                        (ushort)System.Net.IPAddress.NetworkToHostOrder((short)base.ReadUInt16());
    public override uint ReadUInt32() =>
                        (uint)System.Net.IPAddress.NetworkToHostOrder((int)base.ReadUInt32());
    public override ulong ReadUInt64() =>
                        (ulong)System.Net.IPAddress.NetworkToHostOrder((long)base.ReadUInt64());
    public override float ReadSingle()
    {
        var buff = base.ReadBytes(4);
        System.Array.Reverse(buff);
        return System.BitConverter.ToSingle(buff, 0);
    }
    public override double ReadDouble()
    {
        var buff = base.ReadBytes(8);
        System.Array.Reverse(buff);
        return System.BitConverter.ToDouble(buff, 0);
    }
    public string ReadNullTerminatedString()
    {
        var bytes = new System.Collections.Generic.List<byte>();
        byte b;
        while ((b = ReadByte()) != 0)
            bytes.Add(b);
        return System.Text.Encoding.UTF8.GetString(bytes.ToArray());
    }
    /// <summary>
    /// The prefix counts UTF-8 bytes, as WriteUTF writes it.
    /// </summary>
    public string ReadUTF() =>
                        System.Text.Encoding.UTF8.GetString(ReadBytes(ReadInt16()));
    public string Read32UTF() =>
                        System.Text.Encoding.UTF8.GetString(ReadBytes(ReadInt32()));
}
