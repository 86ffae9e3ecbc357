/*
 * Maps character-select button names to a class's description, starting weapon type and garment
 * type, all held in one static read-only dictionary.
 */
using System.Collections.Generic;

internal class ClassData
{
    internal string Description;

    internal WeaponType Weapon;

    internal GarmentType Garment;

    /// <summary>
    /// Keys are the button names as strings; reading any other name through the indexer throws
    /// KeyNotFoundException, so TryGetValue suits unknown input.
    /// </summary>
    internal static readonly Dictionary<string, ClassData> CharacterDescriptions = new Dictionary<string, ClassData>
    {
        { "DeceiverButton", new ClassData("The Deceiver uses his skills to trick the enemy.",
            WeaponType.Dagger, GarmentType.Leather) },
        { "HunterButton", new ClassData("The Hunter has a long-range attack with the skills of a experienced mercenary.",
            WeaponType.Bow, GarmentType.Leather) },
        { "WizardButton", new ClassData("The Wizard deals damage from a long distance and uses magic to their advantage",
            WeaponType.Wand, GarmentType.Robe) },
        { "WarriorButton", new ClassData("The Warrior gets close and personal to enemies and uses their skills to demolish monsters",
            WeaponType.Sword, GarmentType.Armor) }
    };

    /// <summary>
    /// firstSlot is stored as Weapon and thirdSlot as Garment.
    /// </summary>
    internal ClassData(string description, WeaponType firstSlot, GarmentType thirdSlot)
    {
        Description = description;
        Weapon = firstSlot;
        Garment = thirdSlot;
    }
}
