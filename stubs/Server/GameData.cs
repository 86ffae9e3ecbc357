// Stand-in for the game's account/game server: the game data it serves and plays by.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using core.models;
using Newtonsoft.Json;

namespace Server
{
    /// <summary>
    /// The four JSON files in Data/, in the client's own formats. Object and ground types are list
    /// indices, as EmbeddedData numbers them; items carry their own ObjectType (0 is an empty slot).
    /// </summary>
    internal static class GameData
    {
        internal static List<ObjectDescription> Objects;
        internal static List<GroundDescription> Grounds;
        internal static Dictionary<ushort, JsonItem> Items;
        internal static List<ProjectileDescription> Projectiles;

        /// <summary>
        /// Element name in the account XML → the file compressed as Compressor does, hex-encoded.
        /// </summary>
        internal static readonly Dictionary<string, string> HexBlobs = new Dictionary<string, string>();

        /// <summary>
        /// Class stat lists are [start, gain per level, maximum]; StatsButtonHandler reads [2] as
        /// the maximum.
        /// </summary>
        internal const int START = 0, GAIN = 1, MAX = 2;

        internal static void Load(string folder)
        {
            string objects = Read(folder, "objects.json", "Objects");
            string ground = Read(folder, "ground.json", "Ground");
            string items = Read(folder, "items.json", "Items");
            string projectiles = Read(folder, "projectiles.json", "Projectiles");

            Objects = JsonConvert.DeserializeObject<ObjectData>(objects).data;
            for (int i = 0; i < Objects.Count; i++)
                Objects[i].ObjectType = (ushort)i;
            Grounds = JsonConvert.DeserializeObject<GroundData>(ground).data;
            for (int i = 0; i < Grounds.Count; i++)
                Grounds[i].ObjectType = (ushort)i;
            Items = JsonConvert.DeserializeObject<JsonItemData>(items).data.ToDictionary(x => x.ObjectType);
            Projectiles = JsonConvert.DeserializeObject<ProjectileData>(projectiles).data;
        }

        private static string Read(string folder, string file, string element)
        {
            string text = File.ReadAllText(Path.Combine(folder, file));
            // The client decodes the blobs as ASCII.
            HexBlobs[element] = Convert.ToHexString(Compressor.Compress(Encoding.ASCII.GetBytes(text)));
            return text;
        }

        internal static ushort ObjectType(string name) => Objects.First(x => x.Name == name).ObjectType;

        internal static ushort GroundType(string name) => Grounds.First(x => x.Name == name).ObjectType;

        internal static ushort ItemType(string name) => Items.Values.First(x => x.Name == name).ObjectType;

        internal static bool IsClass(ushort type) => type < Objects.Count && Objects[type].Class == "Player";

        /// <summary>
        /// The item type that fits the class's slot (e.g. its weapon), or 0 when none does.
        /// </summary>
        internal static ushort StarterItem(ObjectDescription cls, int slot) =>
            Items.Values.Where(x => x.Type == cls.SlotTypes[slot] && !x.Name.StartsWith("Dull ") && x.Tier == 0)
                .Select(x => x.ObjectType).FirstOrDefault();

        /// <summary>
        /// The same test as ItemUtils.AuditItem on the client: slots past SlotTypes take anything.
        /// </summary>
        internal static bool Fits(ObjectDescription owner, ushort item, int slot)
        {
            if (item == 0 || owner.SlotTypes == null || slot >= owner.SlotTypes.Count)
                return true;
            return owner.SlotTypes[slot] == "All" || owner.SlotTypes[slot] == Items[item].Type;
        }
    }
}
