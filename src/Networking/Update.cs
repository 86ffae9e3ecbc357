/*
 * Serializes a world update: changed tiles, added objects and statics, and removed objects and
 * statics. Read and Write use the same field order, with each list prefixed by a ushort count, so
 * the two methods must change together.
 */
using UnityEngine;
using Log = UnityEngine.Debug;

namespace Networking
{
    class Update : Message
    {
        internal TileData[] Tiles { get; set; }
        internal ObjectDef[] NewObjects { get; set; }
        internal long[] RemovedObjectIds { get; set; }
        internal ObjectDef[] NewStatics { get; set; }
        internal IntPosition[] RemovedStatics { get; set; }

        internal override Message.MessageID ID
        {
            get { return Message.MessageID.UPDATE; }
        }

        internal override Message CreateInstance()
        {
            return new Update();
        }

        protected override void Read(NReader rdr)
        {
            // Each count is a ushort, so a list holds at most 65535 entries, and a zero count
            // gives an empty array.
            Tiles = new TileData[rdr.ReadUInt16()];
            for (int i = 0; i < Tiles.Length; i++)
                Tiles[i] = TileData.Read(rdr);

            NewObjects = new ObjectDef[rdr.ReadUInt16()];
            for (int i = 0; i < NewObjects.Length; i++)
                NewObjects[i] = ObjectDef.Read(rdr);

            // Removed objects travel as bare 64-bit ids rather than full definitions.
            RemovedObjectIds = new long[rdr.ReadUInt16()];
            for (int i = 0; i < RemovedObjectIds.Length; i++)
                RemovedObjectIds[i] = rdr.ReadInt64();

            NewStatics = new ObjectDef[rdr.ReadUInt16()];
            for (int i = 0; i < NewStatics.Length; i++)
                NewStatics[i] = ObjectDef.Read(rdr);

            // Removed statics are identified by their tile position rather than by an id.
            RemovedStatics = new IntPosition[rdr.ReadUInt16()];
            for (int i = 0; i < RemovedStatics.Length; i++)
                RemovedStatics[i] = new IntPosition(rdr);
        }

        protected override void Write(NWriter wtr)
        {
            // Lengths are cast to ushort to match Read. All five arrays must be set before
            // writing, because a null one throws.
            wtr.Write((ushort)Tiles.Length);
            foreach (TileData i in Tiles)
                i.Write(wtr);
            wtr.Write((ushort)NewObjects.Length);
            foreach (ObjectDef i in NewObjects)
                i.Write(wtr);
            wtr.Write((ushort)RemovedObjectIds.Length);
            foreach (long i in RemovedObjectIds)
                wtr.Write(i);
            wtr.Write((ushort)NewStatics.Length);
            foreach(ObjectDef i in NewStatics)
                i.Write(wtr);
            wtr.Write((ushort)RemovedStatics.Length);
            foreach(IntPosition i in RemovedStatics)
                i.Write(wtr);
        }
    }
}
