// Stand-in support for XNA 4.0's Net sessions, which MonoGame lacks: one in-process game (its gamers, session objects and properties) and the registry of hosted games.
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// One hosted game, shared by the session objects (the host's and each joiner's) that take part in it.
    /// All networking state is guarded by Sync.
    /// </summary>
    internal sealed class NetworkGame
    {
        /// <summary>
        /// The lock over every game, the registry and every session's incoming queue.
        /// </summary>
        internal static readonly object Sync = new object();

        private static readonly List<NetworkGame> _hosted = new List<NetworkGame>();

        private int _nextId;

        internal NetworkGame(NetworkSessionType sessionType, int maxGamers, NetworkSessionProperties properties)
        {
            SessionType = sessionType;
            MaxGamers = maxGamers;
            Properties = new NetworkSessionProperties();
            Properties.CopyFrom(properties);
            Members = new List<NetworkSession>();
            Gamers = new List<GamerEntry>();
        }

        /// <summary>
        /// The games that can be found and joined.
        /// </summary>
        internal static List<NetworkGame> Hosted
        {
            get { return _hosted; }
        }

        internal NetworkSessionType SessionType { get; private set; }

        internal int MaxGamers { get; private set; }

        internal NetworkSessionProperties Properties { get; private set; }

        /// <summary>
        /// The session objects taking part, in the order they entered (the host's first).
        /// </summary>
        internal List<NetworkSession> Members { get; private set; }

        /// <summary>
        /// The gamers in the game, in the order they joined; the first is the host.
        /// </summary>
        internal List<GamerEntry> Gamers { get; private set; }

        internal bool Ended { get; private set; }

        internal bool AllowHostMigration { get; set; }

        internal GamerEntry Host
        {
            get { return Gamers.Count > 0 ? Gamers[0] : null; }
        }

        /// <summary>
        /// Adds a gamer, local to the given session object, with a byte id no other gamer of the game has.
        /// </summary>
        internal GamerEntry AddGamer(SignedInGamer gamer, NetworkSession owner)
        {
            byte id;
            do
            {
                id = (byte)_nextId++;
            }
            while (Gamers.Exists(g => g.Id == id));
            GamerEntry entry = new GamerEntry(id, gamer, owner);
            Gamers.Add(entry);
            return entry;
        }

        /// <summary>
        /// Ends the game: it can no longer be found or joined.
        /// </summary>
        internal void End()
        {
            Ended = true;
            _hosted.Remove(this);
        }

        /// <summary>
        /// A gamer of the game as every session object knows it.
        /// </summary>
        internal sealed class GamerEntry
        {
            internal GamerEntry(byte id, SignedInGamer signedInGamer, NetworkSession owner)
            {
                Id = id;
                SignedInGamer = signedInGamer;
                Owner = owner;
            }

            internal byte Id { get; private set; }

            internal SignedInGamer SignedInGamer { get; private set; }

            /// <summary>
            /// The session object to which this gamer is local.
            /// </summary>
            internal NetworkSession Owner { get; private set; }
        }
    }
}
