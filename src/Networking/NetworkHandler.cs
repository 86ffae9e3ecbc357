using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Networking
{
    internal class NetworkHandler : IDisposable
    {
        internal const ushort BUFFER_SIZE = 65535;
        internal const int HEADER_SIZE = 3;
        internal readonly Socket skt;
        private readonly GameManager manager;

        private static readonly ConcurrentQueue<Message> pendings =
            new ConcurrentQueue<Message>();

        internal readonly ConcurrentQueue<Message> pendingPackets =
            new ConcurrentQueue<Message>();

        internal readonly object sendLock = new object();
        internal SocketAsyncEventArgs incoming = new SocketAsyncEventArgs();
        internal byte[] incomingBuff = new byte[BUFFER_SIZE];

        private IncomingStage incomingState;
        internal SocketAsyncEventArgs outgoing = new SocketAsyncEventArgs();

        internal byte[] outgoingBuff = new byte[BUFFER_SIZE];
        private OutgoingState outgoingState;

        internal NetworkHandler(GameManager manager)
        {
            skt = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
                ProtocolType.Tcp);
            try
            {
                skt.Connect(CameraScript.IP, 2060);
            }
            catch(Exception ex)
            {
                FailureHandler.DisplayError("Could not connect to server");
                Debug.LogError(ex);
            }
            this.manager = manager;
        }

        internal void BeginHandling()
        {
            // Both registries are filled once per process; a later world keeps them.
            if (Message.Packets.Count == 0)
                Message.InitMessagePackets();
            if (MessageHandler.Handlers.Count == 0)
                MessageHandler.Init();

            skt.NoDelay = true;
            skt.UseOnlyOverlappedIO = true;

            incoming.Completed += IncomingCompleted;
            incoming.UserToken = new OutgoingToken();
            incoming.SetBuffer(incomingBuff, 0, BUFFER_SIZE);

            outgoing.Completed += OutgoingCompleted;
            outgoing.UserToken = new IncomingToken();
            outgoing.SetBuffer(outgoingBuff, 0, BUFFER_SIZE);

            outgoingState = OutgoingState.ReceivingHdr;
            outgoing.SetBuffer(0, HEADER_SIZE);
            if (!skt.ReceiveAsync(outgoing)) OutgoingCompleted(this, outgoing);
        }

        internal void OnError(Exception ex)
        {
            Debug.LogError($"Socket error detected: {ex}");
        }

        internal void SendMessage(Message msg)
        {
            IncomingMessage(msg);
        }

        public void Dispose()
        {
            incoming.Completed -= IncomingCompleted;
            incoming.Dispose();
            outgoing.Completed -= OutgoingCompleted;
            outgoing.Dispose();
            skt.Close();
        }

        private void IncomingCompleted(object sender,
            SocketAsyncEventArgs e)
        {
            try
            {
                if (!skt.Connected || !(e.UserToken is OutgoingToken token)
                    || token.Packet == null )
                {
                    Debug.LogError($"Socket not connected");
                    return;
                }

                switch (incomingState)
                {
                    case IncomingStage.Ready:
                        var length = token.Packet.Write(incomingBuff);
                        incomingState = IncomingStage.Sending;
                        e.SetBuffer(0, length);
                        if (!skt.Connected)
                            return;
                        if (!skt.SendAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => IncomingCompleted(this, e));
                        break;
                    case IncomingStage.Sending:
                        token.Packet = null;
                        if (IncomingMessage(e, true) && token.Packet != null)
                        {
                            length = token.Packet.Write(incomingBuff);
                            incomingState = IncomingStage.Sending;
                            e.SetBuffer(0, length);
                            if (!skt.Connected)
                                return;
                            if (!skt.SendAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => IncomingCompleted(this, e));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
                return;
            }
        }

        private bool IncomingMessage(SocketAsyncEventArgs e,
            bool ignoreSending)
        {
            lock (sendLock)
            {
                if (incomingState == IncomingStage.Ready ||
                    (!ignoreSending && incomingState == IncomingStage.Sending))
                {
                    return false;
                }

                if (pendingPackets.TryDequeue(out var packet) &&
                    e.UserToken is OutgoingToken token)
                {
                    token.Packet = packet;
                    incomingState = IncomingStage.Ready;
                    return true;
                }
                else
                {
                    incomingState = IncomingStage.Awaiting;
                    return false;
                }
            }
        }

        public void IncomingMessage(Message msg)
        {
            if (!skt.Connected)
                return;

            pendingPackets.Enqueue(msg);

            if (IncomingMessage(incoming, false))
            {
                if (incoming.UserToken is OutgoingToken token && 
                    token.Packet != null)
                {
                    var length = token.Packet.Write(incomingBuff);
                    incomingState = IncomingStage.Sending;
                    incoming.SetBuffer(incomingBuff, 0, length);
                    if (!skt.SendAsync(incoming))
                    {
                        IncomingCompleted(this, incoming);
                    }
                }
            }
        }

        public void IncomingMessage(IEnumerable<Message> msgs)
        {
            if (!skt.Connected)
                return;
            foreach (var i in msgs)
                IncomingMessage(i);
        }

        private class IncomingToken
        {
            public int Length { get; set; }
            public Message Packet { get; set; }
        }

        private class OutgoingToken
        {
            public Message Packet;
        }

        private byte[] currHold = new byte[0];

        private void OutgoingCompleted(object sender,
            SocketAsyncEventArgs e)
        {
            try
            {
                if (!skt.Connected || (e.BytesTransferred == 0 && e.Count > 0) || !(e.UserToken is IncomingToken token))
                {
                    Debug.LogError($"Socket not connected");
                    return;
                }

                if (e.SocketError != SocketError.Success)
                    throw new SocketException((int) e.SocketError);


                switch (outgoingState)
                {
                    case OutgoingState.ReceivingHdr:
                        if (e.Offset + e.BytesTransferred < HEADER_SIZE)
                        {
                            Debug.LogWarning("HDR");
                            e.SetBuffer(e.Offset + e.BytesTransferred, HEADER_SIZE - e.Offset - e.BytesTransferred);
                            if (!skt.ReceiveAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => OutgoingCompleted(this, e));
                            return;
                        }

                        var length = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(e.Buffer, 0));
                        token.Length = length;
                        var id = (Message.MessageID) e.Buffer[2];
                        try
                        {
                            token.Packet = Message.Packets[id].CreateInstance();
                        }
                        catch
                        {
                            Debug.LogError($"Packet ID not found: {e.Buffer[2]}");
                            token.Packet = null;
                        }
                        outgoingState = OutgoingState.ReceivingBody;
                        e.SetBuffer(0, length);
                        if (!skt.ReceiveAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => OutgoingCompleted(this, e));
                        break;
                    case OutgoingState.ReceivingBody:
                        var next = new byte[currHold.Length + e.BytesTransferred];
                        
                        Array.Copy(currHold, next, currHold.Length);
                        Array.Copy(e.Buffer, 0, next, currHold.Length, e.BytesTransferred);

                        currHold = next;
                        if (currHold.Length < token.Length)
                        {
                            Debug.LogWarning("BODY");
                            e.SetBuffer(0, token.Length - currHold.Length);
                            if (!skt.ReceiveAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => OutgoingCompleted(this, e));
                            return;
                        }

                        var p = token.Packet;
                        p?.Read(currHold);

                        outgoingState = OutgoingState.Processing;
                        if (skt.Connected)
                        {
                            if (p != null)
                                pendings.Enqueue(p);
                            outgoingState = OutgoingState.ReceivingHdr;
                            currHold = new byte[0];
                            e.SetBuffer(0, HEADER_SIZE);
                            if (!skt.ReceiveAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => OutgoingCompleted(this, e));
                        }
                        break;
                    default:
                        throw new InvalidOperationException(e.LastOperation.ToString());
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
                return;
            }
        }

        private enum IncomingStage
        {
            Awaiting,
            Ready,
            Sending
        }

        private enum OutgoingState
        {
            Awaiting,
            ReceivingHdr,
            ReceivingBody,
            Processing
        }

        internal void ProcessMessages()
        {
            while (pendings.TryDequeue(out var packet))
            {
                if (MessageHandler.Handlers.TryGetValue(packet.ID,
                    out var handler))
                    handler.Handle(packet, manager);
                else
                    Debug.LogError(
                        $"Unhandled packet '{packet.ID}'.");
            }
        }
    }
}
