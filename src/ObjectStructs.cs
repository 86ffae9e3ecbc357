/*
 * Wire formats for object data: ObjectDef is a ushort type followed by ObjectStats; ObjectStats is
 * a long id, a Position and a counted list of stats; ObjectSlot is a long object id and a byte
 * slot index. Each Read consumes fields in the same order its Write emits them.
 */
using System.Collections.Generic;
using System.Linq;

internal struct ObjectDef
{
    internal ushort ObjectType;
    internal ObjectStats Stats;

    internal static ObjectDef Read(NReader rdr) => new ObjectDef
    {
        ObjectType = rdr.ReadUInt16(),
        Stats = ObjectStats.Read(rdr)
    };

    internal void Write(NWriter wtr)
    {
        wtr.Write(ObjectType);
        Stats.Write(wtr);
    }
}

internal struct ObjectStats
{
    internal long Id;
    internal Position Pos;
    internal KeyValuePair<StatsType, object>[] Stats;

    internal static ObjectStats Read(NReader rdr)
    {
        var ret = new ObjectStats
        {
            Id = rdr.ReadInt64(),
            Pos = Position.Read(rdr),
            Stats = new KeyValuePair<StatsType, object>[rdr.ReadByte()]
        };
        for (var i = 0; i < ret.Stats.Length; i++)
        {
            var stat = (StatsType)rdr.ReadByte();
            // The stat type alone decides the value encoding, so reader and writer must agree on
            // IsUTF and IsByteArray for every type.
            if (stat.IsUTF())
                ret.Stats[i] = new KeyValuePair<StatsType, object>(stat, rdr.ReadUTF());
            else if (stat.IsByteArray())
                ret.Stats[i] = new KeyValuePair<StatsType, object>(stat, rdr.ReadBytes(rdr.ReadUInt16()));
            else
                ret.Stats[i] = new KeyValuePair<StatsType, object>(stat, rdr.ReadInt32());
        }
        return ret;
    }

    internal void Write(NWriter wtr)
    {
        wtr.Write(Id);
        Pos.Write(wtr);
        // Null values are dropped before counting, e.g. three stats with one null give a count of
        // 2 and two entries.
        var stats = Stats.Where(x => x.Value != null);
        wtr.Write((byte)stats.Count());
        foreach (var i in stats)
        {
            wtr.Write((byte)i.Key);
            if (i.Key.IsUTF())
                wtr.WriteUTF(i.Value.ToString());
            else if (i.Key.IsByteArray())
            {
                var arr = (byte[])i.Value;
                wtr.Write((ushort)arr.Length);
                wtr.Write(arr);
            }
            else
                wtr.Write((int)i.Value);
        }
    }
}

internal struct ObjectSlot
{
    internal long ObjectId;
    internal byte SlotId;

    internal static ObjectSlot Read(NReader rdr) => new ObjectSlot
    {
        ObjectId = rdr.ReadInt64(),
        SlotId = rdr.ReadByte()
    };

    internal void Write(NWriter wtr)
    {
        wtr.Write(ObjectId);
        wtr.Write(SlotId);
    }
}
