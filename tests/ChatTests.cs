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
}
