/*
 * The loadout menu lists six entries with what the player's stats hold for each, and it reads
 * those stats afresh every Draw. Scroll moves the selection, B or Back closes the loadout group,
 * and A or Start opens the sub-screen for the selected entry on the game screen. Scroll,
 * StickPushed, ShowLocked and DrawRow are static and internal. They take the controller or game as
 * arguments, so they work without an EquipScreen instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using DRARAVAN.Audio;
using DRARAVAN.Input;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;

namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// The loadout menu inside EquipScreenGroup. selectedIndex: 0 primary, 1 sidearm, 2 lethal
    /// grenade, 3 tactical grenade, 4 perk, 5 killstreaks; A opens the entry's screen, B closes.
    /// </summary>
    class EquipScreen : Screen
    {
        /// <summary>
        /// The order here must match the case numbers in OnPlayerInput and EntryValue; the last
        /// entry shows a count, not a name.
        /// </summary>
        static readonly string[] Entries = { "Primary", "Sidearm", "Lethal", "Tactical", "Perk", "Tagstreaks" };

        AvatarWarfareGame _game;
        /// <summary>
        /// Stays within 0 to 5 because Scroll wraps it modulo the entry count.
        /// </summary>
        public int selectedIndex = 0;

        public EquipScreen(AvatarWarfareGame game)
            : base(true, true)
        {
            _game = game;
        }

        /// <summary>
        /// Moves a loadout list's selection one row with the D-pad, the shoulder buttons or either
        /// stick, wrapping at both ends.
        /// </summary>
        internal static void Scroll(GameController controller, ref int selectedIndex, int count)
        {
            // Down, right shoulder or a stick pushed down step forward; if both directions arrive
            // in one frame, the forward step wins.
            int step = 0;
            if (controller.PressedDPad.Down || controller.PressedButtons.RightShoulder || StickPushed(controller, -Vector2.UnitY))
                step = 1;
            else if (controller.PressedDPad.Up || controller.PressedButtons.LeftShoulder || StickPushed(controller, Vector2.UnitY))
                step = -1;

            if (step != 0)
            {
                SoundManager.Instance.PlayInstance("Click");
                // Adding count before the modulo keeps the index non-negative: with count 6,
                // stepping up from 0 gives (0 + 6 - 1) % 6 = 5, and stepping down from 5 gives (5
                // + 6 + 1) % 6 = 0.
                selectedIndex = (selectedIndex + count + step) % count;
            }
        }

        /// <summary>
        /// True on the frame either stick is pushed past the threshold toward direction (Vector2.UnitY
        /// is up).
        /// </summary>
        internal static bool StickPushed(GameController controller, Vector2 direction)
        {
            // Each stick is compared with its own previous frame, so either stick can scroll on
            // its own.
            return StickPushed(controller.CurrentState.ThumbSticks.Left, controller.LastState.ThumbSticks.Left, direction) ||
                StickPushed(controller.CurrentState.ThumbSticks.Right, controller.LastState.ThumbSticks.Right, direction);
        }

        static bool StickPushed(Vector2 current, Vector2 last, Vector2 direction)
        {
            const float stickOffThreshhold = 0.25f;
            // This is true only on the crossing: the push along direction must exceed 0.25 now and
            // have been below it last frame. Holding the stick therefore moves one row, not one
            // per frame; for example, a last dot of 0.1 and a current one of 0.6 give true, but
            // 0.6 followed by 0.6 gives false.
            return Vector2.Dot(current, direction) > stickOffThreshhold && Vector2.Dot(last, direction) < stickOffThreshhold;
        }

        /// <summary>
        /// A locked choice: the trial offers the purchase, the full game says how it unlocks.
        /// </summary>
        internal static void ShowLocked(AvatarWarfareGame game, string message)
        {
            SoundManager.Instance.PlayInstance("MenuError");
            // The error sound plays in both cases; only the follow-up differs.
            if (Guide.IsTrialMode)
                game.ShowMarketPlace();
            else
                game.GameScreen.ShowUIDialog("Locked", message, true);
        }

        /// <summary>
        /// Draws one row of a loadout list and moves down a line: orange when equipped, turquoise
        /// when unlocked, grey behind a lock when locked, with a bar behind the selected row.
        /// </summary>
        internal static void DrawRow(SpriteBatch spriteBatch, AvatarWarfareGame game, string text, ref Vector2 position, bool selected, bool equipped, bool unlocked)
        {
            Color color;
            if (equipped)
                color = selected ? AWColors.MenuBurntOrange : AWColors.MenuDarkBurntOrange;
            else if (unlocked)
                color = selected ? AWColors.MenuLightTurquoise : AWColors.MenuDarkTurquoise;
            else
            {
                color = selected ? Color.DarkGray : Color.DimGray;
                // The lock icon sits 20 pixels left of the text and 5 pixels lower.
                spriteBatch.Draw(game._uiSprites["Lock"], new Vector2(position.X - 20, position.Y + 5), Color.White);
            }

            // The bar is drawn before the text so the text lands on top of it.
            if (selected)
                spriteBatch.Draw(game.DummyTexture, new Rectangle((int)position.X - 45, (int)position.Y + 2, 374, 25), new Color(0.3f, 0.3f, 0.3f, 0.3f));

            DrawingTools.DrawOutlinedText(spriteBatch, game._smallFont, text, position, color, Color.Black, 1);
            // position is passed by ref, so the caller's next row starts one small-font line
            // lower.
            position.Y += game._smallFont.LineSpacing;
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            // Scrolling runs before the A check, so pressing A and a direction in the same frame
            // opens the newly selected entry.
            Scroll(controller, ref selectedIndex, Entries.Length);

            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                // Closes the whole loadout group, which sits on the game's UI group.
                SoundManager.Instance.PlayInstance("Click");
                _game.GameScreen._uiGroup.PopScreen();
            }

            if (controller.PressedButtons.A || controller.PressedButtons.Start)
            {
                SoundManager.Instance.PlayInstance("Click");
                switch (selectedIndex)
                {
                    case 0: _game.GameScreen.ShowPrimaryWeaponScreen(); break;
                    case 1: _game.GameScreen.ShowSidearmScreen(); break;
                    case 2: _game.GameScreen.ShowLethalGrenadeScreen(); break;
                    case 3: _game.GameScreen.ShowTacticalGrenadeScreen(); break;
                    case 4: _game.GameScreen.ShowPerksScreen(); break;
                    case 5: _game.GameScreen.ShowKillstreaksMenu(); break;
                }
            }

            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        /// <summary>
        /// What each entry currently holds.
        /// </summary>
        private string EntryValue(int index)
        {
            AWPlayerStats stats = _game.PlayerStats;
            switch (index)
            {
                case 0: return GunClass.GetGunType(stats.PrimaryWeapon).GunName;
                case 1: return GunClass.GetGunType(stats.Sidearm).GunName;
                case 2: return Grenade.GrenadeName(stats.LethalGrenade);
                case 3: return Grenade.GrenadeName(stats.TacticalGrenade);
                case 4: return PerksManager.PerkString(stats.Perk);
                // Index 5, and any index past it, shows how many killstreaks are chosen.
                default: return stats.KillstreaksList.Count.ToString();
            }
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            // The x position follows the title-safe area, while the y position is a fixed 130.
            Vector2 position = new Vector2(titleSafeArea.Left + 40, 130);

            spriteBatch.Begin();
            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, "Loadout", position, AWColors.MenuLightTurquoise, Color.Black, 1);
            position.Y += _game._largeSpaceFont.LineSpacing;
            for (int i = 0; i < Entries.Length; i++)
            {
                Color color = selectedIndex == i ? AWColors.MenuBurntOrange : AWColors.MenuDarkTurquoise;
                // The bar here is wider than DrawRow's and is also drawn under the text, before
                // it.
                if (selectedIndex == i)
                    spriteBatch.Draw(_game.DummyTexture, new Rectangle((int)position.X - 5, (int)position.Y + 2, 420, 25), new Color(0.3f, 0.3f, 0.3f, 0.3f));
                DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, Entries[i] + ": " + EntryValue(i), position, color, Color.Black, 1);
                position.Y += _game._medFont.LineSpacing;
            }
            spriteBatch.End();

            base.Draw(device, spriteBatch, gameTime);
        }
    }
}
