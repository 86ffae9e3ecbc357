/*
 * Owns the TCP connection to the game server and frames messages over it with asynchronous socket
 * calls. Received messages are parsed on socket callback threads into a static queue.
 * ProcessMessages drains that queue and dispatches each message to its registered handler on
 * whichever thread calls it. Sends go through a second queue and a state machine, so only one send
 * uses the shared outgoing args at a time. BeginHandling must run after construction to start
 * receiving, and Dispose detaches the callbacks and closes the socket.
 */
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
        /// <summary>
        /// Both buffers have this size, so one framed message body must fit within 65535 bytes.
        /// </summary>
        internal const ushort BUFFER_SIZE = 65535;
        /// <summary>
        /// The header is two bytes of body length in network byte order, followed by one byte of
        /// message id.
        /// </summary>
        internal const int HEADER_SIZE = 3;
        internal readonly Socket skt;
        private readonly GameManager manager;

        /// <summary>
        /// This queue is static, so parsed messages from every instance land in the one queue that
        /// ProcessMessages reads.
        /// </summary>
        private static readonly ConcurrentQueue<Message> pendings =
            new ConcurrentQueue<Message>();

        internal readonly ConcurrentQueue<Message> pendingPackets =
            new ConcurrentQueue<Message>();

        /// <summary>
        /// Guards the check-and-claim of outgoingState in OutgoingMessage(SocketAsyncEventArgs,
        /// bool).
        /// </summary>
        internal readonly object sendLock = new object();
        internal SocketAsyncEventArgs outgoing = new SocketAsyncEventArgs();
        internal byte[] outgoingBuff = new byte[BUFFER_SIZE];

        private OutgoingStage outgoingState;
        internal SocketAsyncEventArgs incoming = new SocketAsyncEventArgs();

        internal byte[] incomingBuff = new byte[BUFFER_SIZE];
        private IncomingState incomingState;

        /// <summary>
        /// Connects synchronously. On failure the error is shown and logged but the object is still
        /// built, and with the socket unconnected every send returns early.
        /// </summary>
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

            outgoing.Completed += OutgoingCompleted;
            outgoing.UserToken = new OutgoingToken();
            outgoing.SetBuffer(outgoingBuff, 0, BUFFER_SIZE);

            incoming.Completed += IncomingCompleted;
            incoming.UserToken = new IncomingToken();
            incoming.SetBuffer(incomingBuff, 0, BUFFER_SIZE);

            // The whole buffer is assigned first, because the two-argument SetBuffer only moves
            // the window inside an assigned buffer. The window is then narrowed to the 3 header
            // bytes. A false return from ReceiveAsync means it completed synchronously and raises
            // no Completed event, so the handler is called directly.
            incomingState = IncomingState.ReceivingHdr;
            incoming.SetBuffer(0, HEADER_SIZE);
            if (!skt.ReceiveAsync(incoming)) IncomingCompleted(this, incoming);
        }

        internal void OnError(Exception ex)
        {
            Debug.LogError($"Socket error detected: {ex}");
        }

        internal void SendMessage(Message msg)
        {
            OutgoingMessage(msg);
        }

        public void Dispose()
        {
            outgoing.Completed -= OutgoingCompleted;
            outgoing.Dispose();
            incoming.Completed -= IncomingCompleted;
            incoming.Dispose();
            skt.Close();
        }

        private void OutgoingCompleted(object sender,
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

                switch (outgoingState)
                {
                    // Ready means a packet is claimed but not yet written. It is serialized into
                    // outgoingBuff and sent.
                    case OutgoingStage.Ready:
                        var length = token.Packet.Write(outgoingBuff);
                        outgoingState = OutgoingStage.Sending;
                        e.SetBuffer(0, length);
                        if (!skt.Connected)
                            return;
                        // On synchronous completion the callback is queued on the thread pool
                        // rather than called in place, so a run of synchronous sends does not nest
                        // calls on one stack.
                        if (!skt.SendAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => OutgoingCompleted(this, e));
                        break;
                    // A send finished. The packet is dropped and the next queued one is claimed
                    // with ignoreSending, so the Sending state does not block it. An empty queue
                    // leaves the state at Awaiting, so the next SendMessage starts a new send.
                    case OutgoingStage.Sending:
                        token.Packet = null;
                        if (OutgoingMessage(e, true) && token.Packet != null)
                        {
                            length = token.Packet.Write(outgoingBuff);
                            outgoingState = OutgoingStage.Sending;
                            e.SetBuffer(0, length);
                            if (!skt.Connected)
                                return;
                            if (!skt.SendAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => OutgoingCompleted(this, e));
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

        /// <summary>
        /// Returns false without change when a packet is already claimed (Ready), or when a send is
        /// in flight and ignoreSending is false. Otherwise it dequeues into the token and moves to
        /// Ready, or moves to Awaiting when the queue is empty.
        /// </summary>
        private bool OutgoingMessage(SocketAsyncEventArgs e,
            bool ignoreSending)
        {
            lock (sendLock)
            {
                if (outgoingState == OutgoingStage.Ready ||
                    (!ignoreSending && outgoingState == OutgoingStage.Sending))
                {
                    return false;
                }

                if (pendingPackets.TryDequeue(out var packet) &&
                    e.UserToken is OutgoingToken token)
                {
                    token.Packet = packet;
                    outgoingState = OutgoingStage.Ready;
                    return true;
                }
                else
                {
                    outgoingState = OutgoingStage.Awaiting;
                    return false;
                }
            }
        }

        /// <summary>
        /// Enqueues first and then tries to claim. When another send owns the args, the claim fails
        /// and the message stays queued until the completion path takes it. The claimer writes and
        /// sends outside the lock, because later callers now see Ready or Sending.
        /// </summary>
        public void OutgoingMessage(Message msg)
        {
            if (!skt.Connected)
                return;

            pendingPackets.Enqueue(msg);

            if (OutgoingMessage(outgoing, false))
            {
                if (outgoing.UserToken is OutgoingToken token && 
                    token.Packet != null)
                {
                    var length = token.Packet.Write(outgoingBuff);
                    outgoingState = OutgoingStage.Sending;
                    outgoing.SetBuffer(outgoingBuff, 0, length);
                    if (!skt.SendAsync(outgoing))
                    {
                        OutgoingCompleted(this, outgoing);
                    }
                }
            }
        }

        public void OutgoingMessage(IEnumerable<Message> msgs)
        {
            if (!skt.Connected)
                return;
            foreach (var i in msgs)
                OutgoingMessage(i);
        }

        /// <summary>
        /// Length is the body length from the header. Packet is the instance to fill, or null for
        /// an unknown id.
        /// </summary>
        private class IncomingToken
        {
            public int Length { get; set; }
            public Message Packet { get; set; }
        }

        private class OutgoingToken
        {
            public Message Packet;
        }

        /// <summary>
        /// Holds the body bytes gathered across partial receives. It is emptied after each complete
        /// message.
        /// </summary>
        private byte[] currHold = new byte[0];

        private void IncomingCompleted(object sender,
            SocketAsyncEventArgs e)
        {
            try
            {
                // Zero bytes for a non-empty request means the peer closed the connection.
                // Returning here issues no further receive and ends the loop, as does any
                // exception caught below.
                if (!skt.Connected || (e.BytesTransferred == 0 && e.Count > 0) || !(e.UserToken is IncomingToken token))
                {
                    Debug.LogError($"Socket not connected");
                    return;
                }

                if (e.SocketError != SocketError.Success)
                    throw new SocketException((int) e.SocketError);


                switch (incomingState)
                {
                    case IncomingState.ReceivingHdr:
                        // On a partial header, the next receive continues where this one stopped.
                        // Example: one byte received at offset 0 gives SetBuffer(1, 2).
                        if (e.Offset + e.BytesTransferred < HEADER_SIZE)
                        {
                            Debug.LogWarning("HDR");
                            e.SetBuffer(e.Offset + e.BytesTransferred, HEADER_SIZE - e.Offset - e.BytesTransferred);
                            if (!skt.ReceiveAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => IncomingCompleted(this, e));
                            return;
                        }

                        var length = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(e.Buffer, 0));
                        token.Length = length;
                        var id = (Message.MessageID) e.Buffer[2];
                        // An unknown id still has its body read and discarded, so the stream stays
                        // aligned on the next header.
                        try
                        {
                            token.Packet = Message.Packets[id].CreateInstance();
                        }
                        catch
                        {
                            Debug.LogError($"Packet ID not found: {e.Buffer[2]}");
                            token.Packet = null;
                        }
                        incomingState = IncomingState.ReceivingBody;
                        e.SetBuffer(0, length);
                        if (!skt.ReceiveAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => IncomingCompleted(this, e));
                        break;
                    case IncomingState.ReceivingBody:
                        // Each receive writes at offset 0, so its bytes are appended to currHold
                        // before the next receive. Example: Length 100 with 60 bytes received asks
                        // for the remaining 40.
                        var next = new byte[currHold.Length + e.BytesTransferred];
                        
                        Array.Copy(currHold, next, currHold.Length);
                        Array.Copy(e.Buffer, 0, next, currHold.Length, e.BytesTransferred);

                        currHold = next;
                        if (currHold.Length < token.Length)
                        {
                            Debug.LogWarning("BODY");
                            e.SetBuffer(0, token.Length - currHold.Length);
                            if (!skt.ReceiveAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => IncomingCompleted(this, e));
                            return;
                        }

                        var p = token.Packet;
                        p?.Read(currHold);

                        incomingState = IncomingState.Processing;
                        // If the socket dropped in the meantime, the message is not queued and the
                        // state stays Processing, which ends the loop.
                        if (skt.Connected)
                        {
                            if (p != null)
                                pendings.Enqueue(p);
                            incomingState = IncomingState.ReceivingHdr;
                            currHold = new byte[0];
                            e.SetBuffer(0, HEADER_SIZE);
                            if (!skt.ReceiveAsync(e)) System.Threading.ThreadPool.QueueUserWorkItem(_ => IncomingCompleted(this, e));
                        }
                        break;
                    // Awaiting and Processing are not receive states. The exception is logged and
                    // receiving stops.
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

        /// <summary>
        /// Awaiting is the default and means idle. Ready means a packet is claimed but not written,
        /// and Sending means a send is in flight.
        /// </summary>
        private enum OutgoingStage
        {
            Awaiting,
            Ready,
            Sending
        }

        private enum IncomingState
        {
            Awaiting,
            ReceivingHdr,
            ReceivingBody,
            Processing
        }

        /// <summary>
        /// Handles every message queued so far, dispatching each by its ID. IDs with no handler are
        /// logged.
        /// </summary>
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
