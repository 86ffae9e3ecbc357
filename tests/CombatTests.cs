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

    /// <summary>
    /// A wavy shot, which the game data lacks, fired east from the player: its path wobbles by at
    /// most pi/64 off its line.
    /// </summary>
    [Fact]
    public void AWavyShotKeepsCloseToItsLine()
    {
        var start = new Position(world.Player.RenderedPosition.X, world.Player.RenderedPosition.Y);
        world.Player.Shoot(250, new JsonItem.CustomProjectile { Name = "Magic Bolt", Speed = 20, LifeTime = 600, Wavy = true, Size = 100 }, 0f, start);
        float drift = 0;
        Game.Until(() =>
        {
            GameObject shot = Game.Find("projectile_" + world.Player.Id + "_250");
            if (shot != null)
                drift = System.Math.Max(drift, System.Math.Abs(shot.transform.position.y - start.Y) - 0.05f * System.Math.Abs(shot.transform.position.x - start.X));
            return shot == null;
        }, 2);
        Assert.InRange(drift, 0, 0.001f);
    }

    /// <summary>
    /// A multi-hit golem shot that rests on a second player: the hit tint fades 0.25 s after the
    /// one hit.
    /// </summary>
    [Fact]
    public void AMultiHitShotHitsAPlayerOnce() => world.WithSecondWizard((_, other) =>
    {
        Assert.True(Game.Until(() => world.Map.Entities.ContainsKey(other.Id)));
        var golem = (Character)world.Entity("Training Golem");
        golem.Shoot(251, new JsonItem.CustomProjectile { Name = "Golem Rock", Speed = 0, LifeTime = 1000, MultiHit = true, Size = 100 }, 0f, new Position(5.5f, 5.5f));
        Game.Do("wait 0.1");
        Assert.Equal(GameColors.HIT, world.Map.Entities[other.Id].SpriteChild.color);
        Game.Do("wait 0.5");
        Assert.Equal(Color.white, world.Map.Entities[other.Id].SpriteChild.color);
    });
}
