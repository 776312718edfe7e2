// Stand-in for the absent DRARAVAN engine's MenuScreen: a vertical list of items, focus moved with the D-pad or left stick, A (or Start) chooses, B goes back.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Input;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// A menu: items laid out one per line inside DrawArea. Up/down on the D-pad or the left stick
    /// moves the focus over the visible items (wrapping, SelectSound, OnMenuItemFocus); A or
    /// Start raises MenuItemSelected (ClickSound); B pops the menu (ClickSound).
    /// </summary>
    public class MenuScreen : Screen
    {
        private readonly SpriteFont _font;
        private readonly Color _textColor;
        private readonly Color _selectedColor;
        private readonly List<MenuItemElement> _items = new List<MenuItemElement>();
        private MenuItemElement _focused;

        /// <summary>
        /// How the items sit across DrawArea: centred, the one way the game lays out menus.
        /// </summary>
        public enum HorizontalAlignmentTypes
        {
            Center,
        }

        /// <summary>
        /// How the items sit down DrawArea: from the top, the one way the game lays out menus.
        /// </summary>
        public enum VerticalAlignmentTypes
        {
            Top,
        }

        /// <param name="drawBehind">true: the screens below stay drawn under the menu.</param>
        public MenuScreen(SpriteFont font, Color textColor, Color selectedColor, bool drawBehind)
            : base(true, drawBehind)
        {
            _font = font;
            _textColor = textColor;
            _selectedColor = selectedColor;
        }

        /// <summary>
        /// Where the items are laid out; empty uses the title-safe area.
        /// </summary>
        public Rectangle DrawArea { get; set; }

        public HorizontalAlignmentTypes HorizontalAlignment { get; set; }

        public VerticalAlignmentTypes VerticalAlignment { get; set; }

        /// <summary>
        /// Pixels added to the font's line spacing between items (negative packs them closer).
        /// </summary>
        public int LineSpacing { get; set; }

        /// <summary>
        /// Cue played when the focus moves.
        /// </summary>
        public string SelectSound { get; set; }

        public event EventHandler<SelectedMenuItemArgs> MenuItemSelected;

        public MenuItemElement AddMenuItem(string text, object tag)
        {
            return AddMenuItem(text, null, tag);
        }

        public MenuItemElement AddMenuItem(string text, string description, object tag)
        {
            MenuItemElement item = new MenuItemElement(text, description, tag);
            _items.Add(item);
            return item;
        }

        /// <summary>
        /// Called when an item gets the focus (also for the first item focused).
        /// </summary>
        protected virtual void OnMenuItemFocus(MenuItemElement selectedControl)
        {
        }

        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
            EnsureFocus();
            base.OnUpdate(game, gameTime);
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            EnsureFocus();

            if (_focused != null)
            {
                if (controller.PressedDPad.Down || StickPushed(controller, -1f))
                {
                    MoveFocus(1);
                }
                else if (controller.PressedDPad.Up || StickPushed(controller, 1f))
                {
                    MoveFocus(-1);
                }

                if (controller.PressedButtons.A || controller.PressedButtons.Start)
                {
                    PlaySound(ClickSound);
                    EventHandler<SelectedMenuItemArgs> selected = MenuItemSelected;
                    if (selected != null)
                    {
                        selected(this, new SelectedMenuItemArgs(_focused));
                    }
                    return;
                }
            }

            if (controller.PressedButtons.B)
            {
                PlaySound(ClickSound);
                PopMe();
            }
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle area = DrawArea.IsEmpty ? device.Viewport.TitleSafeArea : DrawArea;

            List<MenuItemElement> shown = _items.FindAll(delegate(MenuItemElement item) { return item.Visible; });
            if (shown.Count > 0)
            {
                int step = _font.LineSpacing + LineSpacing;
                float y = area.Top;

                spriteBatch.Begin();
                foreach (MenuItemElement item in shown)
                {
                    float x = area.Center.X - _font.MeasureString(item.Text).X / 2f;
                    Color color = item.TextColor ?? (item == _focused ? _selectedColor : _textColor);
                    DrawingTools.DrawOutlinedText(spriteBatch, _font, item.Text, new Vector2((int)x, (int)y), color, Color.Black, 1);
                    y += step;
                }
                spriteBatch.End();
            }

            base.OnDraw(device, spriteBatch, gameTime);
        }

        /// <summary>
        /// Keeps the focus on a visible item: the first one when there is no focus yet, the next
        /// one when the focused item was hidden.
        /// </summary>
        private void EnsureFocus()
        {
            if (_focused != null && _focused.Visible)
            {
                return;
            }

            int start = _focused == null ? 0 : Math.Max(0, _items.IndexOf(_focused));
            for (int n = 0; n < _items.Count; n++)
            {
                MenuItemElement item = _items[(start + n) % _items.Count];
                if (item.Visible)
                {
                    _focused = item;
                    OnMenuItemFocus(item);
                    return;
                }
            }
            _focused = null;
        }

        private void MoveFocus(int direction)
        {
            int index = _items.IndexOf(_focused);
            for (int n = 1; n < _items.Count; n++)
            {
                MenuItemElement item = _items[((index + direction * n) % _items.Count + _items.Count) % _items.Count];
                if (item.Visible)
                {
                    if (item != _focused)
                    {
                        _focused = item;
                        PlaySound(SelectSound);
                        OnMenuItemFocus(item);
                    }
                    return;
                }
            }
        }
    }
}
