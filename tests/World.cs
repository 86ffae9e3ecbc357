using System;
using System.Linq;
using Xunit;

[CollectionDefinition("World")]
public class WorldCollection : ICollectionFixture<World>
{
}

/// <summary>
/// A process enters the game world once, as a player does: a new account creates a Wizard on the
/// title screen and the GameWorld scene connects to the server stand-in. The world tests share it.
/// </summary>
public class World
{
    internal Map Map => GameManager.GetInstance.Map;
    internal Player Player => Map.Player;

    public World()
    {
        Game.Title();
        Game.LogIn();
        Game.BuildWorld = true;
        Game.Do("click CreateCharacterButton0", "wait 1.2", "click WizardButton", "wait 1", "click Create");
        Assert.True(Game.Until(() => GameManager.GetInstance?.Map?.Player != null, 20));
        Game.Do("wait 2");
    }

    internal SimpleEntity Entity(string name) => Map.Entities.Values.FirstOrDefault(entity => entity.ObjectDesc.Name == name);

    /// <summary>
    /// Runs a test with a second player at (5.5, 5.5) in the player's world, an object of the
    /// Wizard class the server names after it, and takes it away afterwards.
    /// </summary>
    internal void WithSecondWizard(Action<Server.World, Server.WorldObject> test)
    {
        Server.World world = Server.AccountServer.Accounts[Player.Name].Online.World;
        Server.WorldObject wizard;
        lock (Server.Program.Sync)
            wizard = world.AddObject(new Server.WorldObject("Wizard", 5.5f, 5.5f));
        try
        {
            test(world, wizard);
        }
        finally
        {
            lock (Server.Program.Sync)
                world.RemoveObject(wizard);
        }
    }
}
