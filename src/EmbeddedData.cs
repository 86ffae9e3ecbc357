/*
 * Builds the client's lookup tables for game data. Sprites are loaded from sheets in Resources and
 * indexed by sheet name plus index. The ground, object, projectile and item tables are filled from
 * JSON strings that must be placed in the static fields before construction. A missing string only
 * logs an error and leaves that table empty. Each description is post-initialized with this
 * instance as it is added, and GetSprite serves sprite lookups.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

internal class EmbeddedData
{
    readonly Dictionary<string, Sprite[]> SpriteSheets;
    readonly Dictionary<string, Sprite> Sprites;

    internal readonly Dictionary<string, ushort> id2type_tile;
    internal readonly Dictionary<ushort, GroundDescription> tiles;

    [System.Obsolete]
    internal readonly Dictionary<string, ushort> id2type_object;

    internal readonly Dictionary<string, ObjectDescription> objectsByName;

    [System.Obsolete]
    internal readonly Dictionary<ushort, ObjectDescription> objects;

    internal readonly Dictionary<string, ushort> id2type_item;
    internal readonly Dictionary<ushort, JsonItem> Items;

    internal readonly Dictionary<string, ProjectileDescription> Projectiles;

    /// <summary>
    /// Loaded from Materials/noLight again by every construction.
    /// </summary>
    internal static Material NoLightMaterial;

    /// <summary>
    /// Raw JSON read only by the constructor; changing it later has no effect on an instance that
    /// already exists.
    /// </summary>
    internal static string OBJECTJSON = null;
    internal static string GROUNDJSON = null;
    internal static string ITEMJSON = null;
    internal static string PROJECTILEJSON = null;

    internal EmbeddedData()
    {
        SpriteSheets = new Dictionary<string, Sprite[]>()
        {
            { "Players", Resources.LoadAll<Sprite>("Sprites/Players") },
            { "Walls", Resources.LoadAll<Sprite>("Sprites/Walls") },
            { "Objects", Resources.LoadAll<Sprite>("Sprites/Objects") },
            { "Items", Resources.LoadAll<Sprite>("Sprites/Items") },
            { "BlankEquipment", Resources.LoadAll<Sprite>("Sprites/equipmentOutlines") },
            { "Projectiles", Resources.LoadAll<Sprite>("Sprites/Projectiles") },
            { "Enemies", Resources.LoadAll<Sprite>("Sprites/Enemies")}
        };

        Sprites = new Dictionary<string, Sprite>();
        foreach (KeyValuePair<string, Sprite[]> spriteSheet in SpriteSheets)
        {
            for (int i = 0; i < spriteSheet.Value.Length; i++)
            {
                // Keys look like "Items 3": the sheet name, a space, then the sprite's position in
                // the sheet.
                Sprites.Add(spriteSheet.Key + " " + i, spriteSheet.Value[i]);
            }
        }

        NoLightMaterial = Resources.Load<Material>("Materials/noLight");

        id2type_tile = new Dictionary<string, ushort>();
        tiles = new Dictionary<ushort, GroundDescription>();
        if (GROUNDJSON != null)
        {
            AddGrounds(JsonConvert.DeserializeObject<GroundData>(GROUNDJSON).data);
        }
        else
        {
            Debug.LogError($"Cannot load ground data... File not received");
        }

        id2type_object = new Dictionary<string, ushort>();
        objects = new Dictionary<ushort, ObjectDescription>();
        objectsByName = new Dictionary<string, ObjectDescription>();
        if (OBJECTJSON != null)
        {
            // Objects are post-initialized while Projectiles and Items are still null, and
            // projectiles while Items is still null, so this order decides which tables each
            // description can see.
            AddObjects(JsonConvert.DeserializeObject<ObjectData>(OBJECTJSON).data);
        }
        else
        {    
            Debug.LogError($"Cannot load object data... File not received");
        }

        Projectiles = new Dictionary<string, ProjectileDescription>();
        if (PROJECTILEJSON != null)
        {
            AddProjectiles(JsonConvert.DeserializeObject<ProjectileData>(PROJECTILEJSON).data);
        }
        else
        {
            Debug.LogError($"Cannot load projectile data... File not received");
        }

        id2type_item = new Dictionary<string, ushort>();
        Items = new Dictionary<ushort, JsonItem>();
        if (ITEMJSON != null)
        {
            AddItems(JsonConvert.DeserializeObject<JsonItemData>(ITEMJSON).data);
        }
        else
        {
            Debug.LogError($"Cannot load item data... File not received");
        }
    }

    /// <summary>
    /// Ground type ids come from list position and override any id in the data, so reordering the
    /// list changes every id. A repeated name keeps the later entry in id2type_tile.
    /// </summary>
    void AddGrounds(List<GroundDescription> data)
    {
        for (ushort i = 0; i < data.Count; i++)
        {
            GroundDescription desc = data[i];
            desc.ObjectType = i;
            desc.PostInitialization();
            id2type_tile[desc.Name] = desc.ObjectType;
            tiles[desc.ObjectType] = desc;
        }
    }

    void AddObjects(List<ObjectDescription> data)
    {
        // Object type ids come from list order as well; objectsByName is keyed by name, so a later
        // duplicate replaces an earlier one.
        for (ushort i = 0; i < data.Count; i++)
        {
            ObjectDescription desc = data[i];
            desc.ObjectType = i;
            desc.PostInitialization(this);
            id2type_object[desc.Name] = desc.ObjectType;
            objectsByName[desc.Name] = desc;
            objects[desc.ObjectType] = desc;
        }
    }

    /// <summary>
    /// Unlike grounds and objects, items keep the ObjectType from their JSON; a repeated type or
    /// name replaces the earlier entry.
    /// </summary>
    void AddItems(IEnumerable<JsonItem> data)
    {
        foreach (JsonItem desc in data)
        {
            desc.PostInitialization(this);
            id2type_item[desc.Name] = desc.ObjectType;
            Items[desc.ObjectType] = desc;
        }
    }

    /// <summary>
    /// Keyed by name only, so a repeated name keeps the later description.
    /// </summary>
    void AddProjectiles(IEnumerable<ProjectileDescription> data)
    {
        foreach (ProjectileDescription desc in data)
        {
            desc.PostInitialization(this);
            Projectiles[desc.Name] = desc;
        }
    }

    /// <summary>
    /// Looks up by the same "name index" key built in the constructor; an unknown key logs an error
    /// and returns null.
    /// </summary>
    internal Sprite GetSprite(string file, int index)
    {
        if (Sprites.TryGetValue(file + " " + index, out var sprite))
        {
            return sprite;
        }

        Debug.LogError($"Program is trying to load sprite {file} {index}, but is not located in TextureData");
        return null;
    }
}
