/*
 * Options menu screen with Controls, Settings and Back entries, a description panel on the right
 * and the game logo above it. Focusing an item shows its description in the panel. Selecting one
 * pushes a sub-screen onto the shared screen group or pops this menu. The sub-screens are built
 * once in the constructor and pushed again on each selection.
 */
using System;
using DRARAVAN.Drawing.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.UI
{
    class OptionsMenu : MenuScreen
    {

        AvatarWarfareGame _game;

        TextRegionElement _descriptionText;

        ControllerScreen _controllerScreen;
        SettingsMenu _settingsMenu;
        AWCreditsScreen _creditsScreen;

        SpriteBatch SpriteBatch;
        ScreenGroup _uiGroup;

        static Texture2D _background;


        /// <summary>
        /// Loads the background frame once for all instances through the game singleton, so
        /// AvatarWarfareGame.Instance must exist before the first OptionsMenu is created.
        /// </summary>
        static OptionsMenu()
        {
            _background = AvatarWarfareGame.Instance.Content.Load<Texture2D>(@"UI\MainMenu_Frame");
        }

        public OptionsMenu(AvatarWarfareGame game, ScreenGroup uiGroup, SpriteBatch spriteBatch)
            :base(game._largeFont,
            AWColors.MenuBlue,
            Color.White,
            false)
        {
            SpriteBatch = spriteBatch;
            _uiGroup = uiGroup;

            _game = game;

           

            _descriptionText = new TextRegionElement(_game._menuDescriptionFont);
             

            Rectangle titleSafeArea = _game.GraphicsDevice.Viewport.TitleSafeArea;
            // Width used for the description panel's layout, measured from x 640 to the right edge
            // of the title safe area.
            float logoWidth = titleSafeArea.Right - 640;
            // Logo height scaled to that width: for a 584x131 logo and 584 units of width, the height
            // is 131.
            float logoHeight = _game.Logo.Height * logoWidth / _game.Logo.Width;
            // The panel sits at x 660 and starts 20 units below the logo, measured down from y
            // 130, where OnDraw places the logo.
            _descriptionText.Location = new Vector2(660, 130 + logoHeight + 20);
            _descriptionText.Size = new Vector2(logoWidth - 100, (titleSafeArea.Height - (logoHeight + 20)));



            this.ClickSound = "Click";
            this.SelectSound = "Click";

            this.AddMenuItem("Controls", "View and Adjust Game Controls.", OptionsMenuItems.Controls);
            this.AddMenuItem("Settings", "Adjust game options such as volume and brightness.", OptionsMenuItems.Settings);
            this.AddMenuItem("Back", "Return To The Main Menu.", OptionsMenuItems.MainMenu);

            _controllerScreen = new ControllerScreen(_game, false);
            _settingsMenu = new SettingsMenu(_game);
            _creditsScreen = new AWCreditsScreen(_game);

            this.MenuItemSelected += new EventHandler<SelectedMenuItemArgs>(OptionsMenu_MenuItemSelected);

            // The menu occupies a left column, leaving the right side to the logo and description.
            this.LineSpacing = -20;
            this.VerticalAlignment = VerticalAlignmentTypes.Top;
            this.HorizontalAlignment = HorizontalAlignmentTypes.Center;
            this.DrawArea = new Rectangle(0, 120, 525, 460);
        }

        protected override void OnMenuItemFocus(MenuItemElement selectedControl)
        {
            _descriptionText.Text = selectedControl.Description;
            base.OnMenuItemFocus(selectedControl);
        }

        void OptionsMenu_MenuItemSelected(object sender, SelectedMenuItemArgs e)
        {

            // Unboxing throws unless the item's Tag holds an OptionsMenuItems value, as every
            // AddMenuItem call above provides.
            OptionsMenuItems tag = (OptionsMenuItems)e.MenuItem.Tag;

            switch (tag)
            {
                case OptionsMenuItems.Credits:
                    {
                        _uiGroup.PushScreen(_creditsScreen);
                        break;
                    }
                case OptionsMenuItems.Controls:
                    {
                        _uiGroup.PushScreen(_controllerScreen);
                        break;
                    }
                case OptionsMenuItems.Settings:
                    {
                        _uiGroup.PushScreen(_settingsMenu);
                        break;
                    }
                case OptionsMenuItems.MainMenu:
                    {
                        // Back removes this menu from the screen group, returning to whatever
                        // screen lies below it.
                        _uiGroup.PopScreen();
                        break;
                    }
            }
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Made for our Title Safe area of the screen
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            // The logo is drawn at a fixed 584 by 131, right-aligned to the title safe area,
            // rather than at the scaled size the constructor uses for layout.
            float titleWidth = 584.0f;
            float titleHeight = 131.0f;

            // Begin drawing the buffer
            spriteBatch.Begin();
            // Draw the background first
            spriteBatch.Draw(_background, device.Viewport.Bounds, Color.White);

            // Draw our UI Logo
            spriteBatch.Draw(_game.Logo, new Rectangle(titleSafeArea.Right - 584, 130, (int)titleWidth, (int)titleHeight), Color.White);

            _descriptionText.Draw(device, spriteBatch, gameTime, false);

            // End drawing buffer
            spriteBatch.End();


            // Base drawing runs after the sprite batch ends, so whatever it draws lands over the
            // background and logo.
            base.OnDraw(device, spriteBatch, gameTime);
        }

    }
}
