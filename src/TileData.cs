/*
 * Reads and writes one tile as a ushort Tile followed by int32 X and int32 Y, in the same order
 * both ways.
 */
#pragma warning disable 0649
internal struct TileData
{
	internal ushort Tile;
	internal int    X;
	internal int    Y;

	internal static TileData Read(NReader rdr)
	{
		return new TileData
		{
			Tile = rdr.ReadUInt16(),
			X = rdr.ReadInt32(),
			Y = rdr.ReadInt32()
		};
	}

	internal void Write(NWriter wtr)
	{
		wtr.Write(Tile);
		wtr.Write(X);
		wtr.Write(Y);
	}
}
#pragma warning restore 0649
