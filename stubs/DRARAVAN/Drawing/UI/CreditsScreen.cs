// Stand-in for the absent DRARAVAN engine's CreditsScreen: credit lines scrolling up the screen.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Input;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// Credit lines, centred, scrolling up from the bottom of the screen and starting again once
    /// the last has left the top. A, B or Back goes back (ClickSound).
    /// </summary>
    public class CreditsScreen : Screen
    {
        private const float PixelsPerSecond = 60f;

        private readonly SpriteFont _headerFont;
        private readonly SpriteFont _itemFont;
        private readonly List<KeyValuePair<string, ItemTypes>> _items = new List<KeyValuePair<string, ItemTypes>>();
        private float _scrolled;

        public enum ItemTypes
        {
            Header,
            Item,
        }

        /// <param name="smallFont">not used: the game's credits have headers and items only.</param>
        /// <param name="acceptsInput">true: gets the input and blocks the screens below.</param>
        /// <param name="drawBehind">true: the screens below stay drawn under the credits.</param>
        public CreditsScreen(SpriteFont headerFont, SpriteFont itemFont, SpriteFont smallFont, bool acceptsInput, bool drawBehind)
            : base(acceptsInput, drawBehind)
        {
            _headerFont = headerFont;
            _itemFont = itemFont;
        }

        public void AddCreditsItem(string text)
        {
            AddCreditsItem(text, ItemTypes.Item);
        }

        public void AddCreditsItem(string text, ItemTypes type)
        {
            _items.Add(new KeyValuePair<string, ItemTypes>(text, type));
        }

        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
            _scrolled += PixelsPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
            base.OnUpdate(game, gameTime);
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            if (controller.PressedButtons.A || controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                PlaySound(ClickSound);
                PopMe();
            }
        }

        public override void OnPoped()
        {
            _scrolled = 0;
            base.OnPoped();
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle bounds = device.Viewport.Bounds;

            float total = 0;
            foreach (KeyValuePair<string, ItemTypes> item in _items)
            {
                total += FontOf(item.Value).LineSpacing;
            }
            if (_scrolled > bounds.Height + total)
            {
                _scrolled = 0;
            }

            spriteBatch.Begin();
            float y = bounds.Bottom - _scrolled;
            foreach (KeyValuePair<string, ItemTypes> item in _items)
            {
                SpriteFont font = FontOf(item.Value);
                if (y + font.LineSpacing > bounds.Top && y < bounds.Bottom)
                {
                    float width = font.MeasureString(item.Key).X;
                    DrawingTools.DrawOutlinedText(spriteBatch, font, item.Key, new Vector2((int)(bounds.Center.X - width / 2), (int)y),
                        item.Value == ItemTypes.Header ? Color.Gold : Color.White, Color.Black, 1);
                }
                y += font.LineSpacing;
            }
            spriteBatch.End();

            base.OnDraw(device, spriteBatch, gameTime);
        }

        private SpriteFont FontOf(ItemTypes type)
        {
            return type == ItemTypes.Header ? _headerFont : _itemFont;
        }
    }
}
