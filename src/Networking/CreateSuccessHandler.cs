/*
 * Records the server's confirmation of a new character: the character id goes to the camera script
 * and the object id becomes the map's player id.
 */
namespace Networking
{
    internal class CreateSuccessHandler : MessageHandlers<CreateSuccess>
    {
        public override Message.MessageID ID => Message.MessageID.CREATE_SUCCESS;

        protected override void HandlePacket(CreateSuccess packet,
            GameManager manager)
        {
            CameraScript.CharacterId = packet.CharacterID;
            manager.Map.SetPlayerId(packet.ObjectID);
        }
    }
}
