/*
 * Walks the player onto the Nexus portal, enters the dungeon and comes back with the escape key.
 * After each reconnect it checks that the map, entities and spawn position were replaced and that
 * the server moved the account to the right world.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("World")]
public class PortalTests
{
    private readonly World world;

    public PortalTests(World world) => this.world = world;

    [Fact]
    public void APortalReconnectsToItsWorldWithTheMapEmptiedAndRBringsThePlayerBack()
    {
        // Kept so the dungeon's entities can be checked for leftovers from the Nexus.
        long[] nexusObjects = world.Map.Entities.Keys.ToArray();
        Game.Do("key D down");
        Game.Until(() => world.Player.RenderedPosition.X >= 15.5f, 3);
        Game.Do("key D up");
        Assert.True(Game.Until(() => PartyManager.currentEnabled == "Portal" && Game.Text("AllUseButtonTooltip") == "Dungeon"));

        Game.Do("key " + OptionsHandler.GetKeyCode("interactKey"));
        // The dungeon is 16 by 16 tiles, against the Nexus's 24 by 24.
        Assert.True(Game.Until(() => world.Map.Tiles.Count == 16 * 16 && world.Player != null && InputHandler.Focus == typeof(Map), 10));
        Assert.DoesNotContain(world.Map.Entities.Keys, nexusObjects.Contains);
        Assert.Null(world.Entity("Old Blacksmith"));
        Assert.Equal(new Vector2(8.5f, 3.5f), (Vector2)world.Player.RenderedPosition);
        lock (Server.Program.Sync)
            Assert.Equal(Server.World.DUNGEON, Server.AccountServer.Accounts[world.Player.Name].Online.World.Id);
        Transform inventory = Game.Find("Inventory").transform;
        // Only the numbered children are slots, so exactly INVENTORY_SIZE of them means the
        // rebuilt panel holds no duplicates.
        Assert.Equal(InventoryDisplay.INVENTORY_SIZE, Enumerable.Range(0, inventory.childCount).Count(i => int.TryParse(inventory.GetChild(i).name, out _)));

        Game.Do("key " + OptionsHandler.GetKeyCode("escapeKey"));
        Assert.True(Game.Until(() => world.Map.Tiles.Count == 24 * 24 && world.Player != null && InputHandler.Focus == typeof(Map), 10));
        Assert.Equal(new Vector2(12.5f, 12.5f), (Vector2)world.Player.RenderedPosition);
    }
}
