// Stand-in for XNA 4.0's Net AvailableNetworkSession and AvailableNetworkSessionCollection, which MonoGame lacks: the results of a session search.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// A hosted session found by NetworkSession.Find, to pass to NetworkSession.Join.
    /// </summary>
    public sealed class AvailableNetworkSession
    {
        private readonly string _hostGamertag;

        internal AvailableNetworkSession(NetworkGame game, IList<SignedInGamer> localGamers, string hostGamertag)
        {
            Game = game;
            LocalGamers = localGamers;
            _hostGamertag = hostGamertag;
        }

        /// <summary>
        /// The gamertag of the session's host.
        /// </summary>
        public string HostGamertag
        {
            get { return _hostGamertag; }
        }

        internal NetworkGame Game { get; private set; }

        /// <summary>
        /// The local gamers the search was made for: they are the ones who join.
        /// </summary>
        internal IList<SignedInGamer> LocalGamers { get; private set; }
    }

    /// <summary>
    /// The sessions a search found.
    /// </summary>
    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }
    }
}
