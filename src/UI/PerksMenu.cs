/*
 * Builds the perk selection screen: a list of every perk declared before Perks.None, plus a detail
 * panel showing the highlighted perk's icon, name and description, and its unlock condition if it
 * is locked. Input moves the cursor, leaves the screen, or tries to equip the highlighted perk.
 * Only one perk is equipped at a time; it is held on the local player and mirrored in PlayerStats.
 * Unlock checks look at redeemed promo codes first, then compare the local player's rank with
 * PerksManager.UnlockRanks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Audio;
using DRARAVAN.Input;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.AvatarWarfare.Net;

namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// Lets the player choose the equipped perk. Locked perks stay listed with their unlock rank
    /// but cannot be equipped.
    /// </summary>
    class PerksMenu : Screen
    {
        AvatarWarfareGame _game;
        /// <summary>
        /// Cursor row; it is used directly as an index into PerksManager.Sprites and cast to Perks,
        /// so it has to stay below Perks.None.
        /// </summary>
        int selectedIndex = 0;

        public PerksMenu(AvatarWarfareGame game)
            : base(true, true)
        {
            _game = game;
        }

        /// <summary>
        /// Whether the perk can be equipped: by rank, or by the all-perks or unlock-all codes.
        /// </summary>
        public bool PerkUnlocked(Perks perk)
        {
            if (_game.FrontEnd.PromoCodes[(int)PromoCodeIds.UnlockAll].Redeemed || _game.FrontEnd.PromoCodes[(int)PromoCodeIds.AllPerks].Redeemed)
                return true;

            return RankManager.LocalPlayerRank >= PerksManager.UnlockRanks[(int)perk];
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            // Perks.None serves as the row count, so None itself is never offered while every perk
            // declared before it is.
            EquipScreen.Scroll(controller, ref selectedIndex, (int)Perks.None);

            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                SoundManager.Instance.PlayInstance("Click");
                PopMe();
            }

            if (controller.PressedButtons.A || controller.PressedButtons.Start)
            {
                SelectMenuItem((Perks)selectedIndex);
            }

            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        private void SelectMenuItem(Perks perk)
        {
            if (PerkUnlocked(perk))
            {
                // The local player's setter also stores the perk in PlayerStats.
                _game.LocalPlayer.Perk = perk;
                // Without a network gamer the choice stays local; in a session PlayerPerksMessage
                // sends the updated local player's perk from this gamer.
                if (_game.MyNetworkGamer != null)
                    PlayerPerksMessage.Send(_game.MyNetworkGamer, _game.LocalPlayer);
                SoundManager.Instance.PlayInstance("Click");
            }
            else
            {
                EquipScreen.ShowLocked(_game, "The " + PerksManager.PerkString(perk) + " Perk Is Locked.\n" + PerksManager.PerkUnlockString(perk));
            }
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            const string title = "Select Perk";
            Vector2 position = new Vector2(titleSafeArea.Center.X - _game._largeSpaceFont.MeasureString(title).X / 2, 130);

            spriteBatch.Begin();
            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, title, position, AWColors.MenuLightTurquoise, Color.Black, 1);

            position = new Vector2(500, 165);
            for (int i = 0; i < (int)Perks.None; i++)
            {
                Perks perk = (Perks)i;
                // The equipped mark comes from PlayerStats.Perk, so it reflects a successful
                // selection on the next draw.
                EquipScreen.DrawRow(spriteBatch, _game, PerksManager.PerkString(perk), ref position, selectedIndex == i, _game.PlayerStats.Perk == perk, PerkUnlocked(perk));
            }

            Perks selected = (Perks)selectedIndex;
            position = new Vector2(900, 105);
            // The detail panel is anchored at (900, 105); the icon sits 60 pixels to the right, at
            // x 960, and is drawn into a 150 by 150 square whatever the texture's size.
            spriteBatch.Draw(PerksManager.Sprites[selectedIndex], new Rectangle((int)position.X + 60, (int)position.Y, 150, 150), Color.White);
            position.Y = 290;
            DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, PerksManager.PerkString(selected), position, AWColors.MenuLightTurquoise, Color.Black, 1);
            // Each text line goes below the previous one by the font's line spacing plus 8 pixels;
            // the unlock hint further down is placed a fixed 120 pixels below the description's
            // start.
            position.Y += _game._medFont.LineSpacing + 8;
            DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, PerksManager.PerkDefinitionString(selected), position, AWColors.MenuLightTurquoise, Color.Black, 1);
            if (!PerkUnlocked(selected))
            {
                position.Y += 120;
                DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, PerksManager.PerkUnlockString(selected), position, AWColors.MenuLightTurquoise, Color.Black, 1);
            }
            spriteBatch.End();

            base.Draw(device, spriteBatch, gameTime);
        }
    }
}
