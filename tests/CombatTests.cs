using System.Linq;
using UnityEngine;
using Xunit;

[Collection("World")]
public class CombatTests
{
    private readonly World world;

    public CombatTests(World world) => this.world = world;

    [Fact]
    public void AShotThatHitsTheGolemIsSentAndReportedAsAHit()
    {
        Assert.True(Game.Until(() => world.Entity("Training Golem") != null, 10));
        SimpleEntity golem = world.Entity("Training Golem");
        int hp = ServerHp(golem.Id);

        // The mouse follows the golem as it walks its circle; the wand fires while the button is held.
        Game.Do("down");
        bool shot = false;
        bool hit = Game.Until(() =>
        {
            Vector3 at = Camera.main.WorldToScreenPoint(golem.RenderedPosition);
            PlayerLoop.SetMousePosition(at.x, at.y);
            shot |= world.Map.Projectiles.Values.Any(projectile => projectile.owner == world.Player);
            return ServerHp(golem.Id) < hp;
        }, 8);
        Game.Do("up");
        Assert.True(shot);
        Assert.True(hit);
        Assert.True(Game.Until(() => golem.Canvas.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Any(text => text.text.StartsWith("-"))));
        Game.Do("wait 1");
    }

    private static int ServerHp(long id)
    {
        lock (Server.Program.Sync)
            return Server.World.All[Server.World.NEXUS].Objects.TryGetValue(id, out Server.WorldObject golem) ? golem.HP : 0;
    }
}
