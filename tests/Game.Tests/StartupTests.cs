/*
 * Checks the start-screen flow: signing in through the start screen loads that gamer's stats, and
 * signing out during a match ends it.
 */
using DRARAVAN.AvatarWarfare;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.Drawing.UI;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StartupTests
    {
        readonly GameFixture _fixture;

        public StartupTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void StartKeySignsInThenOpensTheMainMenu()
        {
            // From the start screen: the first Start signs in, the second loads the player and
            // opens the main menu.
            _fixture.ToMainMenu();
            // The loaded stats must carry the first signed-in gamer's gamertag.
            Assert.Equal(Gamer.SignedInGamers[0].Gamertag, _fixture.OnGame(() => _fixture.Game.PlayerStats.GamerTag));
        }

        [Fact]
        public void SigningOutDuringAMatchEndsItAndShowsTheStartScreen()
        {
            _fixture.InMatch();
            // Signs out the local profile while the match is running.
            _fixture.OnGame(() => SignedInGamer.SignOutLocalProfile());
            _fixture.WaitUntil(() => _fixture.Game.CurrentGameState == GameState.InMenus && _fixture.Game.FrontEnd._uiGroup.CurrentScreen is StartScreen, 10, "the start screen");
            // Afterwards no player index stays selected and the network session is gone.
            Assert.Null(_fixture.OnGame(() => Screen.SelectedPlayerIndex));
            Assert.Null(_fixture.OnGame(() => _fixture.Game.CurrentNetworkSession));
        }
    }
}
