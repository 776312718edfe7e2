/*
 * Drives the shared game end to end through the fixture, as a player would. Each test first calls
 * InMatch, so it starts from a spawned local player whatever state the previous test left. It then
 * acts through keys or clicks and reads results through OnGame on the game thread. Timed waits,
 * rather than fixed delays, absorb the frames that input takes to arrive.
 */
using System;
using System.Linq;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.AvatarWarfare.Weapons;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class MatchTests
    {
        readonly GameFixture _fixture;
        readonly AvatarWarfareGame _game;

        public MatchTests(GameFixture fixture)
        {
            _fixture = fixture;
            _game = fixture.Game;
        }

        [Fact]
        public void PracticeHostsAMatchWhereSpaceSpawnsThePlayer()
        {
            _fixture.InMatch();
            Assert.False(_fixture.OnGame(() => _game.LocalPlayer.Dead));
            // InMatch starts the match through PlayLocally, and this checks that the game's
            // session reports this instance as host.
            Assert.True(_fixture.OnGame(() => _game.CurrentNetworkSession.IsHost));
        }

        [Fact]
        public void WalkingMovesThePlayerOverTheFloor()
        {
            _fixture.InMatch();
            Vector3 start = _fixture.OnGame(() => _game.LocalPlayer.LocalPosition);
            _fixture.Hold(Keys.W, 40);
            Vector3 end = _fixture.OnGame(() => _game.LocalPlayer.LocalPosition);
            // Walking is measured in the X-Z plane and must exceed 0.5 units after 40 frames of W.
            // Y must stay within 0.2, so the player neither fell nor rose.
            Assert.True(Vector2.Distance(new Vector2(start.X, start.Z), new Vector2(end.X, end.Z)) > 0.5f, "the player did not walk");
            Assert.InRange(end.Y, start.Y - 0.2f, start.Y + 0.2f);
        }

        [Fact]
        public void ClickingShootsTheActiveGun()
        {
            _fixture.InMatch();
            // The gun is fetched once, so the round count after the click is read from the same
            // gun object.
            GunClass gun = _fixture.OnGame(() => _game.GameScreen.HUD.ActiveGun);
            int rounds = _fixture.OnGame(() => gun.RoundsInClip);
            _fixture.Click(1);
            Assert.True(_fixture.OnGame(() => gun.RoundsInClip) < rounds, "no round was fired");
        }

        [Fact]
        public void HoldingAndReleasingTheGrenadeKeyThrowsAGrenade()
        {
            _fixture.InMatch();
            int thrown = _fixture.OnGame(() => _game.PlayerStats.GrenadesThrown);
            // The grenade count is only awaited after the key is released, for up to 10 seconds.
            _fixture.Hold(Keys.E, 30);
            _fixture.WaitUntil(() => _game.PlayerStats.GrenadesThrown > thrown, 10, "the throw");
        }

        [Fact]
        public void TabShowsTheScoreboardAndEnterPausesTheMatch()
        {
            _fixture.InMatch();
            // Tab toggles the scoreboard on, and the second press turns it off again.
            _fixture.Press(Keys.Tab);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is SummaryScreen, 5, "the scoreboard");
            _fixture.Press(Keys.Tab);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is InGameHUD, 5, "the HUD");

            // Enter opens the in-game menu, and choosing Return goes back to the HUD.
            _fixture.Press(Keys.Enter);
            InGameMenu menu = _fixture.OnGame(() => _game.GameScreen._uiGroup.CurrentScreen as InGameMenu);
            Assert.NotNull(menu);
            _fixture.Choose(menu, InGameMenuItems.Return);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is InGameHUD, 5, "the HUD");
        }

        [Fact]
        public void TheRoundEndsInAReviewAndTheHostStartsTheNextRoundWithTheLoadoutOpen()
        {
            _fixture.InMatch();
            // Advancing the round timer by its whole MaxTime ends the round at once instead of
            // waiting it out.
            _fixture.OnGame(() => _game.GameTimeTimer.Update(_game.GameTimeTimer.MaxTime));
            _fixture.WaitUntil(() => _game.CurrentGameState == GameState.Review && _game.GameScreen._uiGroup.CurrentScreen is SummaryScreen, 5, "the review");
            _fixture.Press(Keys.R);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is EquipScreenGroup, 5, "the loadout");
            // Replacing the summary timer with a half-second one-shot brings the next round within
            // the 5-second wait.
            _fixture.OnGame(() => _game.GameScreen.SummaryScreen.Timer = new DRARAVAN.Timers.OneShotTimer(TimeSpan.FromSeconds(0.5)));
            _fixture.WaitUntil(() => _game.CurrentGameState == GameState.Playing, 5, "the next round");
            _fixture.Press(Keys.Escape);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is InGameHUD, 5, "the HUD");
            // More than ten minutes left, right after a round ran out, shows the time was reset
            // for the new round.
            Assert.True(_fixture.OnGame(() => _game.GameTimeLeft) > TimeSpan.FromMinutes(10));
        }

        [Fact]
        public void AnEarnedTagstreakIsUsedWithUp()
        {
            _fixture.InMatch();
            _fixture.OnGame(() =>
            {
                // UAV is the only listed streak, and its KillsRequired kills are added. UAVenabled
                // must stay false until Up uses the streak.
                _game.PlayerStats.KillstreaksList.Clear();
                _game.PlayerStats.KillstreaksList.Add(KillStreaks.UAV);
                for (int i = 0; i < KillStreaksMenu.KillsRequired[(int)KillStreaks.UAV]; i++)
                    _game.GameScreen.HUD.killStreakManager.AddKill();
            });
            Assert.False(_fixture.OnGame(() => _game.GameScreen.HUD.UAVenabled));
            _fixture.Press(Keys.Up);
            _fixture.WaitUntil(() => _game.GameScreen.HUD.UAVenabled, 5, "the UAV");
        }
    }
}
