using System;
using UnityEngine.Events;

// Events for interacting with some discord interaction
[Serializable] public class DiscordJoinEvent : UnityEvent<string> { }
/// <summary>
/// Serializable so listeners can be assigned in the Inspector.
/// </summary>
[Serializable] public class DiscordSpectateEvent : UnityEvent<string> { }
[Serializable] public class DiscordJoinRequestEvent : UnityEvent<DiscordRpc.DiscordUser> { }
