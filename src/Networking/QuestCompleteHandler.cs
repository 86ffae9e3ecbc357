/*
 * Passes a quest completion packet straight to the QuestPopup singleton, which handles it in
 * OnPacket.
 */
namespace Networking
{
    internal class QuestCompleteHandler : MessageHandlers<QuestComplete>
    {
        public override Message.MessageID ID => Message.MessageID.QUEST_COMPLETE;

        protected override void HandlePacket(QuestComplete packet,
            GameManager manager)
        {
            QuestPopup.GetInstance.OnPacket(packet);
        }
    }
}
