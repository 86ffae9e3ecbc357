using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("World")]
public class MovementTests
{
    private readonly World world;

    public MovementTests(World world) => this.world = world;

    [Fact]
    public void OpenGroundLetsThePlayerThroughAndAWallStopsItWithTheMoveSent()
    {
        // From the spawn (12.5, 12.5) straight down over open ground into the Nexus's south wall
        // (tile row 0): the player's 0.25 box stops at y 1.25.
        Game.Do("key Z");
        float x = world.Player.RenderedPosition.X;
        float cameraOffset = CameraY() - world.Player.RenderedPosition.Y;
        Game.Do("key S 2");
        Assert.InRange(world.Player.RenderedPosition.Y, 1.2f, 1.3f);
        Assert.Equal(x, world.Player.RenderedPosition.X);
        Assert.Equal(cameraOffset, CameraY() - world.Player.RenderedPosition.Y, 2);
        Assert.True(Game.Until(() => Math.Abs(ServerY() - world.Player.RenderedPosition.Y) < 0.01f, 2));

        Game.Do("key W down");
        Game.Until(() => world.Player.RenderedPosition.Y >= 12.5f, 3);
        Game.Do("key W up");
        Assert.InRange(world.Player.RenderedPosition.Y, 12.4f, 12.8f);
    }

    private static float CameraY() => Game.Find("Main Camera").transform.position.y;

    private float ServerY()
    {
        lock (Server.Program.Sync)
            return Server.World.All[Server.World.NEXUS].Objects[world.Map.PlayerId].Y;
    }

    [Fact]
    public void ARotateKeyReleasedWhileTheInventoryIsOpenStopsTheRotation()
    {
        Game.Do("key Z", "key Q down", "wait 0.2", "key T", "key Q up", "key Escape", "wait 0.1");
        float rotation = Map.Rotation;
        Game.Do("wait 0.3");
        Assert.Equal(rotation, Map.Rotation);
        Game.Do("key Z");
    }

    /// <summary>
    /// Turned upside down, a wall higher on the map stands lower on the screen, so it is drawn in
    /// front of the wall below it in its column.
    /// </summary>
    [Fact]
    public void UpsideDownTheWallsOfAColumnSortByTheirHeight()
    {
        Game.Do("key Z", "key Q down");
        Game.Until(() => Map.Rotation >= 170 && Map.Rotation <= 190, 3);
        Game.Do("key Q up", "wait 0.1");
        int[] column = PlayerLoop.AllGameObjects
            .Where(go => go.layer == 10 && go.activeInHierarchy && go.GetComponent<SpriteRenderer>() != null)
            .GroupBy(go => go.transform.position.x).First(tops => tops.Count() > 1)
            .OrderBy(go => go.transform.position.y).Select(go => go.GetComponent<SpriteRenderer>().sortingOrder).ToArray();
        Game.Do("key Z");
        Assert.True(column[1] > column[0]);
    }
}
