/*
 * Runtime item instance pairing a JSON item definition with a soulbound flag, XP, level, name and
 * effect. Read decodes a byte array into an array of these, with null for empty slots.
 */
using System.IO;

internal class Item
{
    internal JsonItem BaseItem { get; set; }

    internal bool Soulbound { get; set; }
    internal ushort XP { get; set; }
    internal byte Level { get; set; }
    internal string Name { get; set; }

    internal ItemEffect Effect { get; set; }

    internal bool Equals(Item other)
    {
        // Compares the base object type and every instance field, not references.
        return BaseItem.ObjectType == other.BaseItem.ObjectType &&
            Soulbound == other.Soulbound && XP == other.XP &&
            Level == other.Level && Name == other.Name &&
            Effect == other.Effect;
    }

    public static Item[] Read(object data, EmbeddedData gameData)
    {
        var rdr = new NReader(new MemoryStream((byte[])data));

        // The first byte sets the array length; slots not reached before the stream ends stay
        // null.
        var ret = new Item[rdr.ReadByte()];
        var i = -1;
        while (rdr.BaseStream.Position != rdr.BaseStream.Length)
        {
            i++;
            var objectType = rdr.ReadUInt16();
            // An object type of 0 marks an empty slot with no further bytes, e.g. count 2 followed
            // by two zero ushorts gives [null, null].
            if (objectType == 0)
            {
                ret[i] = null;
                continue;
            }

            // Object initializers run in written order, so the bytes after the type are read as
            // bool, ushort, byte, string, then byte.
            ret[i] = new Item
            {
                BaseItem = gameData.Items[objectType],
                Soulbound = rdr.ReadBoolean(),
                XP = rdr.ReadUInt16(),
                Level = rdr.ReadByte(),
                Name = rdr.ReadString(),
                Effect = (ItemEffect)rdr.ReadByte()
            };
        }

        rdr.Dispose();

        return ret;
    }

    internal enum DbSlot
    {
        ObjectType,
        Soulbound,
        XP,
        Level,
        Name,
        Tier,
        Effect,
        UUID
    }

    internal enum ItemEffect : byte
    {
        Bloodlust,
        Saving_Grace,
        Famous,
        Lucky,
        Good_Apple,
        Hungering_Spear,
        Enlightened_Knowledge,
        Warriors_Confidence
    }
}
