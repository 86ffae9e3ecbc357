/*
 * Handles a reconnect by first loading the named destination through LoadingHandler and then
 * giving the map the new game id.
 */
using UnityEngine;

namespace Networking
{
    internal class ReconnectHandler : MessageHandlers<Reconnect>
    {
        public override Message.MessageID ID => Message.MessageID.RECONNECT;

        protected override void HandlePacket(Reconnect packet,
            GameManager manager)
        {
            LoadingHandler.Load(packet.Name, manager);
            manager.Map.OnReconnect(packet.GameId);
        }
    }
}
