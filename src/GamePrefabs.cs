/*
 * Loads each named prefab from the Resources folder once, in the static constructor that runs on
 * first use of the class, and exposes them as static properties; GetObject looks one up by its
 * property name at runtime. A path with no asset leaves its property null rather than failing.
 */
using UnityEngine;

internal static class GamePrefabs
{
    public static GameObject HitParticle { get; set; }
    public static GameObject PlayerSpawnParticle { get; set; }
    public static GameObject MagicParticle { get; set; }
    public static GameObject ProjectileDeathParticle { get; set; }
    public static GameObject HpOutline { get; set; }
    public static GameObject OptionLine { get; set; }
    public static GameObject OptionSlider { get; set; }
    public static GameObject DamageText { get; set; }
    public static GameObject GameEntityCanvas { get; set; }
    public static GameObject GameEntityNameText { get; set; }
    public static GameObject ItemBackground { get; set; }
    public static GameObject BaseItem { get; set; }
    public static GameObject PortalParticle { get; set; }
    public static GameObject ReaperParticle { get; set; }

    /// <summary>
    /// Setters are public, so a property reassigned elsewhere replaces the loaded prefab for every
    /// later caller, GetObject included.
    /// </summary>
    static GamePrefabs()
    {
        HitParticle = Resources.Load<GameObject>("Prefabs/HitParticle");
        PlayerSpawnParticle = Resources.Load<GameObject>("Prefabs/PlayerSpawnParticle");
        MagicParticle = Resources.Load<GameObject>("Prefabs/MagicParticle");
        ProjectileDeathParticle = Resources.Load<GameObject>("Prefabs/ProjectileDeathParticle");
        HpOutline = Resources.Load<GameObject>("Prefabs/HpOutline");
        OptionLine = Resources.Load<GameObject>("Prefabs/OptionLine");
        OptionSlider = Resources.Load<GameObject>("Prefabs/OptionSlider");
        DamageText = Resources.Load<GameObject>("Prefabs/DamageText");
        GameEntityCanvas = Resources.Load<GameObject>("Prefabs/GameEntityCanvas");
        GameEntityNameText = Resources.Load<GameObject>("Prefabs/GameEntityNameText");
        ItemBackground = Resources.Load<GameObject>("Prefabs/ItemBackground");
        BaseItem = Resources.Load<GameObject>("Prefabs/BaseItem");
        PortalParticle = Resources.Load<GameObject>("Prefabs/PortalParticle");
        ReaperParticle = Resources.Load<GameObject>("Prefabs/ReaperParticle");
    }

    /// <summary>
    /// Resolves objectName against the public static properties by reflection, so it must match a
    /// property name exactly, case included, e.g. "DamageText"; an unknown name makes GetProperty
    /// return null and the GetValue call throw NullReferenceException.
    /// </summary>
    internal static GameObject GetObject(string objectName)
    {
        return (GameObject)typeof(GamePrefabs).GetProperty(objectName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).GetValue(null, null);
    }
}
