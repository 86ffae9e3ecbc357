/*
 * Holds a color as four bytes, built from a packed 0xAARRGGBB value or read and written on the
 * wire as A, R, G, B, and converts implicitly to a Unity Color.
 */
using UnityEngine;

internal struct ARGB
{
    internal byte A;
    internal byte B;
    internal byte G;
    internal byte R;

    internal ARGB(uint argb)
    {
        // For 0xFF336699 this gives A 255, R 51, G 102 and B 153.
        A = (byte)((argb & 0xff000000) >> 24);
        R = (byte)((argb & 0x00ff0000) >> 16);
        G = (byte)((argb & 0x0000ff00) >> 8);
        B = (byte)(argb & 0x000000ff);
    }

    internal static ARGB Read(NReader rdr) => new ARGB
    {
        A = rdr.ReadByte(),
        R = rdr.ReadByte(),
        G = rdr.ReadByte(),
        B = rdr.ReadByte()
    };

    internal void Write(NWriter wtr)
    {
        wtr.Write(A);
        wtr.Write(R);
        wtr.Write(G);
        wtr.Write(B);
    }

    public static implicit operator Color(ARGB obj)
    {
        // Each channel is scaled to 0..1, so byte 255 becomes 1.0.
        return new Color(obj.R / 255f, obj.G / 255f, obj.B / 255f, obj.A / 255f);
    }
}
