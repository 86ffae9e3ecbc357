/*
 * Moves the wand between the weapon slot and a free backpack slot by clicking, and hovers a sword
 * to read its tooltip, all against the player's live inventory. Inventory indices 0 to 3 hold
 * equipment and the backpack starts at index 4, which is why a backpack index minus 4 names its
 * Inventory/ slot.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The inventory (T) and the equipment slots in the shared world, clicked as a player does.
/// </summary>
[Collection("World")]
public class InventoryTests
{
    private readonly World world;

    public InventoryTests(World world) => this.world = world;

    [Fact]
    public void AllowedMovesSendInvSwapAndAWeaponDoesNotGoIntoTheArmourSlot()
    {
        Player player = world.Player;
        JsonItem wand = player.Inventory[0].BaseItem;
        // For example, if indices 4 and 5 are taken, free is 6 and the slot is Inventory/2.
        int free = Enumerable.Range(4, InventoryDisplay.INVENTORY_SIZE).First(i => player.Inventory[i] == null);
        string slot = "Inventory/" + (free - 4);

        Game.Do("key T", "wait 1", "click WeaponSlot", "click " + slot);
        Assert.True(Game.Until(() => player.Inventory[0] == null && player.Inventory[free]?.BaseItem == wand));
        Assert.StartsWith("equipmentOutlines", Game.Find("WeaponSlot").GetComponent<Image>().sprite.name);

        // The garment slot refuses the wand, so it stays held and the inventory is unchanged.
        Game.Do("click " + slot, "click GarmentSlot", "wait 0.5");
        Assert.True(HeldItemHandler.HasItem());
        Assert.Equal(wand, player.Inventory[free].BaseItem);

        Game.Do("click WeaponSlot");
        Assert.True(Game.Until(() => player.Inventory[0]?.BaseItem == wand && player.Inventory[free] == null));
        Game.Do("key Escape", "wait 1");
        Assert.False(InventoryDisplay.Open);
        Assert.Equal(typeof(Map), InputHandler.Focus);
    }

    [Fact]
    public void TheTooltipOfAWeaponTheClassCannotUseSaysSo()
    {
        int index = Enumerable.Range(4, InventoryDisplay.INVENTORY_SIZE).First(i => world.Player.Inventory[i]?.BaseItem.Type == "Sword");
        Game.Do("key T", "wait 1");
        // Hovers the centre of the sword's slot in screen pixels, rounded to whole numbers for the
        // mouse command.
        UnityEngine.Rect rect = PlayerLoop.GetScreenRect((RectTransform)Game.Find("Inventory/" + (index - 4)).transform);
        Game.Do($"mouse {rect.center.x:0} {rect.center.y:0}", "wait 0.1");

        Assert.StartsWith("T1 ", Game.Text("Name"));
        Assert.Equal("Not Usable by Wizard", Game.Text("Usable"));
        Assert.Equal(GameColors.HIT, Game.Find("Divider").GetComponent<Image>().color);
        Game.Do("click InventoryExit", "wait 1");
        Assert.False(InventoryDisplay.Open);
    }
}
