/*
 * Replays another character's shot on this client. It looks up the shooter among the map's
 * entities and the item by its container type, then fires the item's first projectile at the
 * packet's angle.
 */
using core.models;
using UnityEngine;

namespace Networking
{
    internal class AllyShootHandler : MessageHandlers<AllyShoot>
    {
        public override Message.MessageID ID => Message.MessageID.ALLYSHOOT;

        protected override void HandlePacket(AllyShoot packet,
            GameManager manager)
        {
            // If either lookup fails, the packet is dropped without error. A shooter that is not a
            // Character is ignored as well.
            if (!manager.Map.Entities.TryGetValue(packet.OwnerId,
                    out var e) ||
                !manager.GameData.Items.TryGetValue(packet.ContainerType,
                    out var item))
                return;

            if (e is Character character)
            {
                character.Shoot(packet.BulletId,
                    item.Projectiles[0],
                    packet.Angle);
            }
        }
    }
}
