/*
 * Draws the title screen over the single-player start screen base: the game logo centred in the
 * title-safe area, a prompt just below it, a line of text centred along the bottom edge and the
 * version string in the top-left corner, all white with a one-pixel black outline.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.UI;

namespace DRARAVAN.AvatarWarfare.UI
{
    public class StartScreen : SinglePlayerStartScreen
    {
        AvatarWarfareGame _game;
        string _versionString;
       
        public SpriteFont _largeFont;

        public StartScreen()
            : base(false)
        {
            _game = AvatarWarfareGame.Instance;
            // Built once here so each frame's draw reuses the same string.
            _versionString = "Version " + _game.Version;
            _largeFont = _game._largeSpaceFont;
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Every position below is taken from the title-safe rectangle so nothing is drawn
            // outside the visible part of the screen.
            Rectangle safeArea = device.Viewport.TitleSafeArea;
            spriteBatch.Begin();

            spriteBatch.Draw(_game.Logo, new Vector2(safeArea.Center.X - _game.Logo.Width / 2,
                safeArea.Center.Y - _game.Logo.Height / 2), Color.White);
            
            Vector2 size;
            
            string addressText = "www.arena-shooter.example";
            size = _game._myriadMed.MeasureString(addressText);
            // Subtracting the measured height puts the text's lower edge on the safe area's
            // bottom.
            DRARAVAN.Drawing.DrawingTools.DrawOutlinedText(
                spriteBatch,
                _game._myriadMed,
                addressText,
                new Vector2(safeArea.Center.X - (size.X / 2), safeArea.Bottom - size.Y),
                Color.White,
                Color.Black,
                1);

            size = _largeFont.MeasureString("Press Start");
            // The prompt's top sits at the logo's lower edge, since the logo is centred vertically
            // on the safe area.
            DRARAVAN.Drawing.DrawingTools.DrawOutlinedText(
                spriteBatch,
                _largeFont,
                "Press Start",
                new Vector2(safeArea.Center.X - (size.X / 2), safeArea.Center.Y + (_game.Logo.Height / 2)),
                Color.White,
                Color.Black,
                1);

            DRARAVAN.Drawing.DrawingTools.DrawOutlinedText(
                spriteBatch,
                _game._consoleFont,
                _versionString,
                new Vector2(safeArea.Left, safeArea.Top),
                Color.White,
                Color.Black,
                1);

 
            spriteBatch.End();
            base.OnDraw(device, spriteBatch, gameTime);
        }

    }
}
