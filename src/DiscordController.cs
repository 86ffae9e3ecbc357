using Networking;
using System;

/// <summary>
/// Keeps the rich presence shown in Discord: the world, the class played and the players in the
/// world. Created on first use, since the world's handlers call it before any scene script runs.
/// </summary>
internal class DiscordController
{
    private static DiscordController instance;
    internal static DiscordController GetInstance => instance ?? (instance = new DiscordController());

    private readonly long startTimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    private string worldName;
    private string className;
    private int playersInWorld;
    private int maxPlayers;

    private DiscordController()
    {
        DiscordRpc.Initialize("", new DiscordRpc.EventHandlers(), false, null);
    }

    internal void OnWorldConnect(string worldName)
    {
        this.worldName = worldName;
        UpdatePresence();
    }

    internal void OnPlayerAdded(ObjectDescription desc)
    {
        className = desc.Name;
        UpdatePresence();
    }

    internal void OnMapInfo(MapInfo packet)
    {
        worldName = packet.Name;
        maxPlayers = packet.MaxPlayers;
        UpdatePresence();
    }

    /// <summary>
    /// Ticks come several times a second, so the presence is only sent when the count changes.
    /// </summary>
    internal void OnNewTick(NewTick packet)
    {
        if (packet.PlayersInWorld == playersInWorld)
            return;
        playersInWorld = packet.PlayersInWorld;
        UpdatePresence();
    }

    private void UpdatePresence()
    {
        DiscordRpc.UpdatePresence(new DiscordRpc.RichPresence
        {
            details = worldName,
            state = className == null ? null : "Playing " + className,
            startTimestamp = startTimestamp,
            partySize = playersInWorld,
            partyMax = maxPlayers
        });
    }
}
