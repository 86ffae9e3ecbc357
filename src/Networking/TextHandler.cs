/*
 * Appends chat messages to the in-game chat text and to the recent chat list, dropping messages
 * from blocked names. The two static UI references are looked up once, when the class is first
 * used, so those objects must exist by then. AddText can also be called directly to add a line.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

namespace Networking
{
    internal class TextHandler : MessageHandlers<Text>
    {
        public override Message.MessageID ID => Message.MessageID.TEXT;

        private static readonly RecentChatHandler recentChatHandler = GameObject.Find("RecentChats").GetComponent<RecentChatHandler>();
        private static readonly UnityEngine.UI.Text gameChatText = InputHandler.GameChat.GetComponentInChildren<UnityEngine.UI.Text>(true);

        protected override void HandlePacket(Text packet,
            GameManager manager)
        {
            if (ChatTooltipHandler.Blocked.Contains(packet.Name))
                return;
            AddText(packet);
        }

        internal static void AddText(Text packet)
        {
            recentChatHandler.OnNewChat(packet);
            StringBuilder builder = new StringBuilder(gameChatText.text);
            // The name prefix appears only for a non-blank name. Example: NameColor 0xFFFF00 gives
            // the prefix <color=#FFFF00>Name</color>: before the message.
            if (!Utils.IsNullOrWhiteSpace(packet.Name))
            {
                builder.Append($"<color=#{packet.NameColor:X6}>");
                builder.Append(packet.Name);
                builder.Append("</color>");
                builder.Append(": ");
            }
            builder.Append($"<color=#{packet.TextColor:X6}>");
            builder.Append(packet.Message);
            builder.Append("</color>");
            builder.Append("\n");
            gameChatText.text = builder.ToString();
        }
    }
}
