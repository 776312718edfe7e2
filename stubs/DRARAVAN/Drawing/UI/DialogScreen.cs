// Stand-in for the absent DRARAVAN engine's DialogScreen: a message box with a title, a message and one button, closed with A.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Input;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// A box (the background texture, at least half the title-safe area, centred) showing the
    /// title, the word-wrapped message and the button. A or Start closes it (ClickSound). Shown
    /// with ScreenGroup.ShowDialogScreen.
    /// </summary>
    public class DialogScreen : Screen
    {
        private readonly string _title;
        private readonly string _buttonText;
        private readonly Texture2D _background;
        private readonly SpriteFont _font;
        private readonly TextRegionElement _message;

        /// <param name="buttonText">caption of the button; null shows "OK".</param>
        /// <param name="cancelable">not used: the game's dialogs are only closed with A.</param>
        /// <param name="drawBehind">true: the screens below stay drawn under the dialog.</param>
        public DialogScreen(string title, string message, string buttonText, bool cancelable, Texture2D background,
            SpriteFont font, bool drawBehind)
            : base(true, drawBehind)
        {
            _title = title;
            _buttonText = buttonText ?? "OK";
            _background = background;
            _font = font;
            _message = new TextRegionElement(font);
            _message.Text = message;
            _message.OutlineWidth = 1;
        }

        /// <summary>
        /// Offset of the title from the box's top-left corner.
        /// </summary>
        public Vector2 TitlePadding { private get; set; }

        /// <summary>
        /// Left/right margin of the message, and its gap below the title.
        /// </summary>
        public Vector2 DescriptionPadding { private get; set; }

        /// <summary>
        /// Offset of the button from the box's bottom-left corner.
        /// </summary>
        public Vector2 ButtonsPadding { private get; set; }

        /// <summary>
        /// Cue played when the dialog is shown.
        /// </summary>
        public string OpenSound { internal get; set; }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            if (controller.PressedButtons.A || controller.PressedButtons.Start)
            {
                PlaySound(ClickSound);
                PopMe();
            }
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle safe = device.Viewport.TitleSafeArea;
            int width = System.Math.Max(_background.Width, safe.Width / 2);
            int height = System.Math.Max(_background.Height, safe.Height / 2);
            Rectangle box = new Rectangle(safe.Center.X - width / 2, safe.Center.Y - height / 2, width, height);

            int lineHeight = _font.LineSpacing;
            Vector2 titlePosition = new Vector2(box.X, box.Y) + TitlePadding;
            Vector2 buttonPosition = new Vector2(box.X + ButtonsPadding.X, box.Bottom - ButtonsPadding.Y - lineHeight);

            _message.Location = new Vector2(box.X + DescriptionPadding.X, titlePosition.Y + lineHeight + DescriptionPadding.Y);
            _message.Size = new Vector2(box.Width - 2 * DescriptionPadding.X, buttonPosition.Y - _message.Location.Y);

            spriteBatch.Begin();
            spriteBatch.Draw(_background, box, Color.White);
            DrawingTools.DrawOutlinedText(spriteBatch, _font, _title, titlePosition, Color.White, Color.Black, 1);
            _message.Draw(device, spriteBatch, gameTime, false);
            if (ControllerImages.ButtonA != null)
            {
                spriteBatch.Draw(ControllerImages.ButtonA,
                    new Rectangle((int)buttonPosition.X, (int)buttonPosition.Y, lineHeight, lineHeight), Color.White);
            }
            DrawingTools.DrawOutlinedText(spriteBatch, _font, _buttonText, buttonPosition + new Vector2(lineHeight + 4, 0),
                Color.White, Color.Black, 1);
            spriteBatch.End();

            base.OnDraw(device, spriteBatch, gameTime);
        }
    }
}
