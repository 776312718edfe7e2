// Stand-in for the absent DRARAVAN engine's AchievementScreen: the list of a player's achievements with their progress.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Input;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// Lists every achievement of the manager: name, description, a progress bar and the
    /// progress message. Up/down (D-pad or left stick) moves the highlight and scrolls the
    /// list; B or Back goes back. ClickSound plays on each.
    /// </summary>
    public class AchievementScreen<T> : Screen where T : PlayerStats
    {
        private const int BarWidth = 300;

        private readonly AchievementManager<T> _manager;
        private readonly SpriteFont _titleFont;
        private readonly SpriteFont _descriptionFont;
        private readonly Texture2D _white;
        private int _selected;

        /// <param name="white">a white texture, stretched for the highlight and the progress bars.</param>
        public AchievementScreen(AchievementManager<T> manager, SpriteFont titleFont, SpriteFont descriptionFont, Texture2D white)
            : base(true, false)
        {
            _manager = manager;
            _titleFont = titleFont;
            _descriptionFont = descriptionFont;
            _white = white;
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            if (controller.PressedDPad.Down || StickPushed(controller, -1f))
            {
                if (_selected < _manager.Count - 1)
                {
                    _selected++;
                    PlaySound(ClickSound);
                }
            }
            else if (controller.PressedDPad.Up || StickPushed(controller, 1f))
            {
                if (_selected > 0)
                {
                    _selected--;
                    PlaySound(ClickSound);
                }
            }

            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                PlaySound(ClickSound);
                PopMe();
            }
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle safe = device.Viewport.TitleSafeArea;
            int barHeight = _descriptionFont.LineSpacing / 2;
            int entryHeight = _titleFont.LineSpacing + _descriptionFont.LineSpacing + barHeight + 12;
            int perPage = Math.Max(1, safe.Height / entryHeight);
            int first = Math.Max(0, Math.Min(_selected - perPage / 2, _manager.Count - perPage));

            spriteBatch.Begin();
            spriteBatch.Draw(_white, device.Viewport.Bounds, new Color(0, 0, 0, 200));

            int y = safe.Top;
            for (int i = first; i < _manager.Count && i < first + perPage; i++)
            {
                AchievementManager<T>.Achievement achievement = _manager[i];

                if (i == _selected)
                {
                    spriteBatch.Draw(_white, new Rectangle(safe.Left, y, safe.Width, entryHeight - 4), new Color(60, 60, 60, 160));
                }

                int x = safe.Left + 10;
                Color nameColor = achievement.Achieved ? Color.White : Color.Gray;
                DrawingTools.DrawOutlinedText(spriteBatch, _titleFont, achievement.Name, new Vector2(x, y), nameColor, Color.Black, 1);
                int lineY = y + _titleFont.LineSpacing;
                DrawingTools.DrawOutlinedText(spriteBatch, _descriptionFont, achievement.Description, new Vector2(x, lineY), Color.White, Color.Black, 1);
                lineY += _descriptionFont.LineSpacing;

                float progress = MathHelper.Clamp(achievement.ProgressTowardsUnlock, 0f, 1f);
                spriteBatch.Draw(_white, new Rectangle(x, lineY, BarWidth, barHeight), Color.DimGray);
                spriteBatch.Draw(_white, new Rectangle(x, lineY, (int)(BarWidth * progress), barHeight),
                    achievement.Achieved ? Color.LimeGreen : Color.CornflowerBlue);
                string message = achievement.ProgressTowardsUnlockMessage;
                if (!string.IsNullOrEmpty(message))
                {
                    DrawingTools.DrawOutlinedText(spriteBatch, _descriptionFont, message,
                        new Vector2(x + BarWidth + 10, lineY + barHeight / 2 - _descriptionFont.LineSpacing / 2), Color.White, Color.Black, 1);
                }

                y += entryHeight;
            }
            spriteBatch.End();

            base.OnDraw(device, spriteBatch, gameTime);
        }
    }
}
