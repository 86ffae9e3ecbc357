/*
 * Forwards a result packet to the QuickDialog singleton, which handles it in OnResult.
 */
namespace Networking
{
    internal class ResultHandler : MessageHandlers<Result>
    {
        public override Message.MessageID ID => Message.MessageID.RESULT;

        protected override void HandlePacket(Result packet,
            GameManager manager)
        {
            QuickDialog.GetInstance.OnResult(packet);
        }
    }
}
