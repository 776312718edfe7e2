/*
 * Plays a second machine that joins the game's practice session over system link and speaks the
 * game's own network messages. Before every test the constructor starts a match, joins the first
 * session found, announces a random avatar and waits until the game has created a Player for it.
 * Pump is that machine's frame: it updates the session and decodes every waiting packet into
 * _received, which the tests search for the messages the game sent back. Each test drives the game
 * by sending messages or pressing keys, and Dispose leaves the session afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;
using DRARAVAN.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A second machine, played by the test, joins the practice session through the network and
    /// speaks the game's own messages.
    /// </summary>
    [Collection("Game")]
    public class NetworkTests : IDisposable
    {
        readonly GameFixture _fixture;
        readonly AvatarWarfareGame _game;
        readonly NetworkSession _peer;
        /// <summary>
        /// Every message the second machine has received since the test began, in arrival order.
        /// </summary>
        readonly List<Message> _received = new List<Message>();

        public NetworkTests(GameFixture fixture)
        {
            _fixture = fixture;
            _game = fixture.Game;
            _fixture.InMatch();
            // Joins the first system-link session Find returns; indexing [0] throws if the game is
            // hosting none.
            _peer = _fixture.OnGame(() => NetworkSession.Join(NetworkSession.Find(NetworkSessionType.SystemLink, Gamer.SignedInGamers, null)[0]));
            _fixture.OnGame(() => PlayerExistsMessage.Send(_peer.LocalGamers[0], AvatarDescription.CreateRandom(), true));
            // Pump always returns true, so placing it in front of && runs a network frame on every
            // poll before the real condition is checked.
            _fixture.WaitUntil(() => Pump() && RemotePlayer() != null, 10, "the second player");
        }

        /// <summary>
        /// The second machine's frame: its session update and every message it received.
        /// </summary>
        bool Pump()
        {
            // Update must run before the gamer's data is read, or the newest packets are not yet
            // available.
            _peer.Update();
            LocalNetworkGamer me = _peer.LocalGamers[0];
            // Drains every waiting packet, not just one, so a message is never left for a later
            // frame.
            while (me.IsDataAvailable)
            {
                PacketReader reader = new PacketReader();
                NetworkGamer sender;
                me.ReceiveData(reader, out sender);
                _received.Add(Message.ReadMessage(reader, sender));
            }
            return true;
        }

        Player RemotePlayer()
        {
            // Gives the game's Player for the second machine only when there is exactly one remote
            // gamer; Tag can still be null before the game has created the player.
            return _game.CurrentNetworkSession.RemoteGamers.Count == 1 ? _game.CurrentNetworkSession.RemoteGamers[0].Tag as Player : null;
        }

        /// <summary>
        /// xUnit calls this after each test, so every test starts with a freshly joined second
        /// machine.
        /// </summary>
        public void Dispose()
        {
            _fixture.OnGame(() => _peer.Dispose());
        }

        [Fact]
        public void ShotsFromTheSecondMachineKillTheLocalPlayer()
        {
            // From the second machine's side its only remote gamer is the game, which is the
            // target of the hits.
            NetworkGamer host = _fixture.OnGame(() => _peer.RemoteGamers[0]);
            _fixture.WaitUntil(() =>
            {
                // Sends one M16 hit on every poll until the local player dies, however many hits
                // that takes.
                PlayerHitMessage.Send(_peer.LocalGamers[0], host, GunClass.GetGunType(GunID.M16), true, false);
                return Pump() && _game.LocalPlayer.Dead;
            }, 10, "the kill");

            Assert.Equal(GameState.ReadyToRespawn, _fixture.OnGame(() => _game.CurrentGameState));
            // The kill must also be announced back to the second machine, together with shot
            // points for it.
            _fixture.WaitUntil(() => Pump() && _received.OfType<PlayerKilledMessage>().Any(), 5, "the killed message");
            Assert.Contains(_received, m => m is AddPlayerShotPointsMessage);
        }

        [Fact]
        public void ARemotePlayersGrenadeCooksByItsOwnGrenadeType()
        {
            Player remote = _fixture.OnGame(RemotePlayer);
            _fixture.OnGame(() =>
            {
                // Sets the remote player to a tactical (non-lethal) grenade that is being cooked
                // but is not yet ready to throw.
                remote.IsThrowingLethalGrenade = false;
                remote.ReadyToThrowGrenade = false;
                remote.PlayGrenadeAnim = true;
            });
            Thread.Sleep(2000);
            // The local player cooks a lethal grenade while the remote one's tactical grenade
            // passes the lethal auto-throw time.
            _fixture.KeyDown(Keys.E);
            Thread.Sleep(3000);
            bool ready = _fixture.OnGame(() => remote.ReadyToThrowGrenade);
            // E is released before the assert, so a failed check does not leave the key held down.
            _fixture.KeyUp(Keys.E);
            Assert.False(ready);
        }

        [Fact]
        public void MeleeHitsTheSecondPlayerInFront()
        {
            Player remote = _fixture.OnGame(RemotePlayer);
            _fixture.OnGame(() =>
            {
                Player me = _game.LocalPlayer;
                // Flattens the player's forward vector and normalizes it, so the remote player
                // ends up one unit ahead on level ground; for example (0, −0.6, −0.8) becomes (0,
                // 0, −0.8) and then (0, 0, −1).
                Vector3 forward = me.LocalToWorld.Forward;
                forward.Y = 0;
                forward.Normalize();
                remote.Dead = false;
                remote.Visible = true;
                remote.LocalPosition = me.LocalPosition + forward;
            });
            // V is the melee key; the hit only counts if the game sends PlayerHitMeleeMessage to
            // the second machine.
            _fixture.Press(Keys.V);
            _fixture.WaitUntil(() => Pump() && _received.OfType<PlayerHitMeleeMessage>().Any(), 5, "the melee hit");
        }

        [Fact]
        public void TheRpgTagstreakFiresARocketThatDetonatesForEveryone()
        {
            _fixture.OnGame(() =>
            {
                // Leaves RPG as the only streak and adds exactly the kills it needs, so it is
                // earned without playing a match.
                _game.PlayerStats.KillstreaksList.Clear();
                _game.PlayerStats.KillstreaksList.Add(KillStreaks.RPG);
                for (int i = 0; i < DRARAVAN.AvatarWarfare.UI.KillStreaksMenu.KillsRequired[(int)KillStreaks.RPG]; i++)
                    _game.GameScreen.HUD.killStreakManager.AddKill();
            });
            _fixture.Press(Keys.Up);
            // Waits for the weapon switch to finish, because firing while SwitchGuns is set would
            // not launch the rocket.
            _fixture.WaitUntil(() => _game.GameScreen.HUD.ActiveGun.ID == GunID.RPG && !_game.LocalPlayer.SwitchGuns, 10, "the RPG");
            _fixture.Click(1);
            _fixture.WaitUntil(() => Pump() && _received.OfType<FireRocketMessage>().Any(), 5, "the launch");
            // Both the launch and the detonation must reach the other machine.
            _fixture.WaitUntil(() => Pump() && _received.OfType<DetonateRocketMessage>().Any(), 10, "the blast");
        }

        [Theory]
        [InlineData(GrenadeTypes.Normal)]
        [InlineData(GrenadeTypes.Flash)]
        [InlineData(GrenadeTypes.Concussion)]
        [InlineData(GrenadeTypes.ECM)]
        public void TheSecondPlayersGrenadeBurstingBesideTheLocalPlayerHitsIt(GrenadeTypes type)
        {
            LocalNetworkGamer me = _peer.LocalGamers[0];
            Vector3 at = _fixture.OnGame(() => _game.LocalPlayer.LocalPosition + new Vector3(1, 1, 0));
            // The same grenade id is used in both messages, so the Explode below refers to the
            // grenade created here, one unit above and one unit to the side of the local player.
            _fixture.OnGame(() => GrenadeStateMessage.Send(me, 77, at, Vector3.Zero, GrenadeState.Create, type, TimeSpan.Zero));
            // The explosion is only sent after the game holds the grenade on the remote player.
            _fixture.WaitUntil(() => Pump() && RemotePlayer().Grenades.Count > 0, 5, "the grenade");
            _fixture.OnGame(() => GrenadeStateMessage.Send(me, 77, at, Vector3.Zero, GrenadeState.Explode, type, TimeSpan.Zero));
            _fixture.WaitUntil(() =>
            {
                Pump();
                switch (type)
                {
                    // Each type is checked by its own effect: damage or death for Normal, running
                    // flash or concussion timers, and the HUD's ECM timer for the default case.
                    case GrenadeTypes.Normal: return _game.GameScreen.HUD.PlayerHealth < 1 || _game.LocalPlayer.Dead;
                    case GrenadeTypes.Flash: return !_game.LocalPlayer.FlashTimer.Expired;
                    case GrenadeTypes.Concussion: return !_game.LocalPlayer.ConcussionTimer.Expired;
                    default: return !_game.GameScreen.HUD.ECMGrenadeTimer.Expired;
                }
            }, 5, "the " + type + " grenade's effect");
        }
    }
}
