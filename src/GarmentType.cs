#region ClassEquipabble Enumeration
/// <summary>
/// The values follow declaration order (Robe is 0, Leather 1, Armor 2). Inserting or reordering
/// members shifts every later value.
/// </summary>
internal enum GarmentType
{
    /// <summary>
    /// Robes, Shirt, Jacket, etc...
    /// </summary>
    Robe,

    Leather,

    Armor

}
#endregion

#region WeaponType Enumeration
/// <summary>
/// The values follow declaration order, starting with Bow at 0.
/// </summary>
internal enum WeaponType
{
    Bow,

    /// <summary>
    /// Any 2 handed staff
    /// </summary>
    Staff,
    /// <summary>
    /// Any 1 handed pointy thing (dagger,stick,knife, etc)
    /// </summary>
    Dagger,

    /// <summary>
    /// Sword
    /// </summary>
    Sword,

    /// <summary>
    /// Katana
    /// </summary>
    Katana,

    /// <summary>
    /// Any 1 handed wand
    /// </summary>
    Wand
}
#endregion
