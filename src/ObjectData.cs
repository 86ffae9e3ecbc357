/*
 * Serializable definitions for world objects: texture selection, per-stat lists, flags, lighting
 * and projectiles. PostInitialization, run after loading, resolves texture indexes into sprites
 * and parses the light color into LightColorProcessed.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectData
{
    public List<ObjectDescription> data;
}

[System.Serializable]
public class ObjectDescription
{
    public ushort ObjectType;
    public string Class;
    public string Name;

    [System.Serializable]
    public class TextureData
    {
        /// <summary>
        /// Allowed values of Type.
        /// </summary>
        internal const int TEXTURETYPE_FIRST = 0;
        internal const int TEXTURETYPE_ANIMATED = 1;
        internal const int TEXTURETYPE_RANDOM = 2;
        internal const int TEXTURETYPE_CYCLE = 3;
        internal const int TEXTURETYPE_RANDOMCYCLE = 4;

        public int Type;
        public int CycleSpeed;
        public string File;
        public List<int> Index = new List<int>();
        public string TopFile;
        public List<int> TopIndex = new List<int>();
    }

    public TextureData Texture;
    public List<int> PlayerHitPoint = new List<int>();
    public List<int> PlayerMagicPoint = new List<int>();
    public List<int> PlayerAttack = new List<int>();
    public List<int> PlayerDefense = new List<int>();
    public List<int> PlayerSpeed = new List<int>();
    public List<int> PlayerVitality = new List<int>();
    public List<int> PlayerWisdom = new List<int>();
    public List<int> PlayerDexterity = new List<int>();
    public List<string> SlotTypes = new List<string>();
    public bool Enemy;
    public bool God;
    public bool Quest;
    public bool Cube;
    public bool OccupySquare;
    public bool BlocksSight;
    public string LightColor;
    public int LightProb;
    public int LightIntensity;
    public List<JsonItem.CustomProjectile> Projectiles;
    public string DungeonName;

    //Processed
    [System.NonSerialized]
    internal List<Sprite> Textures;

    [System.NonSerialized]
    internal List<Sprite> TopTextures;
    [System.NonSerialized]
    internal Color LightColorProcessed;

    /// <summary>
    /// Requires Texture to be non-null; Textures and TopTextures are rebuilt on each call.
    /// </summary>
    internal void PostInitialization(EmbeddedData embedded)
    {
        Textures = new List<Sprite>();
        // A single index forces TEXTURETYPE_FIRST, so any other mode set in the data only applies
        // with two or more indexes.
        if (Texture.Index.Count == 1) Texture.Type = TextureData.TEXTURETYPE_FIRST;
        for (int i = 0; i < Texture.Index.Count; i++)
            Textures.Add(embedded.GetSprite(Texture.File, Texture.Index[i]));

        TopTextures = new List<Sprite>();
        // Top sprites come from TopFile; with an empty TopIndex, TopTextures stays empty.
        for (int i = 0; i < Texture.TopIndex.Count; i++)
            TopTextures.Add(embedded.GetSprite(Texture.TopFile, Texture.TopIndex[i]));

        // LightColor is stored without the '#', e.g. "FF8800" is parsed as "#FF8800"; an empty or
        // whitespace value skips parsing and leaves LightColorProcessed at its default of all
        // components zero, and a failed parse only logs.
        if (!Utils.IsNullOrWhiteSpace(LightColor) && !ColorUtility.TryParseHtmlString("#" + LightColor, out LightColorProcessed))
                Debug.LogError($"Error loading color {LightColor} in Object.cs. ObjectType: {ObjectType}");
    }
}
