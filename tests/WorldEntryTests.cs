/*
 * Checks, through the shared World fixture, that entering the game leaves a Wizard player, a map
 * with over 100 tiles and some walls, four named objects, a Discord presence in the Nexus, and
 * input focus on the map.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

[Collection("World")]
public class WorldEntryTests
{
    private readonly World world;

    public WorldEntryTests(World world) => this.world = world;

    [Fact]
    public void TheHandshakeBringsTheMapThePlayerAndTheServersObjects()
    {
        Assert.Equal("Wizard", world.Player.ObjectDesc.Name);
        Assert.True(world.Map.Tiles.Count > 100);
        Assert.NotEmpty(world.Map.Walls);
        foreach (string name in new[] { "Dungeon Portal", "Loot Bag", "Training Golem", "Old Blacksmith" })
            Assert.NotNull(world.Entity(name));
        Assert.Equal("Nexus", DiscordRpc.Current.details);
        Assert.Contains("Wizard", DiscordRpc.Current.state);
        Assert.Equal(Map.CurrentPlayers, DiscordRpc.Current.partySize);
        Assert.Equal(typeof(Map), InputHandler.Focus);
    }
}
