/*
 * Answers map info by asking the server for a character. It sends Create with the chosen class
 * when a new character is pending, otherwise Load with the stored character id. It then stores the
 * player cap and passes the packet to the Discord controller.
 */
using UnityEngine;

namespace Networking
{
    internal class MapInfoHandler : MessageHandlers<MapInfo>
    {
        public override Message.MessageID ID => Message.MessageID.MAPINFO;

        protected override void HandlePacket(MapInfo packet,
            GameManager manager)
        {
            if (CameraScript.newCharacter)
            {
                CameraScript.CurrentNetwork.SendMessage(new Create
                {
                    ClassType = CameraScript.CharacterId
                });
                CameraScript.newCharacter = false;
            }
            else
            {
                CameraScript.CurrentNetwork.SendMessage(new Load
                {
                    CharacterId = CameraScript.CharacterId
                });
            }
            Map.MaxPlayers = packet.MaxPlayers;
            DiscordController.GetInstance.OnMapInfo(packet);
        }
    }
}
