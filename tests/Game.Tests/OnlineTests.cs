/*
 * Exercises online play in bought games, where trial mode is off: matchmaking either hosts a
 * PlayerMatch session or joins one that another local session already hosts. HostOnAnotherMachine
 * creates that other session and Receive<T> plays its frame, counting the messages of one type
 * that it received. Each test restores trial mode and disposes the sessions it created in finally
 * blocks, and later tests in the "Game" collection depend on that. The tests cover hosting,
 * joining, accepting an invitation, host migration and the switch to a team match once eight
 * players are in.
 */
using System;
using System.Collections.Generic;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Online play (bought games only): matchmaking joins a session it finds, else hosts one.
    /// </summary>
    [Collection("Game")]
    public class OnlineTests
    {
        readonly GameFixture _fixture;
        readonly AvatarWarfareGame _game;

        public OnlineTests(GameFixture fixture)
        {
            _fixture = fixture;
            _game = fixture.Game;
        }

        /// <summary>
        /// Trial mode is switched off only around the Choose and the wait, and the finally puts it
        /// back even if the match never starts.
        /// </summary>
        void PlayOnline()
        {
            _fixture.ToMainMenu();
            MenuScreen menu = _fixture.OnGame(() => (MenuScreen)_game.FrontEnd._uiGroup.CurrentScreen);
            Guide.SimulateTrialMode = false;
            try
            {
                _fixture.Choose(menu, MainMenuItems.PlayOnline);
                // ReadyToRespawn marks the match as started, whether the game hosts it or joins
                // one.
                _fixture.WaitUntil(() => _game.CurrentGameState == GameState.ReadyToRespawn, 20, "the online match");
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void PlayOnlineHostsWhenNoSessionIsFound()
        {
            PlayOnline();
            // With no other session open, matchmaking ends up hosting a PlayerMatch itself.
            Assert.Equal(NetworkSessionType.PlayerMatch, _fixture.OnGame(() => _game.CurrentNetworkSession.SessionType));
            Assert.True(_fixture.OnGame(() => _game.CurrentNetworkSession.IsHost));
        }

        /// <summary>
        /// Creates a PlayerMatch session with room for 16 gamers and no private slots, setting the
        /// version and free-for-all mode properties the game's matchmaking will see.
        /// </summary>
        NetworkSession HostOnAnotherMachine()
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            // The matching version value is used again in the search in the eight-player test.
            properties[(int)AvatarWarfareGame.NetworkProps.Version] = 4;
            properties[(int)AvatarWarfareGame.NetworkProps.GameMode] = (int)GameMode.FreeForAll;
            return _fixture.OnGame(() => NetworkSession.Create(NetworkSessionType.PlayerMatch, Gamer.SignedInGamers, 16, 0, properties));
        }

        /// <summary>
        /// Another machine's frame: its session update, then how many of the messages it
        /// received are of type T.
        /// </summary>
        static int Receive<T>(NetworkSession session) where T : Message
        {
            // Updates first so the newest packets can be read, then drains all of them; messages
            // of other types are read and thrown away, so a later call will not see them.
            session.Update();
            LocalNetworkGamer me = session.LocalGamers[0];
            int count = 0;
            while (me.IsDataAvailable)
            {
                PacketReader reader = new PacketReader();
                NetworkGamer sender;
                me.ReceiveData(reader, out sender);
                if (Message.ReadMessage(reader, sender) is T)
                    count++;
            }
            return count;
        }

        [Fact]
        public void PlayOnlineJoinsAFoundSession()
        {
            // Goes to the main menu before hosting, so the other session exists by the time
            // matchmaking searches.
            _fixture.ToMainMenu();
            NetworkSession host = HostOnAnotherMachine();
            try
            {
                PlayOnline();
                Assert.False(_fixture.OnGame(() => _game.CurrentNetworkSession.IsHost));

                // The joiner announces its player to the host.
                _fixture.WaitUntil(() => Receive<PlayerExistsMessage>(host) > 0, 10, "the joiner's player");
            }
            finally
            {
                _fixture.OnGame(() => host.Dispose());
            }
        }

        [Fact]
        public void AcceptingAnInvitationInABoughtGameJoinsTheInvitingSession()
        {
            _fixture.ToMainMenu();
            NetworkSession host = HostOnAnotherMachine();
            Guide.SimulateTrialMode = false;
            try
            {
                // Accepts an invitation to the other session for the first signed-in gamer; the
                // game must then start the match as a client.
                _fixture.OnGame(() => NetworkSession.AcceptInvitation(Gamer.SignedInGamers[0], host));
                _fixture.WaitUntil(() => _game.CurrentGameState == GameState.ReadyToRespawn, 20, "the invited match");
                Assert.False(_fixture.OnGame(() => _game.CurrentNetworkSession.IsHost));
                // Updates the host session until it sees the game as its single remote gamer.
                _fixture.WaitUntil(() => { host.Update(); return host.RemoteGamers.Count == 1; }, 5, "the joiner at the host");
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                _fixture.OnGame(() => host.Dispose());
            }
        }

        [Fact]
        public void WhenTheHostLeavesTheGameBecomesTheHostAndPlaysOn()
        {
            _fixture.ToMainMenu();
            NetworkSession host = HostOnAnotherMachine();
            // Host migration must be allowed for the game to take over when the host leaves.
            host.AllowHostMigration = true;
            try
            {
                PlayOnline();
                Assert.False(_fixture.OnGame(() => _game.CurrentNetworkSession.IsHost));
            }
            finally
            {
                // Disposing the host session is the host leaving after the game has joined.
                _fixture.OnGame(() => host.Dispose());
            }
            // Checks for null too, because the session may be missing while the migration is under
            // way.
            _fixture.WaitUntil(() => _game.CurrentNetworkSession != null && _game.CurrentNetworkSession.IsHost, 5, "the host's migration");
            _fixture.Frames(10);
            // The match must still be running 10 frames after the game became host.
            Assert.Equal(GameState.ReadyToRespawn, _fixture.OnGame(() => _game.CurrentGameState));
        }

        [Fact]
        public void EightPlayersOnlineTurnTheMatchIntoATeamMatch()
        {
            PlayOnline();
            List<NetworkSession> peers = new List<NetworkSession>();
            try
            {
                NetworkSessionProperties search = new NetworkSessionProperties();
                search[(int)AvatarWarfareGame.NetworkProps.Version] = 4;
                // Each call joins the game's session from a new local session, adds it to peers
                // and announces a random avatar.
                Action join = () =>
                {
                    NetworkSession peer = _fixture.OnGame(() => NetworkSession.Join(NetworkSession.Find(NetworkSessionType.PlayerMatch, Gamer.SignedInGamers, search)[0]));
                    peers.Add(peer);
                    _fixture.OnGame(() => PlayerExistsMessage.Send(peer.LocalGamers[0], AvatarDescription.CreateRandom(), true));
                };
                // Seven peers plus the game make eight players, the count at which the match
                // should become a team match.
                for (int i = 0; i < 7; i++)
                {
                    join();
                }
                _fixture.WaitUntil(() =>
                {
                    peers.ForEach(peer => peer.Update());
                    return _game.GameMode == GameMode.TeamDeathmatch;
                }, 10, "the team match");
                // The change must also be published in the session's GameMode property so others
                // can read it.
                Assert.Equal((int)GameMode.TeamDeathmatch, _fixture.OnGame(() => _game.CurrentNetworkSession.SessionProperties[(int)AvatarWarfareGame.NetworkProps.GameMode].Value));

                // After two players leave, a player joining the team match is given its team in
                // one assignment.
                _fixture.OnGame(() => { peers[0].Dispose(); peers[1].Dispose(); });
                _fixture.WaitUntil(() => _game.CurrentNetworkSession.AllGamers.Count == 6, 5, "the leaves");
                _fixture.Frames(30);
                join();
                // The list keeps the two disposed sessions, so the new joiner is at index 7.
                NetworkSession joiner = peers[7];
                int assignments = 0;
                // Counts assignments while waiting, then for 10 more frames; a second assignment
                // sent to the joiner would make the total 2 and fail the check.
                _fixture.WaitUntil(() => (assignments += Receive<TeamAssignmentMessage>(joiner)) > 0, 10, "the team assignment");
                _fixture.Frames(10);
                assignments += _fixture.OnGame(() => Receive<TeamAssignmentMessage>(joiner));
                Assert.Equal(1, assignments);
            }
            finally
            {
                // Disposes every peer, including the two that already left.
                _fixture.OnGame(() => peers.ForEach(peer => peer.Dispose()));
            }
        }
    }
}
