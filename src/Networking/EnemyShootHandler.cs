/*
 * Replays an enemy volley. The shooter's object description supplies the projectile at the
 * packet's bullet index, and the packet's damage is set on that projectile before the shots are
 * fired.
 */
using System;
using core.models;
using Networking;
using static JsonItem;

namespace Networking
{
    internal class EnemyShootHandler : MessageHandlers<EnemyShoot>
    {
        public override Message.MessageID ID => Message.MessageID.ENEMYSHOOT;

        protected override void HandlePacket(EnemyShoot packet,
            GameManager manager)
        {
            if (!manager.Map.Entities.TryGetValue(packet.OwnerId,
                        out var e) ||
                    e.ObjectDesc.Projectiles.Count <= packet.BulletIndex ||
                    !(e is Character character))
                return;

            var proj = e.ObjectDesc.Projectiles[packet.BulletIndex];
            proj.Damage = packet.Damage;
            // Example: BulletId 10, Angle 1.0, AngleInc 0.2 and three shots give ids 10, 11 and 12
            // at angles 1.0, 1.2 and 1.4. The byte cast wraps ids past 255 to 0.
            for (var i = 0; i < packet.NumShots; i++)
                character.Shoot(
                    (byte) (packet.BulletId + i),
                    proj,
                    packet.Angle + packet.AngleInc*i);
        }
    }
}
