/*
 * Draws the game's high score list over a 60% black overlay, one row per entry in list order, and
 * calls PopMe on B or Back. Rows whose gamertag matches the local player's stats are drawn in
 * burnt orange, the rest in light turquoise. Unlike ControllerScreen it overrides Draw instead of
 * OnDraw and places the title at a fixed y of 130 instead of relative to the title-safe top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Audio;
using DRARAVAN.Input;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;

namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// The high score list: rank, gamertag and points of each entry, best first. B returns.
    /// </summary>
    class HighScoresScreen : Screen
    {
        AvatarWarfareGame _game;

        public HighScoresScreen(AvatarWarfareGame game)
            : base(true, true)
        {
            _game = game;
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                SoundManager.Instance.PlayInstance("Click");
                PopMe();
            }

            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            Vector2 position = new Vector2(titleSafeArea.Left + 40, 130);

            spriteBatch.Begin();
            spriteBatch.Draw(_game.DummyTexture, device.Viewport.Bounds, new Color(0, 0, 0, 0.6f));
            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, "High Scores", position, AWColors.MenuLightTurquoise, Color.Black, 1);
            position.Y += _game._largeSpaceFont.LineSpacing;
            // The list is read on every draw, so changes to it appear without reopening the
            // screen; an empty list draws only the title.
            for (int i = 0; i < _game.HighScores.Scores.Count; i++)
            {
                AWPlayerStats stats = _game.HighScores.Scores[i];
                // Matching is plain gamertag equality, so every entry carrying the local tag is
                // highlighted.
                Color color = stats.GamerTag == _game.PlayerStats.GamerTag ? AWColors.MenuBurntOrange : AWColors.MenuLightTurquoise;
                // The shown rank is the index plus one: entry 0 shows "1.".
                DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, (i + 1) + ".", position, color, Color.Black, 1);
                DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, stats.GamerTag, position + new Vector2(60, 0), color, Color.Black, 1);
                // The points column shows HighScoresListPoints; the three columns sit at x offsets
                // 0, 60 and 460.
                DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, stats.HighScoresListPoints.ToString(), position + new Vector2(460, 0), color, Color.Black, 1);
                position.Y += _game._smallFont.LineSpacing;
            }
            spriteBatch.End();

            base.Draw(device, spriteBatch, gameTime);
        }
    }
}
