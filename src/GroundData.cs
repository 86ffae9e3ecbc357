/*
 * Serializable ground tile definitions; after loading, PostInitialization turns each TextureIndex
 * string into a TileBase loaded from Resources at "Tiles/Ground_" plus that string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

[System.Serializable]
public class GroundData
{
    public List<GroundDescription> data;
}

[System.Serializable]
public class GroundDescription
{
    public ushort ObjectType;
    public string Name;
    public List<string> TextureIndex;
    public bool NoWalk;
    public int Damage;
    public float PushX;
    public float PushY;
    public bool Liquid;
    public bool RandomOrientation;

    //Processed
    internal List<TileBase> Textures;
    public float Speed = 1;

    /// <summary>
    /// Must run before Textures is used, since Textures is null until then; Textures[i] matches
    /// TextureIndex[i], and a resource that is not found adds a null entry.
    /// </summary>
    internal void PostInitialization()
    {
        Textures = new List<TileBase>();
        for (int i = 0; i < TextureIndex.Count; i++)
            Textures.Add(Resources.Load<TileBase>("Tiles/Ground_"+TextureIndex[i]));
    }
}
