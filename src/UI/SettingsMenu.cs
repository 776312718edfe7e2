/*
 * Lets the player adjust four settings held in the game's PlayerStats. On each input frame, up and
 * down move the highlighted row through the shared EquipScreen helpers. Left, right or A feeds a
 * step of -1, 0 or +1 into Change, which writes the stat and passes music volume and brightness to
 * the game at once. Draw reads the same stats back through EntryValue, so the screen keeps no copy
 * of its own and shows whatever the stats hold.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Audio;
using DRARAVAN.Input;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;

namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// Invert Y, controller sensitivity, music volume and brightness. Left and right change the
    /// focused setting in PlayerStats at once; leaving the menu saves the stats.
    /// </summary>
    class SettingsMenu : Screen
    {
        /// <summary>
        /// Row order matters: selectedIndex, Change and EntryValue all rely on these positions 0 to
        /// 3.
        /// </summary>
        static readonly string[] Entries = { "Invert Y Axis", "Controller Sensitivity", "Music Volume", "Brightness" };

        AvatarWarfareGame _game;
        int selectedIndex = 0;

        public SettingsMenu(AvatarWarfareGame game)
            : base(true, true)
        {
            _game = game;
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            // Up and down handling is shared with the equip screen, which is given the row count
            // of Entries.
            EquipScreen.Scroll(controller, ref selectedIndex, Entries.Length);

            // Right gives +1 and left -1, and pressing both cancels to 0. Pushing the stick counts
            // as a press too.
            int step = (controller.PressedDPad.Right || EquipScreen.StickPushed(controller, Vector2.UnitX) ? 1 : 0) -
                (controller.PressedDPad.Left || EquipScreen.StickPushed(controller, -Vector2.UnitX) ? 1 : 0);
            // A alone calls Change(0), which toggles invert Y on row 0 and only re-clamps the
            // other rows. A nonzero step on row 0 also toggles it.
            if (step != 0 || controller.PressedButtons.A)
            {
                SoundManager.Instance.PlayInstance("Click");
                Change(step);
            }

            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                SoundManager.Instance.PlayInstance("Click");
                // Saved before PopMe so that the values already applied live are kept.
                _game.SavePlayerStats(_game.PlayerStats);
                PopMe();
            }

            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        /// <summary>
        /// Moves the focused setting one step (A toggles invert Y) and applies it.
        /// </summary>
        private void Change(int step)
        {
            AWPlayerStats stats = _game.PlayerStats;
            switch (selectedIndex)
            {
                case 0:
                    stats.InvertYAxis = !stats.InvertYAxis;
                    break;
                case 1:
                    // Example: 1.95 + 0.1 = 2.05, which clamps to 2. The floor is 0.1, not 0.
                    stats.controllerSensitivity = MathHelper.Clamp(stats.controllerSensitivity + step * 0.1f, 0.1f, 2f);
                    break;
                case 2:
                    stats.musicVolume = MathHelper.Clamp(stats.musicVolume + step * 0.1f, 0f, 1f);
                    // Applied to the playing music right away, not only when the stats are saved.
                    _game.MusicSounds.SetVolume(stats.musicVolume);
                    break;
                case 3:
                    stats.brightness = MathHelper.Clamp(stats.brightness + step * 0.1f, -1f, 1f);
                    _game.Brightness = stats.brightness;
                    break;
            }
        }

        private string EntryValue(int index)
        {
            AWPlayerStats stats = _game.PlayerStats;
            switch (index)
            {
                case 0: return stats.InvertYAxis ? "On" : "Off";
                case 1: return stats.controllerSensitivity.ToString("0.0");
                // Shown on a 0 to 10 scale. Rounding absorbs the float drift from repeated 0.1
                // steps, so 0.6999 shows as 7.
                case 2: return ((int)Math.Round(stats.musicVolume * 10)).ToString();
                // Row 3 and any other index show brightness, stored from -1 to 1 and shown from
                // -10 to 10.
                default: return ((int)Math.Round(stats.brightness * 10)).ToString();
            }
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            Vector2 position = new Vector2(titleSafeArea.Left + 40, 130);

            spriteBatch.Begin();
            // Dims the whole viewport behind the menu with 60% black.
            spriteBatch.Draw(_game.DummyTexture, device.Viewport.Bounds, new Color(0, 0, 0, 0.6f));
            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, "Settings", position, AWColors.MenuLightTurquoise, Color.Black, 1);
            position.Y += _game._largeSpaceFont.LineSpacing;
            for (int i = 0; i < Entries.Length; i++)
            {
                Color color = selectedIndex == i ? AWColors.MenuBurntOrange : AWColors.MenuDarkTurquoise;
                // The arrows around the value show that left and right change it.
                DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, Entries[i] + ":  < " + EntryValue(i) + " >", position, color, Color.Black, 1);
                position.Y += _game._medFont.LineSpacing;
            }
            spriteBatch.End();

            base.Draw(device, spriteBatch, gameTime);
        }
    }
}
