/*
 * Builds and draws the title menu. The constructor adds eight items, each with a description,
 * places a description text region beside the logo and fixes the menu's draw area. Each update
 * checks trial mode and online privileges to show or hide the purchase entry and grey out entries
 * that can't be used, then hands over to the base menu. When an item gains focus, its description
 * is copied into the text region. The draw pass renders that region over the background and logo,
 * with a promo-code line below it, before the base class draws the items.
 */
#region Using Statements
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using DRARAVAN;
using DRARAVAN.CastleMinerZ;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Input;
using DRARAVAN.CastleMinerZ.Utils;
using DRARAVAN.Audio;
using DRARAVAN.IO.Storage;
using DRARAVAN.CastleMinerZ.Utils.Settings;
#endregion

namespace DRARAVAN.AvatarWarfare.UI
{
    public class MainMenu : MenuScreen
    {
        AvatarWarfareGame _game = null;


        TextRegionElement _descriptionText;

        MenuItemElement purchaseControl;
        MenuItemElement playOnlineControl;
        MenuItemElement achievementControl;
        MenuItemElement reedemControl;
        MenuItemElement highscoresControl;

        /// <summary>
        /// Shared by every MainMenu and loaded once. The static constructor reads
        /// AvatarWarfareGame.Instance.Content, so the game singleton and its content manager must
        /// exist before MainMenu is first touched.
        /// </summary>
        static Texture2D _background;

        static MainMenu()
        {
            _background = AvatarWarfareGame.Instance.Content.Load<Texture2D>("UI\\MainMenu_Frame");
        }

        bool _clearScreen = false;
        StringBuilder sbuilder = new StringBuilder();

        public MainMenu(AvatarWarfareGame game)
            : base(game._largeFont, AWColors.MenuBlue, Color.White, false)
        {
            _game = game;
            this.SelectSound = "Click";
            this.ClickSound = "Click";

            _descriptionText = new TextRegionElement(_game._menuDescriptionFont);

            Rectangle titleSafeArea = _game.GraphicsDevice.Viewport.TitleSafeArea;
            // The logo is scaled to fill the space from x=640 to the right edge of the title-safe
            // area, keeping its aspect ratio, and the description region starts 20 pixels below
            // it. For example, a safe-area right edge of 1216 and a 584x131 logo give logoWidth
            // 576, logoHeight about 129.2 and a region top of 130+129.2+20 = 279.2.
            float logoWidth = titleSafeArea.Right - 640;
            float logoHeight = _game.Logo.Height * logoWidth / _game.Logo.Width;
            _descriptionText.Location = new Vector2(640 + 20, 130 + logoHeight + 20);
            _descriptionText.Size = new Vector2(logoWidth - 50, titleSafeArea.Height - (130 + logoHeight + 20));


            this.LineSpacing = -23;

            // These items are kept in fields so OnUpdate can change their visibility and colour
            // every frame.
            playOnlineControl = this.AddMenuItem("Play", "Play online with up to 16 players. Earn awards and unlocks.", MainMenuItems.PlayOnline);
            AddMenuItem("Practice", "Play offline to practice.", MainMenuItems.PlayLocally);
            purchaseControl = AddMenuItem("Purchase", "Purchase the game to play online and earn awards.", MainMenuItems.Purchase);
            achievementControl = AddMenuItem("Awards", "View your progress and accomplishments.", MainMenuItems.Awards);
            highscoresControl = AddMenuItem("High Scores", "View the online high score list.", MainMenuItems.HighScores);
            reedemControl = AddMenuItem("Redeem Code", "Enter a promotional code to unlock special features. Get promo codes at www.game-promos.example", MainMenuItems.Redeem);
            AddMenuItem("Options", "Adjust game options such as controls, volume and brightness.", MainMenuItems.Options);
            AddMenuItem("Exit", "Exit the game.", MainMenuItems.Quit);

            this.VerticalAlignment = MenuScreen.VerticalAlignmentTypes.Top;
            this.HorizontalAlignment = MenuScreen.HorizontalAlignmentTypes.Center;
            this.DrawArea = new Rectangle(0, 120, 525, 460);

        }


        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {


            // Online play needs both the gamer's online-session privilege and a purchased game; if
            // either is missing, the Play entry is drawn gray.
            bool b = Screen.CurrentGamer.Privileges.AllowOnlineSessions && !Guide.IsTrialMode;
            // The Purchase entry is shown only while the game runs in trial mode.
            purchaseControl.Visible = Guide.IsTrialMode;
           

            playOnlineControl.TextColor = b ? null : (Color?)Color.Gray;
            // Redeem Code and High Scores are greyed in trial mode and get no override colour
            // otherwise.
            reedemControl.TextColor = Guide.IsTrialMode ? (Color?)Color.Gray : null;
            highscoresControl.TextColor = Guide.IsTrialMode ? (Color?)Color.Gray : null;
   
            base.OnUpdate(game, gameTime);
        }

        protected override void OnMenuItemFocus(MenuItemElement selectedControl)
        {
            // OnDraw renders this text, so the panel always shows the description of the focused
            // item.
            _descriptionText.Text = selectedControl.Description;
            base.OnMenuItemFocus(selectedControl);
        }

        protected override void OnPlayerInput(InputManager input, GameController controller, KeyboardInput chatpad, GameTime gameTime)
        {
            base.OnPlayerInput(input, controller, chatpad, gameTime);
        }

       

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {



            if (_clearScreen) return;

            Viewport vp = device.Viewport;

            Rectangle titleSafeArea = vp.TitleSafeArea;
            // The logo is drawn at a fixed 584x131 against the right edge of the safe area.
            // descRect extends the description region 50 pixels to the left, and the promo lines
            // are centred on that wider rectangle.
            Rectangle titleRect = new Rectangle(titleSafeArea.Right - 584, 130, 584, 131);
            Rectangle descRect = new Rectangle((int)_descriptionText.Location.X - 50, (int)_descriptionText.Location.Y, (int)_descriptionText.Size.X + 50, (int)_descriptionText.Size.Y);

            spriteBatch.Begin();
            spriteBatch.Draw(_background, device.Viewport.Bounds, Color.White);
            spriteBatch.Draw(_game.Logo, titleRect, Color.White);
            _descriptionText.Draw(device, spriteBatch, gameTime, false);
            

            // The builder is cleared and reused every frame instead of building a new string.
            sbuilder.Length = 0;
            if (Guide.IsTrialMode)
                sbuilder.Append("<Available After Purchase>");
            else
                sbuilder.Append(AvatarWarfareGame.Instance.FrontEnd.CMZPromoCode.FriendlyUserCode);

            // The label sits two line heights above the bottom of descRect and the code one line
            // height above it, so the two lines stack at the bottom of the panel.
            Vector2 textSize = _game._myriadMed.MeasureString("CastleMiner Z Promo Code:");
            DrawingTools.DrawOutlinedText(spriteBatch, _game._myriadMed, "CastleMiner Z Promo Code:", new Vector2(descRect.Center.X - textSize.X / 2, descRect.Bottom - textSize.Y * 2), Color.White, Color.Black, 1);
            textSize = _game._myriadMed.MeasureString(sbuilder);
            DrawingTools.DrawOutlinedText(spriteBatch, _game._myriadMed, sbuilder, new Vector2(descRect.Center.X - textSize.X / 2, descRect.Bottom - textSize.Y), Color.White, Color.Black, 1);

            spriteBatch.End();

            // The base draw runs after this batch has ended, so the menu items are drawn after the
            // background, logo and promo text.
            base.OnDraw(device, spriteBatch, gameTime);


        }
    }
}
