/*
 * Forwards a GoTo packet to the entity with the matching object id, which handles it in OnGoTo.
 * Unknown ids are ignored.
 */
namespace Networking
{
    internal class GoToHandler : MessageHandlers<GoTo>
    {
        public override Message.MessageID ID => Message.MessageID.GOTO;

        protected override void HandlePacket(GoTo packet,
            GameManager manager)
        {
            if (manager.Map.Entities.TryGetValue(packet.ObjectId,
                out var e))
            {
                e.OnGoTo(packet);
            }
        }
    }
}
