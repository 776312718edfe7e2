// Stand-in for XNA 4.0's Net NetworkGamer and LocalNetworkGamer, which MonoGame lacks: a gamer in a session, and a local one that sends and receives packets.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A gamer in a network session, as one session object sees it.
    /// </summary>
    public class NetworkGamer : Gamer
    {
        private readonly NetworkSession _session;
        private readonly byte _id;
        private bool _isHost;
        private readonly bool _isLocal;

        internal NetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost, bool isLocal)
            : base(gamertag)
        {
            _session = session;
            _id = id;
            _isHost = isHost;
            _isLocal = isLocal;
        }

        /// <summary>
        /// The gamer's id, the same in every session object of the game.
        /// </summary>
        public byte Id
        {
            get { return _id; }
        }

        /// <summary>
        /// True for the session's host (the first gamer, until the host migrates).
        /// </summary>
        public bool IsHost
        {
            get { return _isHost; }
            internal set { _isHost = value; }
        }

        /// <summary>
        /// True when the gamer plays on this session object.
        /// </summary>
        public bool IsLocal
        {
            get { return _isLocal; }
        }

        /// <summary>
        /// False: there is no voice chat here.
        /// </summary>
        public bool IsTalking
        {
            get { return false; }
        }

        /// <summary>
        /// True once the gamer has left the session.
        /// </summary>
        public bool HasLeftSession { get; internal set; }

        internal NetworkSession Session
        {
            get { return _session; }
        }
    }

    /// <summary>
    /// A gamer who plays on this session object: sends packets and receives those addressed to it.
    /// </summary>
    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<KeyValuePair<NetworkGamer, byte[]>> _received = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost)
            : base(session, id, gamertag, isHost, true)
        {
        }

        /// <summary>
        /// True when a received packet is waiting for ReceiveData.
        /// </summary>
        public bool IsDataAvailable
        {
            get
            {
                lock (NetworkGame.Sync)
                {
                    return _received.Count > 0;
                }
            }
        }

        /// <summary>
        /// Sends the packet to every gamer in the session, this one included, and empties the writer.
        /// It arrives at each session object's next Update.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            Session.Send(this, data.TakePacket(), null);
        }

        /// <summary>
        /// Sends the packet to one gamer and empties the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            Session.Send(this, data.TakePacket(), recipient);
        }

        /// <summary>
        /// Puts the next received packet in the reader (rewound) and returns its length and sender.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet;
            lock (NetworkGame.Sync)
            {
                if (_received.Count == 0)
                {
                    throw new InvalidOperationException("No packet is available.");
                }
                packet = _received.Dequeue();
            }
            sender = packet.Key;
            data.SetPacket(packet.Value);
            return packet.Value.Length;
        }

        internal void Receive(NetworkGamer sender, byte[] data)
        {
            lock (NetworkGame.Sync)
            {
                _received.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, data));
            }
        }
    }
}
