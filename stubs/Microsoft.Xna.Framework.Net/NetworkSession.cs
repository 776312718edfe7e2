// Stand-in for XNA 4.0's Net NetworkSession (System Link and matchmaking), which MonoGame lacks: sessions hosted, found and joined inside this process.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// One machine's view of a network game. Create hosts a game in this process; Find lists the hosted games
    /// of a kind whose properties match and that have room; Join gives a new session object on the same game,
    /// in which the host's gamers are remote and the joiner's local. AcceptInvitation plays a gamer accepting an
    /// invitation to a game, which JoinInvited joins. Gamer arrivals and departures, packets, a new host and
    /// the end of the game reach a session object in order at its Update.
    /// </summary>
    public sealed class NetworkSession : IDisposable
    {
        // The game of the invitation last accepted (guarded by NetworkGame.Sync).
        private static NetworkGame _invitedGame;

        private readonly NetworkGame _game;
        private readonly List<NetworkGamer> _allGamers = new List<NetworkGamer>();
        private readonly List<LocalNetworkGamer> _localGamers = new List<LocalNetworkGamer>();
        private readonly List<NetworkGamer> _remoteGamers = new List<NetworkGamer>();
        private readonly GamerCollection<NetworkGamer> _allGamerCollection;
        private readonly GamerCollection<LocalNetworkGamer> _localGamerCollection;
        private readonly GamerCollection<NetworkGamer> _remoteGamerCollection;
        private readonly Queue<Action> _incoming = new Queue<Action>();
        private bool _isDisposed;

        private NetworkSession(NetworkGame game)
        {
            _game = game;
            _allGamerCollection = new GamerCollection<NetworkGamer>(_allGamers);
            _localGamerCollection = new GamerCollection<LocalNetworkGamer>(_localGamers);
            _remoteGamerCollection = new GamerCollection<NetworkGamer>(_remoteGamers);
        }

        /// <summary>
        /// Raised at Update for each gamer who joined, including, after Create or Join, every gamer already there.
        /// </summary>
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        /// <summary>
        /// Raised at Update for each gamer who left.
        /// </summary>
        public event EventHandler<GamerLeftEventArgs> GamerLeft;

        /// <summary>
        /// Raised at Update once the host has ended the game.
        /// </summary>
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        /// <summary>
        /// Raised when a gamer accepts an invitation (AcceptInvitation).
        /// </summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        /// <summary>
        /// Every gamer in the session, the host first.
        /// </summary>
        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return _allGamerCollection; }
        }

        /// <summary>
        /// The gamers who play on this session object.
        /// </summary>
        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return _localGamerCollection; }
        }

        /// <summary>
        /// The gamers who play on other session objects.
        /// </summary>
        public GamerCollection<NetworkGamer> RemoteGamers
        {
            get { return _remoteGamerCollection; }
        }

        /// <summary>
        /// True on the host's session object.
        /// </summary>
        public bool IsHost
        {
            get
            {
                foreach (LocalNetworkGamer gamer in _localGamers)
                {
                    if (gamer.IsHost)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The game's properties, shared by every session object of the game.
        /// </summary>
        public NetworkSessionProperties SessionProperties
        {
            get { return _game.Properties; }
        }

        public NetworkSessionType SessionType
        {
            get { return _game.SessionType; }
        }

        /// <summary>
        /// True: when the host leaves, the gamer who joined first among those left becomes the host and the
        /// game goes on; false: the game ends for all. Shared by every session object of the game.
        /// </summary>
        public bool AllowHostMigration
        {
            get { return _game.AllowHostMigration; }
            set { _game.AllowHostMigration = value; }
        }

        /// <summary>
        /// Hosts a game for the given local gamers; the first is the host.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>(localGamers);
            lock (NetworkGame.Sync)
            {
                NetworkGame game = new NetworkGame(sessionType, maxGamers, sessionProperties);
                NetworkSession session = Enter(game, gamers);
                NetworkGame.Hosted.Add(game);
                return session;
            }
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            return StandInAsyncResult.Start(() => Create(sessionType, localGamers, maxGamers, privateGamerSlots, sessionProperties), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return StandInAsyncResult.End<NetworkSession>(result);
        }

        /// <summary>
        /// Lists the hosted games of the given kind whose properties match every property set in the search
        /// and that have room for the local gamers.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>(localGamers);
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            lock (NetworkGame.Sync)
            {
                foreach (NetworkGame game in NetworkGame.Hosted)
                {
                    if (game.SessionType == sessionType &&
                        game.Gamers.Count + gamers.Count <= game.MaxGamers &&
                        game.Properties.Matches(searchProperties))
                    {
                        found.Add(new AvailableNetworkSession(game, gamers, game.Host.SignedInGamer.Gamertag));
                    }
                }
            }
            return new AvailableNetworkSessionCollection(found);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return StandInAsyncResult.Start(() => Find(sessionType, localGamers, searchProperties), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return StandInAsyncResult.End<AvailableNetworkSessionCollection>(result);
        }

        /// <summary>
        /// Joins a found game with the local gamers of the search: a new session object on the same game.
        /// </summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            lock (NetworkGame.Sync)
            {
                return JoinGame(availableSession.Game, availableSession.LocalGamers);
            }
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            return StandInAsyncResult.Start(() => Join(availableSession), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return StandInAsyncResult.End<NetworkSession>(result);
        }

        /// <summary>
        /// Plays the console's part of an invitation: the gamer accepts an invitation to the game of the given
        /// session object, and InviteAccepted is raised on the caller's thread (the game's, as the console does).
        /// </summary>
        public static void AcceptInvitation(SignedInGamer gamer, NetworkSession session)
        {
            bool isCurrentSession;
            lock (NetworkGame.Sync)
            {
                _invitedGame = session._game;
                isCurrentSession = _invitedGame.Gamers.Exists(entry => entry.SignedInGamer == gamer && entry.Owner != session);
            }
            EventHandler<InviteAcceptedEventArgs> handler = InviteAccepted;
            if (handler != null)
            {
                handler(null, new InviteAcceptedEventArgs(gamer, isCurrentSession));
            }
        }

        /// <summary>
        /// Starts joining the game of the invitation last accepted with the local gamers.
        /// </summary>
        public static IAsyncResult BeginJoinInvited(IEnumerable<SignedInGamer> localGamers, AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>(localGamers);
            return StandInAsyncResult.Start(() =>
            {
                lock (NetworkGame.Sync)
                {
                    if (_invitedGame == null)
                    {
                        throw new InvalidOperationException("No invitation has been accepted.");
                    }
                    return JoinGame(_invitedGame, gamers);
                }
            }, callback, asyncState);
        }

        public static NetworkSession EndJoinInvited(IAsyncResult result)
        {
            return StandInAsyncResult.End<NetworkSession>(result);
        }

        /// <summary>
        /// Takes in, in order, what reached this session object since the last Update: gamers joining
        /// (GamerJoined), packets (made available to ReceiveData), gamers leaving (GamerLeft) and the end of the
        /// game (SessionEnded).
        /// </summary>
        public void Update()
        {
            Action[] incoming;
            lock (NetworkGame.Sync)
            {
                incoming = _incoming.ToArray();
                _incoming.Clear();
            }
            foreach (Action action in incoming)
            {
                if (_isDisposed)
                {
                    break;
                }
                action();
            }
        }

        /// <summary>
        /// Leaves the game. The others see this object's gamers leave; if it is the host's, the host migrates
        /// when the game allows it and others are left, else the game ends for all.
        /// </summary>
        public void Dispose()
        {
            lock (NetworkGame.Sync)
            {
                if (_isDisposed)
                {
                    return;
                }
                _isDisposed = true;
                _incoming.Clear();
                _game.Members.Remove(this);
                bool hostLeaves = _game.Host.Owner == this;
                if (_game.Ended)
                {
                    // Already ended by the host: nobody is left to tell.
                }
                else if (hostLeaves && !(_game.AllowHostMigration && _game.Gamers.Exists(entry => entry.Owner != this)))
                {
                    _game.End();
                    foreach (NetworkSession member in _game.Members)
                    {
                        NetworkSession session = member;
                        session.Post(() => session.RaiseSessionEnded(NetworkSessionEndReason.HostEndedSession));
                    }
                }
                else
                {
                    List<byte> leaving = new List<byte>();
                    _game.Gamers.RemoveAll(entry =>
                    {
                        if (entry.Owner == this)
                        {
                            leaving.Add(entry.Id);
                            return true;
                        }
                        return false;
                    });
                    byte hostId = _game.Host.Id;
                    foreach (NetworkSession member in _game.Members)
                    {
                        NetworkSession session = member;
                        foreach (byte id in leaving)
                        {
                            byte leavingId = id;
                            session.Post(() => session.RemoveGamer(leavingId));
                        }
                        if (hostLeaves)
                        {
                            session.Post(() => session.SetHost(hostId));
                        }
                    }
                }
            }
            foreach (NetworkGamer gamer in _allGamers)
            {
                gamer.IsDisposed = true;
                if (gamer.IsLocal)
                {
                    gamer.HasLeftSession = true;
                }
            }
        }

        /// <summary>
        /// Queues a packet from a local gamer for every gamer of the game, or for one.
        /// </summary>
        internal void Send(LocalNetworkGamer sender, byte[] data, NetworkGamer recipient)
        {
            lock (NetworkGame.Sync)
            {
                if (_isDisposed || _game.Ended)
                {
                    return;
                }
                byte senderId = sender.Id;
                foreach (NetworkGame.GamerEntry entry in _game.Gamers)
                {
                    if (recipient == null || entry.Id == recipient.Id)
                    {
                        NetworkSession owner = entry.Owner;
                        byte recipientId = entry.Id;
                        owner.Post(() => owner.Deliver(recipientId, senderId, data));
                    }
                }
            }
        }

        /// <summary>
        /// Joins a game with the local gamers, if it goes on and has room. The caller holds NetworkGame.Sync.
        /// </summary>
        private static NetworkSession JoinGame(NetworkGame game, IList<SignedInGamer> localGamers)
        {
            if (game.Ended)
            {
                throw new InvalidOperationException("The session is no longer available.");
            }
            if (game.Gamers.Count + localGamers.Count > game.MaxGamers)
            {
                throw new InvalidOperationException("The session is full.");
            }
            return Enter(game, localGamers);
        }

        /// <summary>
        /// Adds the local gamers to the game as a new session object, tells the other session objects, and
        /// queues GamerJoined for every gamer of the game. The caller holds NetworkGame.Sync.
        /// </summary>
        private static NetworkSession Enter(NetworkGame game, IList<SignedInGamer> localGamers)
        {
            NetworkSession session = new NetworkSession(game);
            foreach (SignedInGamer gamer in localGamers)
            {
                NetworkGame.GamerEntry entry = game.AddGamer(gamer, session);
                foreach (NetworkSession member in game.Members)
                {
                    NetworkSession other = member;
                    other.Post(() => other.RaiseGamerJoined(other.AddGamer(entry)));
                }
            }
            game.Members.Add(session);
            foreach (NetworkGame.GamerEntry entry in game.Gamers)
            {
                NetworkGamer view = session.AddGamer(entry);
                session.Post(() => session.RaiseGamerJoined(view));
            }
            return session;
        }

        /// <summary>
        /// Queues something for this session object's next Update. The caller holds NetworkGame.Sync.
        /// </summary>
        private void Post(Action action)
        {
            if (!_isDisposed)
            {
                _incoming.Enqueue(action);
            }
        }

        private NetworkGamer AddGamer(NetworkGame.GamerEntry entry)
        {
            NetworkGamer gamer;
            if (entry.Owner == this)
            {
                LocalNetworkGamer local = new LocalNetworkGamer(this, entry.Id, entry.SignedInGamer.Gamertag, entry == _game.Host);
                _localGamers.Add(local);
                gamer = local;
            }
            else
            {
                gamer = new NetworkGamer(this, entry.Id, entry.SignedInGamer.Gamertag, entry == _game.Host, false);
                _remoteGamers.Add(gamer);
            }
            _allGamers.Add(gamer);
            return gamer;
        }

        private NetworkGamer FindGamer(byte id)
        {
            foreach (NetworkGamer gamer in _allGamers)
            {
                if (gamer.Id == id)
                {
                    return gamer;
                }
            }
            return null;
        }

        private void RemoveGamer(byte id)
        {
            NetworkGamer gamer = FindGamer(id);
            if (gamer == null)
            {
                return;
            }
            _allGamers.Remove(gamer);
            _remoteGamers.Remove(gamer);
            gamer.HasLeftSession = true;
            gamer.IsDisposed = true;
            EventHandler<GamerLeftEventArgs> handler = GamerLeft;
            if (handler != null)
            {
                handler(this, new GamerLeftEventArgs(gamer));
            }
        }

        /// <summary>
        /// Makes the gamer with the id the host (after the host left a game that allows host migration).
        /// </summary>
        private void SetHost(byte hostId)
        {
            foreach (NetworkGamer gamer in _allGamers)
            {
                gamer.IsHost = gamer.Id == hostId;
            }
        }

        private void Deliver(byte recipientId, byte senderId, byte[] data)
        {
            LocalNetworkGamer recipient = FindGamer(recipientId) as LocalNetworkGamer;
            NetworkGamer sender = FindGamer(senderId);
            if (recipient != null && sender != null)
            {
                recipient.Receive(sender, data);
            }
        }

        private void RaiseGamerJoined(NetworkGamer gamer)
        {
            EventHandler<GamerJoinedEventArgs> handler = GamerJoined;
            if (handler != null)
            {
                handler(this, new GamerJoinedEventArgs(gamer));
            }
        }

        private void RaiseSessionEnded(NetworkSessionEndReason reason)
        {
            EventHandler<NetworkSessionEndedEventArgs> handler = SessionEnded;
            if (handler != null)
            {
                handler(this, new NetworkSessionEndedEventArgs(reason));
            }
        }
    }
}
