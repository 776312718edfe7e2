using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Audio;
using DRARAVAN.Input;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;

namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// Shows what each controller button does, with the keyboard key that stands in for it when
    /// no pad is connected. B returns.
    /// </summary>
    class ControllerScreen : Screen
    {
        static readonly string[,] Controls =
        {
            { "Left Stick", "W A S D", "Move" },
            { "Right Stick", "Mouse, I J K L", "Look" },
            { "Right Trigger", "Left Mouse Button", "Shoot" },
            { "Left Trigger", "Right Mouse Button", "Aim Down The Sights" },
            { "X", "R", "Reload" },
            { "Y", "F", "Switch Gun" },
            { "A", "Space", "Jump" },
            { "Left Stick Click", "Left Shift", "Sprint" },
            { "Right Stick Click", "V", "Melee" },
            { "Right Bumper", "E", "Lethal Grenade" },
            { "Left Bumper", "Q", "Tactical Grenade" },
            { "D-Pad Up", "Up Arrow", "Use Tagstreak" },
            { "Back", "Tab", "Scoreboard" },
            { "Start", "Enter", "Pause" },
        };

        AvatarWarfareGame _game;
        bool _inGame;

        public ControllerScreen(AvatarWarfareGame game, bool inGame)
            : base(true, true)
        {
            _game = game;
            _inGame = inGame;
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            // Either button leaves after the click sound; base input handling still runs
            // afterwards in the same call.
            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                SoundManager.Instance.PlayInstance("Click");
                PopMe();
            }

            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            // The title starts 40 right and 20 below the title-safe corner, so a title-safe area
            // at (64, 36) puts it at (104, 56).
            Vector2 position = new Vector2(titleSafeArea.Left + 40, titleSafeArea.Top + 20);
            SpriteFont font = _game._smallFont;

            spriteBatch.Begin();
            // In a match the game shows through; in the front end the menu frame is covered.
            spriteBatch.Draw(_game.DummyTexture, device.Viewport.Bounds, new Color(0, 0, 0, _inGame ? 0.6f : 0.9f));
            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, "Controls", position, AWColors.MenuLightTurquoise, Color.Black, 1);
            // Rows start one large-font line below the title, then step down by the small font's
            // line spacing.
            position.Y += _game._largeSpaceFont.LineSpacing;
            for (int i = 0; i < Controls.GetLength(0); i++)
            {
                DrawingTools.DrawOutlinedText(spriteBatch, font, Controls[i, 0], position, AWColors.MenuLightTurquoise, Color.Black, 1);
                DrawingTools.DrawOutlinedText(spriteBatch, font, Controls[i, 1], position + new Vector2(300, 0), AWColors.MenuDarkTurquoise, Color.Black, 1);
                DrawingTools.DrawOutlinedText(spriteBatch, font, Controls[i, 2], position + new Vector2(600, 0), AWColors.MenuBurntOrange, Color.Black, 1);
                position.Y += font.LineSpacing;
            }
            spriteBatch.End();

            // The base draw runs after End, outside this sprite batch.
            base.OnDraw(device, spriteBatch, gameTime);
        }
    }
}
