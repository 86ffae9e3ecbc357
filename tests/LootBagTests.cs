using System.Linq;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Nexus's own loot bag (12.5, 15.5) in the shared world: its panel and claiming it.
/// </summary>
[Collection("World")]
public class LootBagTests
{
    private readonly World world;

    public LootBagTests(World world) => this.world = world;

    private Container Bag() => world.Map.Entities.Values.OfType<Container>().FirstOrDefault(bag => bag.Position.X == 12.5f && bag.Position.Y == 15.5f);

    /// <summary>
    /// Walks up or down to the row, in short steps near it so no frame passes it by.
    /// </summary>
    private void WalkTo(float y)
    {
        for (int i = 0; i < 60 && System.Math.Abs(world.Player.RenderedPosition.Y - y) > 0.3f; i++)
            Game.Do((world.Player.RenderedPosition.Y < y ? "key W" : "key S") + (System.Math.Abs(world.Player.RenderedPosition.Y - y) > 1 ? " 0.1" : string.Empty));
    }

    [Fact]
    public void ThePanelTakesTheBagsItemsAndTheInteractKeyClaimsThem()
    {
        Assert.True(Game.Until(() => Bag()?.Inventory != null, 15));
        Container bag = Bag();
        WalkTo(15.5f);
        Assert.True(Game.Until(() => PartyManager.currentEnabled == "Container"));

        for (int i = 0; i < 8; i++)
        {
            Image item = Game.Find("ContainerDisplay/" + i).GetComponentsInChildren<Image>(true).Single(x => x.name == "BaseItem(Clone)");
            Assert.Equal(bag.Inventory[i] != null, item.gameObject.activeSelf);
            Assert.Equal(bag.Inventory[i]?.BaseItem.Textures[0], bag.Inventory[i] == null ? null : item.sprite);
        }

        Game.Do("key LeftShift");
        Assert.True(Game.Until(() => !world.Map.Entities.ContainsKey(bag.Id) && world.Player.Inventory.Any(item => item?.BaseItem.Name == "Short Bow")));

        WalkTo(12.5f);
        Assert.True(Game.Until(() => Bag() != null, 15));
    }
}
