/// <summary>
/// BinaryWriter that writes multi-byte numbers big-endian and strings as UTF-8, with
/// null-terminated, 16-bit length-prefixed and 32-bit length-prefixed string forms.
/// </summary>
public class NWriter : System.IO.BinaryWriter
{
    public NWriter(System.IO.Stream s) : base(s, System.Text.Encoding.UTF8) { }
    /// <summary>
    /// HostToNetworkOrder swaps bytes on little-endian hosts, so short 0x1234 goes out as 0x12 then
    /// 0x34.
    /// </summary>
    public override void Write(short value) =>
                        base.Write(System.Net.IPAddress.HostToNetworkOrder(value));
    public override void Write(int value) =>
                        base.Write(System.Net.IPAddress.HostToNetworkOrder(value));
    public override void Write(long value) =>
                        base.Write(System.Net.IPAddress.HostToNetworkOrder(value));
    /// <summary>
    /// Casting through the signed type keeps the bit pattern, so ushort 65535 becomes short -1 and
    /// is written as 0xFF 0xFF.
    /// </summary>
    public override void Write(ushort value) =>
                        base.Write((ushort)System.Net.IPAddress.HostToNetworkOrder((short)value));
    public override void Write(uint value) =>
                        base.Write((uint)System.Net.IPAddress.HostToNetworkOrder((int)value));
    public override void Write(ulong value) =>
                        base.Write((ulong)System.Net.IPAddress.HostToNetworkOrder((long)value));
    public override void Write(float value)
    {
        var buff = System.BitConverter.GetBytes(value);
        // BitConverter gives host byte order; reversing it gives big-endian on a little-endian
        // host.
        System.Array.Reverse(buff);
        base.Write(buff);
    }
    public override void Write(double value)
    {
        var buff = System.BitConverter.GetBytes(value);
        System.Array.Reverse(buff);
        base.Write(buff);
    }
    public void WriteNullTerminatedString(string str)
    {
        Write(System.Text.Encoding.UTF8.GetBytes(str));
        Write((byte)0);
    }
    /* UTF only supports up to UInt16 Max length */
    public void WriteUTF(string str)
    {
        // A null string writes length 0, the same bytes as an empty string.
        if (str == null)
        {
            Write((short)0);
            return;
        }

        var bytes = System.Text.Encoding.UTF8.GetBytes(str);
        // The cast keeps the low 16 bits, so a 40000-byte string gets the prefix 0x9C 0x40, the
        // same bytes as unsigned 40000.
        Write((short)bytes.Length);
        Write(bytes);
    }
    public void Write32UTF(string str)
    {
        var bytes = System.Text.Encoding.UTF8.GetBytes(str);
        Write(bytes.Length);
        Write(bytes);
    }
}
