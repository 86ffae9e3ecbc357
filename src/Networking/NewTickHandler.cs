/*
 * Applies each server tick. It stores the tick timing figures and the world's player count,
 * informs Discord, optionally drives the global light, and passes each status update to its
 * entity.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

namespace Networking
{
    internal class NewTickHandler : MessageHandlers<NewTick>
    {
        internal static float MSPT;
        internal static float TPS;
        public override Message.MessageID ID => Message.MessageID.NEWTICK;

        protected override void HandlePacket(NewTick packet,
            GameManager manager)
        {
            MSPT = packet.MSPT;
            TPS = packet.TPS;
            Map.CurrentPlayers = packet.PlayersInWorld;
            DiscordController.GetInstance.OnNewTick(packet);
            if (PlayerPrefs.GetInt("lighting", 0) == 1)
            {
                // The intensity follows a sine of server time clamped to 0.15–0.6. Time 0 gives
                // 0.5, a sine peak gives 2.0 clamped to 0.6, and a trough gives -1.0 clamped to
                // 0.15.
                LightContainer.StaticBasePointLight.GetComponentInParent<Light2D>().intensity =
                    Mathf.Clamp(Mathf.Sin(packet.ServerTime / 10000f) * 1.5f + 0.5f, 0.15f, 0.6f);
            }
            foreach (var status in packet.UpdateStatuses)
            {
                // Without a local player, all remaining statuses are skipped.
                if (manager.Map.Player == null) return;
                
                if (manager.Map.Entities.TryGetValue(status.Id,
                    out var e))
                {
                    e.OnUpdate(status);
                }
            }
        }
    }
}
