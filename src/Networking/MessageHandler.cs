/*
 * Builds a lookup from message ID to a handler object found by reflection, and gives handlers a
 * typed base that casts the incoming message before handling it. Init must run before Handlers is
 * consulted.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Networking
{
    internal class MessageHandler
    {
        internal static Dictionary<Message.MessageID, IMessage> Handlers = new Dictionary<Message.MessageID, IMessage>();
        internal static void Init()
        {
            int count = 0;
            foreach (var i in typeof(Message).Assembly.GetTypes())
                if (typeof(IMessage).IsAssignableFrom(i) && !i.IsAbstract && !i.IsInterface)
                {
                    var handler = (IMessage)Activator.CreateInstance(i);
                    count++;
                    Handlers.Add(handler.ID, handler);
                }
            Debug.Log("Handlers: " + count);
        }
    }

    abstract class MessageHandlers<T> : IMessage where T : Message
    {
        public abstract Message.MessageID ID { get; }
        protected abstract void HandlePacket(T packet, GameManager manager);
        public void Handle(Message packet, GameManager manager)
        {
            // The cast throws InvalidCastException if the message is not a T, so a handler's ID
            // must match the message type it declares.
            HandlePacket((T)packet, manager);
        }
    }
}
