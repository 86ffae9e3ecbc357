/*
 * Reads and writes placed objects in a binary stream: an object type, a set of stats, then a
 * position. The stats are written as a count byte followed by id and value pairs, and each value
 * is a string or an int32 depending on IsUTF. Each Write must put fields in the same order its
 * Read takes them.
 */
using System.Collections.Generic;
using System.Linq;

#pragma warning disable 0649

internal struct StaticDef
{
	internal ushort ObjectType;
	internal StaticStats Stats;
	internal IntPosition Position;

	internal static StaticDef Read(NReader rdr)
	{
		return new StaticDef
		{
			ObjectType = (ushort)rdr.ReadInt16(),
			Stats = StaticStats.Read(rdr),
			Position = new IntPosition(rdr)
		};
	}

	internal void Write(NWriter wtr)
	{
		wtr.Write(ObjectType);
		Stats.Write(wtr);
		Position.Write(wtr);
	}
}

internal struct StaticStats
{
	internal KeyValuePair<StatsType, object>[] Stats;

	internal static StaticStats Read(NReader rdr)
	{
		StaticStats ret = new StaticStats
		{
			Stats = new KeyValuePair<StatsType, object>[rdr.ReadByte()]
		};
		for (int i = 0; i < ret.Stats.Length; i++)
		{
			StatsType id = (StatsType)rdr.ReadByte();
			if (id.IsUTF())
				ret.Stats[i] = new KeyValuePair<StatsType, object>(id, rdr.ReadUTF());
			else
				ret.Stats[i] = new KeyValuePair<StatsType, object>(id, rdr.ReadInt32());
		}
		return ret;
	}

	internal void Write(NWriter wtr)
	{
		// Null values are dropped before counting, so three stats with one null give a count byte
		// of 2. Because the count is cast to a byte, a count above 255 wraps around.
		var stats = Stats.Where(x => x.Value != null);

		wtr.Write((byte)stats.Count());
		foreach (var stat in stats)
		{
			wtr.Write((byte)stat.Key);
			if (stat.Key.IsUTF())
				wtr.WriteUTF(stat.Value.ToString());
			else
				wtr.Write((int)stat.Value);
		}
	}
}
#pragma warning restore 0649
