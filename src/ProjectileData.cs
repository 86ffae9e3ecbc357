/*
 * Holds projectile appearance data that serialization fills in; PostInitialization then turns it
 * into runtime sprites and a light color using the embedded sprite source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0649
[Serializable]
public class ProjectileData
{
    public List<ProjectileDescription> data;
}

[Serializable]
public class ProjectileDescription
{
    public string Name;

    // Texture
    internal List<Sprite> Textures;
    public int TextureType;
    public string TextureFile;
    public List<int> TextureIndex;
    public int TextureRotation;
    public int RotateSpeed;

    // Light
    public string LightColor;
    internal Color LightColorProcessed;
    public float LightIntensity;

    public string ParticleEffect;

    public bool Invisible;

    /// <summary>
    /// Call this after the serialized fields are set and before anything reads Textures or
    /// LightColorProcessed. It builds one sprite from TextureFile for each TextureIndex entry,
    /// keeping their order.
    /// </summary>
    internal void PostInitialization(EmbeddedData embedded)
    {
        Textures = new List<Sprite>();
        for (int i = 0; i < TextureIndex.Count; i++)
            Textures.Add(embedded.GetSprite(TextureFile, TextureIndex[i]));

        // If LightColor is empty or whitespace, LightColorProcessed keeps its default value.
        // Otherwise a "#" is added in front and the text is parsed as an HTML color, and a failed
        // parse is logged.
        if (!Utils.IsNullOrWhiteSpace(LightColor) && !ColorUtility.TryParseHtmlString("#" + LightColor, out LightColorProcessed))
            Debug.LogError("Error loading color " + LightColor + " in Projectile.cs. Projectile: " + Name);
    }
}
#pragma warning restore 0649
