/*
 * Walks the shared world's player to the Old Blacksmith and through his dialog with silver forced
 * low, then has the server send a JSON Failure and checks the error panel. Account silver is only
 * touched inside Program.Sync. The first test restores the silver and walks back in a finally
 * block, so the next test in the collection starts from the same place.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The Old Blacksmith's dialog and the error panel in the shared world, against the server stand-in.
/// </summary>
[Collection("World")]
public class DialogTests
{
    private readonly World world;

    public DialogTests(World world) => this.world = world;

    [Fact]
    public void ThePolishResultIsShownThroughTheConversionsAndTheTalkEndsAwayFromTheSmith()
    {
        float startX = world.Player.Position.X;
        float smithX = world.Entity("Old Blacksmith").Position.X;
        Server.Account account = Server.AccountServer.Accounts[world.Player.Name];
        int silver = account.Silver;
        // Five silver is too little for the polish, so the server answers Insufficient Funds and
        // the balance stays at 5.
        lock (Server.Program.Sync)
            account.Silver = 5;
        try
        {
            Game.Do("key A down");
            // Walks west until within 1.5 of the smith, which is close enough for the use button
            // to offer Talk.
            Game.Until(() => world.Player.Position.X < smithX + 1.5f);
            Game.Do("key A up", "wait 0.3");
            Assert.Equal("Talk", Game.Text("AllUseButtonText"));

            Game.Do("click AllUseButton", "wait 0.3");
            Assert.Equal("Old Blacksmith", Game.Text("DialogHeader"));
            Game.Do("click DialogButton");
            string answer = DialogResultConversions.OldBlacksmithConversion["Insufficient Funds"];
            Assert.True(Game.Until(() => Game.Find("DialogText")?.GetComponent<TMPro.TextMeshProUGUI>().text == answer));
            Assert.Equal(5, account.Silver);
        }
        finally
        {
            lock (Server.Program.Sync)
                account.Silver = silver;
            // This runs even when an assertion fails: it closes the dialog and walks back east to
            // the starting x.
            Game.Do("key Escape", "wait 0.5", "key D down");
            Game.Until(() => world.Player.Position.X >= startX - 0.1f);
            Game.Do("key D up", "wait 0.3");
        }
        Assert.Null(Game.Find("QuickDialog"));
        Assert.Equal(typeof(Map), InputHandler.Focus);

        // Away from the smith, the interact key opens no dialog.
        Game.Do("key " + OptionsHandler.GetKeyCode("interactKey"), "wait 0.3");
        Assert.Null(Game.Find("QuickDialog"));
    }

    [Fact]
    public void AFailureWithJsonShowsItsTitleColourAndText()
    {
        lock (Server.Program.Sync)
            Server.AccountServer.Accounts[world.Player.Name].Online.Send(new Networking.Failure
            {
                ErrorId = 8,
                ErrorDescription = "{\"title\":\"Account in use\",\"titleColor\":16732240,\"description\":\"Leave the game there first.\"}"
            });
        Assert.True(Game.Until(() => Game.Find("ErrorCanvas") != null));
        Assert.Equal("Account in use", Game.Text("ErrorTitle"));
        // 16732240 is 0xFF5050, so the title colour comes out as red FF, green 50 and blue 50 at
        // full alpha.
        Assert.Equal(new Color32(0xFF, 0x50, 0x50, 0xFF), (Color32)Game.Find("ErrorTitle").GetComponent<UnityEngine.UI.Text>().color);
        Assert.Equal("Leave the game there first.", Game.Text("ErrorText"));
        Game.Do("click ErrorClose");
        Assert.Null(Game.Find("ErrorCanvas"));
    }
}
