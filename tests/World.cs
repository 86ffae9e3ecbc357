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
}
