/*
 * Lets the player pick a sidearm from a list of GunClass entries built from the Colt and Mag44
 * IDs. Input scrolls a wrapping selectedIndex and allows selection only when the list has more
 * than one entry. Once GunUnlocked passes, SelectMenuItem writes the gun into the HUD's first gun
 * slot and its ID into PlayerStats.Sidearm. Draw uses that HUD slot to mark the equipped row, and
 * shows a portrait, name and wrapped-region description for the highlighted gun.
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
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;

namespace DRARAVAN.AvatarWarfare.UI
{
    class SidearmScreen : Screen
    {
        private AvatarWarfareGame _game = AvatarWarfareGame.Instance;
        private int selectedIndex = 0;
        /// <summary>
        /// Menu order. Draw indexes this list with selectedIndex unchecked, so it must never be
        /// empty.
        /// </summary>
        private List<GunClass> Guns = new List<GunClass>();

        /// <summary>
        /// Text box for the highlighted gun's GunDefinition. The constructor fixes it at (900, 330)
        /// with a 250 by 200 size, and Draw replaces its text every frame.
        /// </summary>
        TextRegionElement activeItemDefinition;

        private OneShotTimer waitScrollTimer = new OneShotTimer(TimeSpan.FromSeconds(0.5));
        private OneShotTimer autoScrollTimer = new OneShotTimer(TimeSpan.FromSeconds(0.1f));

        public SidearmScreen()
            : base(true, true)
        {
            //Add Guns
            Guns.Add(GunClass.GetGunType(GunID.Colt));
            Guns.Add(GunClass.GetGunType(GunID.Mag44));
            // Init the Menu Item Description Box
            activeItemDefinition = new TextRegionElement(_game._smallFont);
            activeItemDefinition.Location = new Vector2(900, 330);
            activeItemDefinition.Size = new Vector2(250, 200);
            activeItemDefinition.Color = AWColors.MenuLightTurquoise;
            activeItemDefinition.OutlineWidth = 1;

        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            // How far a thumbstick's Y axis must move past centre before it counts as a scroll
            // step.
            float deadZone = 0.25f;

            #region Menu Scrolling
            
            // With a single gun, scrolling is skipped entirely and the index stays at 0.
            if (Guns.Count > 1)
            {
                // Handle menu scrolling, down
                if (controller.PressedDPad.Down ||
                    controller.PressedButtons.RightShoulder ||
                    (controller.CurrentState.ThumbSticks.Left.Y < -deadZone && controller.LastState.ThumbSticks.Left.Y > -deadZone) ||
                    (controller.CurrentState.ThumbSticks.Right.Y < -deadZone && controller.LastState.ThumbSticks.Right.Y > -deadZone))
                {
                    // The stick tests fire only on the frame the Y axis crosses the dead zone:
                    // last -0.1 and now -0.3 scrolls down once, and holding the stick there does
                    // not repeat.
                    SoundManager.Instance.PlayInstance("Click");
                    // Increment the selected index by one and wrap if needed.
                    selectedIndex++;
                    // With two guns, index 1 plus one becomes 2 and wraps to 0.
                    if (selectedIndex >= Guns.Count)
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
                    // Moving up from index 0 gives -1, which wraps to the last entry, index 1.
                    if (selectedIndex < 0)
                        selectedIndex = (Guns.Count - 1);
                }
            }
            #endregion

            // Handle back button
            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                SoundManager.Instance.PlayInstance("Click");
                PopMe();
            }

            // Check Selection
            if (controller.PressedButtons.A || controller.PressedButtons.Start)
            {
                // Selection is ignored while only one gun is listed, just like scrolling.
                if (Guns.Count > 1)
                {
                    SelectMenuItem();
                }
            }
            
            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }


        /// <summary>
        /// Checked in order: promo code 0 or 3 unlocks every gun, and code 12 unlocks only Mag44.
        /// Otherwise the local rank must be at least gun.UnlockRank, so an equal rank unlocks the
        /// gun.
        /// </summary>
        public bool GunUnlocked(GunClass gun)
        {
            //Unlock all if we've redeemed the code
            if (_game.FrontEnd.PromoCodes[0].Redeemed || _game.FrontEnd.PromoCodes[3].Redeemed) return true;
            //code for mags
            if (gun.ID == GunID.Mag44 && _game.FrontEnd.PromoCodes[12].Redeemed) return true;

            return (RankManager.LocalPlayerRank >= gun.UnlockRank);
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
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

            const string title = "Select Sidearm";
            // Centers the title over the middle third of the safe area at y 130. With a
            // middle-third centre of 640, a 320-pixel-wide title starts at x 480.
            Vector2 titlePos = new Vector2(SafeCenter.Center.X - _game._largeSpaceFont.MeasureString(title).X / 2, 130);

            spriteBatch.Begin();

            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, title, titlePos,
                AWColors.MenuLightTurquoise, Color.Black, 1);

            //Draw List
            Vector2 textPos = new Vector2(500, 165);

            for (int i = 0; i < Guns.Count; i++)
            {
                Color drawColor = AWColors.MenuDarkTurquoise;
                // The equipped row is found by comparing the HUD's first gun slot with each entry
                // using ==. That row is orange even if it is locked. Other unlocked guns are
                // turquoise, and locked ones are gray with a padlock 22 pixels left of the name.
                // In each pair, the brighter shade marks the highlighted row, and rows begin at
                // (500, 165).
                if (InGameHUD.Instance.PlayersGuns[0] == Guns[i])
                {
                    drawColor = (selectedIndex == i) ? AWColors.MenuBurntOrange : AWColors.MenuDarkBurntOrange;
                }
                else    
                {
                    if (GunUnlocked(Guns[i]))
                    {
                        drawColor = (selectedIndex == i) ? AWColors.MenuLightTurquoise : AWColors.MenuDarkTurquoise;
                    }
                    else
                    {
                        drawColor = (selectedIndex == i) ? Color.DarkGray : Color.DimGray;
                        spriteBatch.Draw(Lock, new Vector2(textPos.X - 22, textPos.Y + 6), 0.5f, Color.White);
                    }
                }

                if (selectedIndex == i)
                {
                    // Draws a translucent gray bar 374 by 25 behind the highlighted row, plus a
                    // "<<" marker 5 pixels past the end of the gun's measured name.
                    spriteBatch.Draw(_game.DummyTexture, new Rectangle(455, (int)textPos.Y + 2, 
                        374, 25), new Color(0.3f, 0.3f, 0.3f, 0.3f));

                    spriteBatch.DrawString(_game._medFont, "<<", new Vector2(textPos.X + _game._medFont.MeasureString(Guns[i].GunName).X + 5, textPos.Y - 5),
                        AWColors.MenuBurntOrange);
                }

                DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, Guns[i].GunName, textPos,
                drawColor, Color.Black, 1);

                // Each row moves down by the measured height of its gun's name, so a taller name
                // pushes later rows down.
                textPos.Y += _game._medFont.MeasureString(Guns[i].GunName).Y;
            }

            // Description
            Vector2 _descriptionPosition = new Vector2(900, 105);

            //draw that portrait!                              
            spriteBatch.Draw(Guns[selectedIndex].sprite,
                new Rectangle((int)_descriptionPosition.X + 60, (int)_descriptionPosition.Y, 150, 150), Color.White);

            // The portrait above uses the gun's own sprite at 150 by 150 at (960, 105); the gun's
            // name is drawn at y 290.
            _descriptionPosition.Y = 290;
            string gunName = Guns[selectedIndex].GunName;

            //draw the name at the top
            DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, gunName, _descriptionPosition,
                AWColors.MenuLightTurquoise, Color.Black, 1);

            Vector2 TextMeasure = _game._medFont.MeasureString(gunName);

            _descriptionPosition.Y += TextMeasure.Y + 8;

            //draw the text description of the gun
            activeItemDefinition.Text = Guns[selectedIndex].GunDefinition;
            // The description is drawn through the text region at the location set in the
            // constructor, not at _descriptionPosition.
            activeItemDefinition.Draw(device, spriteBatch, gameTime, false);

            // The batch is closed before base.Draw, so the base screen's drawing happens outside
            // it.
            spriteBatch.End();
            #endregion

            base.Draw(device, spriteBatch, gameTime);
        }
        #region New Menu Functions
        /// <summary>
        /// Updates the menu and preforms actions based on the currently
        /// selected menu item.
        /// </summary>
        private void SelectMenuItem()
        {

            //Only Do Something if you didn't select the weapon that's equipped already
            if (InGameHUD.Instance.PlayersGuns[0] != Guns[selectedIndex])
            {
                //Check If Unlocked
                if (GunUnlocked(Guns[selectedIndex]))
                {
                    // Reached only when the highlighted gun is not already in the HUD's first slot
                    // and is unlocked. Both the HUD slot and PlayerStats.Sidearm are written,
                    // because Draw reads the slot to mark the equipped row. A locked pick plays
                    // the error sound, then opens the marketplace in trial mode or otherwise shows
                    // a dialog with the gun's name and its UnlockString.
                    InGameHUD.Instance.PlayersGuns[0] = Guns[selectedIndex];
                    _game.PlayerStats.Sidearm = Guns[selectedIndex].ID;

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
                        _game.GameScreen.ShowUIDialog("Locked", "The " + Guns[selectedIndex].GunName + " Is Locked.\n" + Guns[selectedIndex].UnlockString(), true);
                    }
                }
            }
        }

        #endregion
    }
}
