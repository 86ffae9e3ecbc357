/*
 * Clicks through the options panel to toggle HP bars and rebind the inventory key, checking both
 * the labels shown and the values stored in PlayerPrefs. Each change is undone before the test
 * ends, so later tests in the shared world see the usual settings.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The options panel in the shared world: OptionsHandler keeps its switches and key bindings in
/// PlayerPrefs, which last between runs.
/// </summary>
[Collection("World")]
public class OptionsTests
{
    private readonly World world;

    public OptionsTests(World world) => this.world = world;

    /// <summary>
    /// The value button of the option line with this label.
    /// </summary>
    private static GameObject Line(string label) =>
        Game.Find("OptionsContent").GetComponentsInChildren<Text>().First(x => x.text == label).GetComponentInChildren<Button>().gameObject;

    /// <summary>
    /// Reads the caption of that value button, such as Enabled or a key name.
    /// </summary>
    private static string Value(string label) => Line(label).GetComponentInChildren<Text>().text;

    [Fact]
    public void ASwitchAndAKeyBindingAreStoredAndReadBack()
    {
        Game.Do("key O", "click GeneralTab", "wait 1");
        Assert.Equal(typeof(OptionsHandler), InputHandler.Focus);
        Commands.Click(Line("HP Bars"));
        Assert.Equal("Enabled", Value("HP Bars"));
        Assert.Equal(1, PlayerPrefs.GetInt("drawHPBars"));
        Assert.True(Game.Until(() => world.Player.Canvas.transform.Cast<Transform>().Any(x => x.name == "HpOutline(Clone)" && x.gameObject.activeSelf)));
        Commands.Click(Line("HP Bars"));
        Assert.Equal("Disabled", Value("HP Bars"));

        Game.Do("click ControlsTab", "wait 1");
        Commands.Click(Line("Inventory"));
        Assert.Equal("Press Key...", Value("Inventory"));
        Game.Do("key I", "click GeneralTab", "wait 1", "click ControlsTab", "wait 1");
        Assert.Equal("I", Value("Inventory"));
        Assert.Equal(KeyCode.I, OptionsHandler.GetKeyCode("invToggleKey"));

        // Puts the inventory key back to T, which the inventory tests press.
        Commands.Click(Line("Inventory"));
        Game.Do("key T", "key Escape", "wait 1");
        Assert.Equal(KeyCode.T, OptionsHandler.GetKeyCode("invToggleKey"));
        Assert.Equal(0, PlayerPrefs.GetInt("drawHPBars"));
        Assert.Null(Game.Find("OptionsBackground"));
        Assert.Equal(typeof(Map), InputHandler.Focus);
    }
}
