/*
 * Declares a message kind's ID and how it handles a packet.
 */
using System.Net.Sockets;

using Log = UnityEngine.Debug;

namespace Networking
{
    interface IMessage
    {
        Message.MessageID ID { get; }

        void Handle(Message packet, GameManager manager);
    }
}
