/*
 * Drives the front end and the in-match loadout with simulated key presses, then checks the
 * player's stats, the HUD and the current screen. Every read or write of game state goes through
 * _fixture.OnGame, which hands back the lambda's value. Navigation is done with Press, Choose and
 * WaitUntil calls whose order mirrors a player's path through the menus. Tests that switch off
 * trial mode or redirect the console put them back in finally blocks, so the next test in the
 * shared "Game" collection starts from the usual state.
 */
using System;
using System.IO;
using DRARAVAN;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.Drawing.UI;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Being in the xUnit collection named "Game" keeps these tests from running in parallel with
    /// the other classes in that collection.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture _fixture;
        readonly AvatarWarfareGame _game;

        public MenuTests(GameFixture fixture)
        {
            _fixture = fixture;
            _game = fixture.Game;
        }

        /// <summary>
        /// Calls ToMainMenu and returns the top front-end screen as a MenuScreen; the cast throws
        /// if some other screen is on top.
        /// </summary>
        MenuScreen MainMenu()
        {
            _fixture.ToMainMenu();
            return _fixture.OnGame(() => (MenuScreen)_game.FrontEnd._uiGroup.CurrentScreen);
        }

        /// <summary>
        /// Returns whatever front-end screen is current, with no cast, so callers can check its
        /// type or compare it by reference.
        /// </summary>
        Screen Top()
        {
            return _fixture.OnGame(() => _game.FrontEnd._uiGroup.CurrentScreen);
        }

        [Fact]
        public void TheLoadoutEquipsAPrimaryUnlockedByRank()
        {
            _fixture.InMatch();
            // Enough points for the AK47's rank, as if earned in earlier matches.
            _fixture.OnGame(() => _game.PlayerStats.TotalGamePoints = 100000);
            // Tab and then R open the loadout from the match; the wait covers the frames the
            // screen change takes.
            _fixture.Press(Keys.Tab);
            _fixture.Press(Keys.R);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is EquipScreenGroup, 5, "the loadout");
            _fixture.Press(Keys.Enter);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is PrimaryWeaponScreen, 5, "the primary list");
            // Down moves from the first entry of the primary list to the next one, which the
            // asserts expect to be the AK47.
            _fixture.Press(Keys.Down);
            _fixture.Press(Keys.Enter);
            Assert.Equal(GunID.AK47, _fixture.OnGame(() => _game.PlayerStats.PrimaryWeapon));
            // Checks the HUD's gun in slot 1 as well as the stats, so the choice must reach the
            // player's guns and not only the saved loadout.
            Assert.Equal(GunID.AK47, _fixture.OnGame(() => _game.GameScreen.HUD.PlayersGuns[1].ID));
            _fixture.Press(Keys.Escape);
            // Two Escapes leave the primary list and then the loadout, which returns to the
            // scoreboard.
            _fixture.Press(Keys.Escape);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is SummaryScreen, 5, "the scoreboard");
        }

        [Fact]
        public void OptionsShowTheControlsAndChangeTheMusicVolume()
        {
            _fixture.Choose(MainMenu(), MainMenuItems.Options);
            MenuScreen options = (MenuScreen)Top();
            _fixture.Choose(options, OptionsMenuItems.Controls);
            Assert.IsType<ControllerScreen>(Top());
            // Escape leaves the controls screen; the same options MenuScreen instance is reused
            // for the next Choose.
            _fixture.Press(Keys.Escape);

            _fixture.Choose(options, OptionsMenuItems.Settings);
            Assert.IsType<SettingsMenu>(Top());
            // Starts from a known volume of 0.5 so the change can be checked as a number.
            float volume = _fixture.OnGame(() => _game.PlayerStats.musicVolume = 0.5f);
            // Two S presses move down two rows to the music volume, and A lowers it by one step:
            // 0.5 becomes 0.4, which is compared to 3 decimal places.
            _fixture.Press(Keys.S);
            _fixture.Press(Keys.S);
            _fixture.Press(Keys.A);
            Assert.Equal(0.4f, _fixture.OnGame(() => _game.PlayerStats.musicVolume), 3);
            _fixture.Press(Keys.Escape);
            // Escape must return to the same options screen object and not a new one.
            Assert.Same(options, Top());
        }

        [Fact]
        public void TheAwardsScreenListsTheAchievementsAndAnAchievementPaysOnce()
        {
            _fixture.Choose(MainMenu(), MainMenuItems.Awards);
            Assert.IsType<AchievementScreen<AWPlayerStats>>(Top());
            _fixture.Press(Keys.Escape);

            // Takes a points baseline, then counts one M16 kill to meet an achievement's
            // condition.
            int points = _fixture.OnGame(() => _game.PlayerStats.TotalGamePoints);
            _fixture.OnGame(() => _game.PlayerStats.M16Kills++);
            _fixture.Frames(10);
            // The gain over the first 10 frames is the achievement's pay, for example 750 − 500 =
            // 250.
            int first = _fixture.OnGame(() => _game.PlayerStats.TotalGamePoints) - points;
            _fixture.Frames(10);
            Assert.InRange(first, 1, int.MaxValue);
            // After 10 more frames the total must still be baseline plus that one pay, so an
            // achievement that paid again would fail here.
            Assert.Equal(points + first, _fixture.OnGame(() => _game.PlayerStats.TotalGamePoints));
        }

        [Fact]
        public void PaidItemsOfferThePurchaseInTheTrialAndWorkOnceBought()
        {
            MenuScreen menu = MainMenu();
            // In trial mode (the default, which the outer finally restores) choosing High Scores
            // leaves the main menu on top.
            _fixture.Choose(menu, MainMenuItems.HighScores);
            Assert.Same(menu, Top());

            Guide.SimulateTrialMode = false;
            try
            {
                _fixture.Choose(menu, MainMenuItems.HighScores);
                Assert.IsType<HighScoresScreen>(Top());
                // The player's own stats object must be among the listed scores.
                Assert.Contains(_fixture.OnGame(() => _game.PlayerStats), _fixture.OnGame(() => _game.HighScores.Scores));
                _fixture.Press(Keys.Escape);

                // A typed promo code can't be checked here, so it is refused.
                TextReader input = Console.In;
                TextWriter output = Console.Out;
                StringWriter shown = new StringWriter();
                // The redeem screen reads the typed code from Console.In and writes its answer to
                // Console.Out, so both are swapped for in-memory streams.
                Console.SetIn(new StringReader("AWUnlockAll\n"));
                Console.SetOut(shown);
                try
                {
                    _fixture.Choose(menu, MainMenuItems.Redeem);
                    // Waits on the captured output until the refusal text shows up.
                    _fixture.WaitUntil(() => shown.ToString().Contains("Invalid Code"), 10, "the refusal");
                }
                finally
                {
                    // Puts back the real console streams even if the wait times out.
                    Console.SetIn(input);
                    Console.SetOut(output);
                }
                Assert.False(_fixture.OnGame(() => _game.FrontEnd.PromoCodes[(int)PromoCodeIds.UnlockAll].Redeemed));
            }
            finally
            {
                // Returns the game to trial mode for the tests that follow.
                Guide.SimulateTrialMode = true;
            }
        }

        /// <summary>
        /// Opens the loadout in a match with enough points for every rank, moves down `downs` rows
        /// and opens that row: 4 reaches the perks menu and 5 the tagstreaks menu.
        /// </summary>
        void OpenLoadoutEntry(int downs)
        {
            _fixture.InMatch();
            _fixture.OnGame(() => _game.PlayerStats.TotalGamePoints = 100000);
            _fixture.Press(Keys.Tab);
            _fixture.Press(Keys.R);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is EquipScreenGroup, 5, "the loadout");
            // K pushes the right stick down.
            for (int i = 0; i < downs; i++)
                _fixture.Press(Keys.K);
            _fixture.Press(Keys.Enter);
        }

        /// <summary>
        /// Leaves the opened loadout entry and then the loadout, then waits for the scoreboard.
        /// </summary>
        void CloseLoadout()
        {
            _fixture.Press(Keys.Escape);
            _fixture.Press(Keys.Escape);
            _fixture.WaitUntil(() => _game.GameScreen._uiGroup.CurrentScreen is SummaryScreen, 5, "the scoreboard");
        }

        [Fact]
        public void ThePerksMenuEquipsAnUnlockedPerk()
        {
            OpenLoadoutEntry(4);
            Assert.True(_fixture.OnGame(() => _game.GameScreen._uiGroup.CurrentScreen is PerksMenu));
            // Clears the perk first so the Enter below is what equips one.
            _fixture.OnGame(() => _game.PlayerStats.Perk = Perks.None);
            _fixture.Press(Keys.Enter);
            // Checks the local player and not only the stats, so the chosen perk must reach the
            // player.
            Assert.Equal(Perks.SleightOfHand, _fixture.OnGame(() => _game.LocalPlayer.Perk));
            CloseLoadout();
        }

        [Fact]
        public void TheTagstreaksMenuTogglesAStreakInAndOut()
        {
            OpenLoadoutEntry(5);
            Assert.True(_fixture.OnGame(() => _game.GameScreen._uiGroup.CurrentScreen is KillStreaksMenu));
            // With an empty list, the first Enter adds the highlighted Ammo streak and the second
            // takes it out again.
            _fixture.OnGame(() => _game.PlayerStats.KillstreaksList.Clear());
            _fixture.Press(Keys.Enter);
            Assert.Equal(new[] { KillStreaks.Ammo }, _fixture.OnGame(() => _game.PlayerStats.KillstreaksList.ToArray()));
            _fixture.Press(Keys.Enter);
            Assert.Empty(_fixture.OnGame(() => _game.PlayerStats.KillstreaksList));
            CloseLoadout();
        }

        [Fact]
        public void PlayerDataIsSavedAndADamagedSaveStartsFresh()
        {
            _fixture.ToMainMenu();
            string gamerTag = _fixture.OnGame(() => _game.PlayerStats.GamerTag);
            // Saves shots fired and one tagstreak, replaces the stats with a fresh object and
            // loads them back; the 4321 must survive the round trip.
            Assert.Equal(4321, _fixture.OnGame(() =>
            {
                _game.PlayerStats.M16ShotsFired = 4321;
                _game.PlayerStats.KillstreaksList.Clear();
                _game.PlayerStats.KillstreaksList.Add(KillStreaks.UAV);
                _game.SavePlayerStats(_game.PlayerStats);
                _game.PlayerStats = new AWPlayerStats();
                _game.LoadPlayerData();
                return _game.PlayerStats.M16ShotsFired;
            }));

            // Loading the same save twice into one object keeps one copy of its tagstreaks.
            Assert.Single(_fixture.OnGame(() =>
            {
                AWPlayerStats stats = new AWPlayerStats();
                for (int i = 0; i < 2; i++)
                    _game.SaveDevice.Load("stats.sav", stream => stats.Load(new BinaryReader(stream)));
                return stats.KillstreaksList;
            }));

            Assert.Equal(0, _fixture.OnGame(() =>
            {
                // Overwrites the save with three bytes that are not valid stats, so loading must
                // give fresh stats with zero shots fired.
                _game.SaveDevice.SaveRaw("stats.sav", stream => stream.Write(new byte[] { 1, 2, 3 }, 0, 3));
                _game.LoadPlayerData();
                return _game.PlayerStats.M16ShotsFired;
            }));
            // The gamer tag taken before the damage must still be set after the fresh start.
            Assert.Equal(gamerTag, _fixture.OnGame(() => _game.PlayerStats.GamerTag));
        }

        [Fact]
        public void APromoCodeFileSavedWithoutTheIntegrityCheckRedeemsNoCode()
        {
            _fixture.ToMainMenu();
            Assert.False(_fixture.OnGame(() =>
            {
                // Writes a promo code file by hand through Save with both flags false: a count of
                // 1 followed by the UnlockAll code.
                _game.SaveDevice.Save("promocodes.sav", false, false, stream =>
                {
                    BinaryWriter writer = new BinaryWriter(stream);
                    writer.Write(1);
                    writer.Write(_game.FrontEnd.PromoCodes[(int)PromoCodeIds.UnlockAll].FriendlyUserCode);
                    writer.Flush();
                });
                // Re-reads the promo codes from that file, then deletes it so no later test loads
                // it.
                _game.FrontEnd.InitPromoCodes(Screen.CurrentGamer, _game.SaveDevice);
                _game.SaveDevice.Delete("promocodes.sav");
                return _game.FrontEnd.PromoCodes[(int)PromoCodeIds.UnlockAll].Redeemed;
            }));
        }
    }
}
