/*
 * Routes a damage packet to the targeted entity, which applies it in OnDamage. Targets that are
 * missing or are not Characters are ignored.
 */
namespace Networking
{
    internal class DamageHandler : MessageHandlers<Damage>
    {
        public override Message.MessageID ID => Message.MessageID.DAMAGE;

        protected override void HandlePacket(Damage packet,
            GameManager manager)
        {
            if (manager.Map.Entities.TryGetValue(packet.TargetId,
                out var e))
            {
                if (e is Character character)
                {
                    character.OnDamage(packet);
                }
            }
        }
    }
}
