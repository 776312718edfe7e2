using DRARAVAN.AvatarWarfare;
using DRARAVAN.AvatarWarfare.UI;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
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
            AvatarWarfareGame game = _fixture.Game;
            _fixture.WaitUntil(() => game.FrontEnd != null && game.ScreenManager.CurrentScreen == game.FrontEnd && game.FrontEnd._uiGroup.CurrentScreen is StartScreen, 120, "the start screen");

            _fixture.Press(Keys.Enter);
            _fixture.WaitUntil(() => Gamer.SignedInGamers.Count == 1, 10, "the sign-in");

            _fixture.Press(Keys.Enter);
            _fixture.WaitUntil(() => game.FrontEnd._uiGroup.CurrentScreen is MainMenu, 30, "the main menu");
            Assert.Equal(Gamer.SignedInGamers[0].Gamertag, game.PlayerStats.GamerTag);
        }
    }
}
