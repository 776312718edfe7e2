/*
 * Shows a scrollable list of lethal grenade types (Normal and Sticky) and lets the player equip
 * one. OnPlayerInput moves selectedIndex with wrap-around, pops the screen on B or Back, and
 * passes A or Start to SelectMenuItem. SelectMenuItem writes the choice into
 * PlayerStats.LethalGrenade only when GrenadeUnlocked passes. Each frame, Draw reads the same
 * selectedIndex and PlayerStats value to color the rows, mark equipped and locked entries, and
 * fill a description panel for the highlighted grenade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using DRARAVAN;
using DRARAVAN.Audio;
using DRARAVAN.Input;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Timers;
using DRARAVAN.Net.GamerServices;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;

namespace DRARAVAN.AvatarWarfare.UI
{
    class LethalGrenadeScreen : Screen
    {
        private AvatarWarfareGame _game = AvatarWarfareGame.Instance;
        private int selectedIndex = 0;
        /// <summary>
        /// Menu order. Draw and SelectMenuItem index this list with selectedIndex without bounds
        /// checks, so the list must stay non-empty.
        /// </summary>
        private List<GrenadeTypes> grenades = new List<GrenadeTypes>();

        private OneShotTimer waitScrollTimer = new OneShotTimer(TimeSpan.FromSeconds(0.5));
        private OneShotTimer autoScrollTimer = new OneShotTimer(TimeSpan.FromSeconds(0.1f));

        public LethalGrenadeScreen()
            : base(true, true)
        {
            grenades.Add(GrenadeTypes.Normal);
            grenades.Add(GrenadeTypes.Sticky);
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            // How far a thumbstick's Y axis must move past centre before it counts as a scroll
            // step.
            float deadZone = 0.25f;

            #region Menu Scrolling
            // Handle menu scrolling, down
            if (controller.PressedDPad.Down ||
                controller.PressedButtons.RightShoulder ||
                (controller.CurrentState.ThumbSticks.Left.Y < -deadZone && controller.LastState.ThumbSticks.Left.Y > -deadZone) ||
                (controller.CurrentState.ThumbSticks.Right.Y < -deadZone && controller.LastState.ThumbSticks.Right.Y > -deadZone))
            {
                // D-pad, shoulder buttons or a stick can scroll. The stick tests fire only on the
                // frame the Y axis crosses the dead zone: last -0.1 and now -0.4 scrolls once,
                // while staying at -0.4 on the next frame does not, so a held stick never repeats.
                SoundManager.Instance.PlayInstance("Click");
                // Increment the selected index by one and wrap if needed.
                selectedIndex++;
                // Wrap to the top: with two grenades, index 1 plus one becomes 2 and resets to 0.
                if (selectedIndex >= grenades.Count)
                    selectedIndex = 0;
            }

            // Handle menu scrolling, up
            if (controller.PressedDPad.Up ||
                controller.PressedButtons.LeftShoulder ||
                (controller.CurrentState.ThumbSticks.Left.Y > deadZone && controller.LastState.ThumbSticks.Left.Y < deadZone) ||
                (controller.CurrentState.ThumbSticks.Right.Y > deadZone && controller.LastState.ThumbSticks.Right.Y < deadZone))
            {
                SoundManager.Instance.PlayInstance("Click");
                // Decrement the selected index by one and wrap if needed.
                selectedIndex--;
                // Moving up from index 0 gives -1, which wraps to the last entry, index 1 for the
                // two grenades.
                if (selectedIndex < 0)
                    selectedIndex = (grenades.Count - 1);
            }
            #endregion

            // Handle back button
            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                SoundManager.Instance.PlayInstance("Click");
                PopMe();
            }

            // This check runs after the back check, so pressing B and A in the same frame both
            // pops the screen and selects.
            if (controller.PressedButtons.A || controller.PressedButtons.Start)
            {
                SelectMenuItem();
            }

            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        /// <summary>
        /// Equips the highlighted grenade if it is unlocked; selecting the already equipped one
        /// just assigns it again. A locked choice plays the error sound. In trial mode it then
        /// opens the marketplace; otherwise it shows a dialog naming the grenade and its unlock
        /// requirement.
        /// </summary>
        public void SelectMenuItem()
        {
            if (GrenadeUnlocked(grenades[selectedIndex]))
            {

                _game.PlayerStats.LethalGrenade = grenades[selectedIndex];

                SoundManager.Instance.PlayInstance("Click");
            }
            else 
            {
                SoundManager.Instance.PlayInstance("MenuError");

                if (Guide.IsTrialMode)
                {
                    _game.ShowMarketPlace();
                }
                else
                {
                    _game.GameScreen.ShowUIDialog("Locked", "The " + Grenade.GrenadeName(grenades[selectedIndex]) + " Grenade Is Locked.\n" + Grenade.GrenadeUnlockString(grenades[selectedIndex]), true);
                }
            }

        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            // Padlock sprite drawn beside locked rows.
            Sprite Lock = _game._uiSprites["Lock"];

            //take the safe area and create a drawing region out of it
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;

            //Now split that area into three regions, one for
            //the left third of safe area, another for safe center, and another right
            //to div the safe area into thirds
            Rectangle SafeLeft = new Rectangle(titleSafeArea.Left, titleSafeArea.Top,
                                                     titleSafeArea.Width / 3, titleSafeArea.Height);
            Rectangle SafeCenter = new Rectangle(SafeLeft.Right, titleSafeArea.Top,
                                                     SafeLeft.Width, titleSafeArea.Height);
            Rectangle SafeRight = new Rectangle(SafeCenter.Right, titleSafeArea.Top,
                                                     SafeLeft.Width, titleSafeArea.Height);

            Rectangle portraitRect = new Rectangle(titleSafeArea.Left + 100,
                                                    titleSafeArea.Center.Y - 160, 110, 110);

            #region DrawMenu

            /*NEW MENU LAYOUT*/

            const string title = "Select Grenade";
            // Centers the title over the middle third of the title-safe area at y 130. For
            // example, a safe area starting at x 64 and 1152 wide has a middle third from 448 to
            // 832, centre 640, so a 300-pixel-wide title starts at 490.
            Vector2 titlePos = new Vector2(SafeCenter.Center.X - _game._largeSpaceFont.MeasureString(title).X / 2, 130);

            spriteBatch.Begin();

            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, title, titlePos,
                AWColors.MenuLightTurquoise, Color.Black, 1);

            //Draw List
            Vector2 textPos = new Vector2(500, 165);
            // Rows start at the fixed point (500, 165), and each row moves down by its own
            // measured name height. The equipped grenade is orange even if it is locked. Other
            // unlocked grenades are turquoise, and locked ones are gray with a padlock 20 pixels
            // left of the name. In each color pair, the brighter shade marks the highlighted row.
            for (int i = 0; i < grenades.Count; i++)
            {
                Color drawColor = AWColors.MenuDarkTurquoise;
                if ((_game.PlayerStats.LethalGrenade == grenades[i]))
                {
                    drawColor = (selectedIndex == i) ? AWColors.MenuBurntOrange : AWColors.MenuDarkBurntOrange;
                }
                else
                {
                    if (GrenadeUnlocked(grenades[i]))
                    {
                        drawColor = (selectedIndex == i) ? AWColors.MenuLightTurquoise : AWColors.MenuDarkTurquoise;                        
                    }
                    else
                    {
                        drawColor = (selectedIndex == i) ? Color.DarkGray : Color.DimGray;
                        spriteBatch.Draw(Lock, new Vector2(textPos.X - 20, textPos.Y + 5), Color.White);
                    }
                }

                if (selectedIndex == i)
                {
                    // Draws a translucent gray bar 374 by 25 behind the highlighted row, plus a
                    // "<<" marker 5 pixels past the end of its measured name.
                    spriteBatch.Draw(_game.DummyTexture, new Rectangle(455, (int)textPos.Y + 2,
                        374, 25), new Color(0.3f, 0.3f, 0.3f, 0.3f));

                    spriteBatch.DrawString(_game._medFont, "<<", new Vector2(textPos.X + _game._medFont.MeasureString(Grenade.GrenadeName(grenades[i])).X + 5, textPos.Y - 5),
                        AWColors.MenuBurntOrange);
                }

                DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, Grenade.GrenadeName(grenades[i]), textPos,
                drawColor, Color.Black, 1);

                textPos.Y += _game._medFont.MeasureString(Grenade.GrenadeName(grenades[i])).Y;
            }

            // Description
            Vector2 _descriptionPosition = new Vector2(900, 105);

            //draw that portrait!                              
            spriteBatch.Draw(Grenade.Sprites[(int)grenades[selectedIndex]],
                new Rectangle((int)_descriptionPosition.X + 60, (int)_descriptionPosition.Y, 150, 150), Color.White);

            // The portrait above is 150 by 150 at (960, 105) and is picked by the grenade enum's
            // integer value, so Grenade.Sprites must follow the enum order. The name goes at y
            // 290, and the description sits 8 pixels below the name's measured height.
            _descriptionPosition.Y = 290;
            string name = Grenade.GrenadeName(grenades[selectedIndex]);

            //draw the name at the top
            DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, name, _descriptionPosition,
                AWColors.MenuLightTurquoise, Color.Black, 1);

            Vector2 TextMeasure = _game._medFont.MeasureString(name);

            _descriptionPosition.Y += TextMeasure.Y + 8;

            //draw the text description of the grenade
            string description = GrenadeDefinition(grenades[selectedIndex]);
            DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, description, _descriptionPosition,
                AWColors.MenuLightTurquoise, Color.Black, 1);

            // For a locked grenade, the unlock requirement is drawn 120 pixels below the top of
            // the description.
            if (!GrenadeUnlocked(grenades[selectedIndex]))
            {
                _descriptionPosition.Y += 120;
                string unlockString = Grenade.GrenadeUnlockString(grenades[selectedIndex]);
                DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, unlockString, _descriptionPosition,
                    AWColors.MenuLightTurquoise, Color.Black, 1);
            }
            #endregion

            // The batch is closed before base.Draw, so the base screen's drawing happens outside
            // it.
            spriteBatch.End();


            base.Draw(device, spriteBatch, gameTime);
        }

        #region New Menu Functions

        /// <summary>
        /// Checks whether the given grenade is unlocked
        /// </summary>
        /// <returns></returns>
        public bool GrenadeUnlocked(GrenadeTypes grenade)
        {
            //Unlock all if we've redeemed the code
            if (_game.FrontEnd.PromoCodes[0].Redeemed || _game.FrontEnd.PromoCodes[4].Redeemed) return true;
            //code for sticky
            if (grenade == GrenadeTypes.Sticky && _game.FrontEnd.PromoCodes[5].Redeemed) return true;

            // Reached only after the promo checks above. Promo code 0 or 4 unlocks every grenade,
            // and code 5 unlocks only Sticky. Otherwise the local rank must reach the grenade's
            // entry in Grenade.UnlockRanks, indexed by enum value, so a rank equal to the
            // requirement counts as unlocked.
            return RankManager.LocalPlayerRank >= Grenade.UnlockRanks[(int)grenade];
        }

        /// <summary>
        /// Short description for the side panel. Any type not listed here gets an empty string.
        /// </summary>
        public static string GrenadeDefinition(GrenadeTypes grenade)
        {
            switch (grenade)
            {
                case GrenadeTypes.Normal:
                    return "Bounces off Walls";
                case GrenadeTypes.Sticky:
                    return "Sticks To Walls";
                default:
                    return "";
            }
        }

        #endregion
    }
}
