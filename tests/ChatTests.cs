using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TMPro;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Chat in the shared world: InputHandler sends the line, the server stand-in sends it back as Text
/// to the players in the world, and TextHandler shows it in recent chat and the chat log.
/// </summary>
[Collection("World")]
public class ChatTests
{
    private readonly World world;

    public ChatTests(World world) => this.world = world;

    [Fact]
    public void ASentLineComesBackInRecentChatAndTheLog()
    {
        Game.Do("key Return");
        Assert.NotNull(Game.Find("ChatInput"));
        Assert.Equal(typeof(RecentChatHandler), InputHandler.Focus);

        Game.Do("type ChatInput hello world", "key Return");
        Assert.Equal(typeof(Map), InputHandler.Focus);
        Assert.Null(Game.Find("ChatInput"));
        string line = $"<color=#FFD700>{world.Player.Name}</color>: <color=#FFFFFF>hello world</color>\n";
        Assert.True(Game.Until(() => Game.Find("RecentChats/0").GetComponent<TextMeshProUGUI>().text == line));
        Assert.EndsWith(line, InputHandler.GameChat.GetComponentInChildren<Text>(true).text);
    }

    [Fact]
    public void ABlockedPlayersLinesNoLongerReachRecentChatOrTheLog() => world.WithSecondWizard((nexus, other) =>
    {
        void Say(string message)
        {
            lock (Server.Program.Sync)
                nexus.Broadcast(new Networking.Text { Name = "Wizard", ObjectId = other.Id, NameColor = 0xFFD700, TextColor = 0xFFFFFF, Message = message });
        }
        string Log() => InputHandler.GameChat.GetComponentInChildren<Text>(true).text;
        Say("first");
        Assert.True(Game.Until(() => Game.Find("RecentChats/0").GetComponent<TextMeshProUGUI>().text.Contains("first")));
        Game.Do("key LeftControl down", "click RecentChats/0", "key LeftControl up", "click BlockButton");
        Assert.True(Game.Until(() => Log().Contains("Wizard has been blocked")));

        // Sent before the player's own line, so it has been handled once that one is shown.
        Say("second");
        Game.Do("key Return", "type ChatInput mine", "key Return");
        Assert.True(Game.Until(() => Log().Contains("mine")));
        Assert.DoesNotContain("second", Log());
        Assert.DoesNotContain(Enumerable.Range(0, 5), i => Game.Find("RecentChats/" + i).GetComponent<TextMeshProUGUI>().text.Contains("second"));
    });

    [Fact]
    public void ColoursWithALeadingZeroKeepSixDigits()
    {
        Server.World nexus = Server.AccountServer.Accounts[world.Player.Name].Online.World;
        lock (Server.Program.Sync)
            nexus.Broadcast(new Networking.Text { Name = "Guide", NameColor = 0x0000FF, TextColor = 0x00FF00, Message = "green" });

        string line = "<color=#0000FF>Guide</color>: <color=#00FF00>green</color>\n";
        Assert.True(Game.Until(() => Game.Find("RecentChats/0").GetComponent<TextMeshProUGUI>().text == line));
        Assert.EndsWith(line, InputHandler.GameChat.GetComponentInChildren<Text>(true).text);
    }

    /// <summary>
    /// A second connection, to a listener of the test's own on another loopback address, sends a
    /// line whose three header bytes arrive in two reads.
    /// </summary>
    [Fact]
    public void ALineWhoseHeaderArrivesInTwoReadsStillReachesTheChat()
    {
        var listener = new TcpListener(IPAddress.Parse("127.0.2.60"), 2060);
        listener.Start();
        string ip = CameraScript.IP;
        CameraScript.IP = "127.0.2.60";
        var network = new Networking.NetworkHandler(GameManager.GetInstance);
        CameraScript.IP = ip;
        network.BeginHandling();
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            byte[] frame = new byte[256];
            int length = new Networking.Text { Name = "", TextColor = 0xFFFFFF, Message = "split" }.Write(frame);
            peer.GetStream().Write(frame, 0, 2);
            Thread.Sleep(300);
            peer.GetStream().Write(frame, 2, length - 2);
            Assert.True(Game.Until(() => Game.Find("RecentChats/0").GetComponent<TextMeshProUGUI>().text.Contains("split")));
        }
        network.Dispose();
        listener.Stop();
    }
}
