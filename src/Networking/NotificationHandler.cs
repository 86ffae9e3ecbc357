/*
 * Shows a notification on the character with the packet's object id, converting the packet's
 * colour to a Unity Color. Unknown ids and non-Character entities are ignored.
 */
using UnityEngine;

namespace Networking
{
    internal class NotificationHandler : MessageHandlers<Notification>
    {
        public override Message.MessageID ID => Message.MessageID.NOTIFICATION;

        protected override void HandlePacket(Notification packet,
            GameManager manager)
        {
            if (manager.Map.Entities.TryGetValue(packet.ObjectId, out var e) && e is Character c)
                c.ApplyNotification(packet.Text, (Color)packet.Color, false);
        }
    }
}
