using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

/// <summary>
/// The map editor, opened from the character list, drawing on its three layers and saving.
/// </summary>
public class EditorTests
{
    public EditorTests() => Game.Title();

    [Fact]
    public void SaveThenLoadBringsBackTheSameCells()
    {
        string dataPath = Application.dataPath;
        string folder = Path.Combine(Path.GetTempPath(), "editor-" + Guid.NewGuid().ToString("N"));
        // No Backups folder yet: the save that first moves a file there makes it.
        Directory.CreateDirectory(Path.Combine(folder, "Resources", "Maps"));
        Application.dataPath = folder;
        try
        {
            Game.LogIn();
            // Screen x 400 and 454 are neighbouring cells of one row.
            Game.Do("click EditorButton", "wait 0.5",
                "click TileContent/2", "mouse 400 400", "down", "mouse 454 400", "up",
                "click ModeButton", "click ObjectContent/Flower Pot", "mouse 400 400", "down", "up",
                "click ModeButton", "click RegionContent/Spawn", "mouse 454 400", "down", "up",
                "click SaveButton", "click SaveButton",
                "click ModeButton", "click DrawButton", "mouse 400 400", "down", "up", "click LoadButton");

            Assert.True(File.Exists(Path.Combine(folder, "Resources", "Maps", "Current.json")));
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "Resources", "Maps", "Backups")));
            Tilemap[] maps = Game.Find("Grid").GetComponentsInChildren<Tilemap>(true);
            string Cell(string map, int x) => maps.Single(m => m.name == map).GetTile(new Vector3Int(x, 0, 0))?.name;
            Assert.Equal(new[] { "2", "2", null }, new[] { 0, 1, 2 }.Select(x => Cell("GroundTilemap", x)));
            Assert.Equal(new[] { "Flower Pot", null }, new[] { 0, 1 }.Select(x => Cell("ObjectTilemap", x)));
            Assert.Equal(new[] { null, "Spawn" }, new[] { 0, 1 }.Select(x => Cell("RegionTilemap", x)));
        }
        finally
        {
            Application.dataPath = dataPath;
            Directory.Delete(folder, true);
        }
    }
}
