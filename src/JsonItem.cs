/*
 * Serializable item definitions as loaded from data, with optional projectile descriptions and
 * stat boosts. PostInitialization turns the texture file and indexes into sprites once the
 * embedded assets are available.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class JsonItemData
{
    public List<JsonItem> data;
}

[System.Serializable]
public class JsonItem
{
    public ushort ObjectType;
    public string Name;
    public string TextureFile;
    public List<int> TextureIndex;
    public string Type;
    public int SetType;
    public string Description;
    public int Shots;
    public bool Usable;
    public int BagType;
    public int MpCost;
    public bool Consumable;
    public bool Potion;
    public float Cooldown;
    public int MpEndCost;

    [System.Serializable]
    public class CustomProjectile
    {
        public string Name;
        public int Damage;
        public int Speed;
        public int LifeTime;
        public bool Wavy;
        public bool Boomerang;
        public bool Parametric;
        public float Magnitude;
        public float Amplitude;
        public float Frequency;
        public float Orbit;
        public bool MultiHit;
        public bool ArmorPiercing;
        public int Size = 100;
    }

    public int Tier = -1;
    public float RateOfFire = 1;
    public float ArcGap = 11.25f;
    public List<CustomProjectile> Projectiles;
    public Dictionary<int, int> StatsBoost;

    /// <summary>
    /// Kept out of serialization; it is filled only by PostInitialization.
    /// </summary>
    [System.NonSerialized]
    internal List<Sprite> Textures;

    /// <summary>
    /// Builds one sprite per TextureIndex entry, in the same order and all from TextureFile, so
    /// Textures[i] matches TextureIndex[i]; each call replaces any earlier list.
    /// </summary>
    internal void PostInitialization(EmbeddedData embedded)
    {
        Textures = new List<Sprite>();
        for (int i = 0; i < TextureIndex.Count; i++)
            Textures.Add(embedded.GetSprite(TextureFile, TextureIndex[i]));
    }
}
