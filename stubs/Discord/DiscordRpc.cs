// Stand-in for the Discord RPC library: no Discord client runs here, so the presence that the game
// sends is printed to the console instead of being shown in Discord.
using System;

public class DiscordRpc
{
    public struct DiscordUser
    {
        public string userId;
        public string username;
        public string discriminator;
        public string avatar;
    }

    public struct EventHandlers
    {
    }

    public class RichPresence
    {
        public string state;
        public string details;
        public long startTimestamp;
        public int partySize;
        public int partyMax;
    }

    /// <summary>
    /// The last presence sent.
    /// </summary>
    public static RichPresence Current;

    public static void Initialize(string applicationId, EventHandlers handlers, bool autoRegister, string optionalSteamId)
    {
    }

    public static void UpdatePresence(RichPresence presence)
    {
        Current = presence;
        Console.WriteLine($"[Discord] {presence.details} | {presence.state} | {presence.partySize} of {presence.partyMax} players");
    }
}
