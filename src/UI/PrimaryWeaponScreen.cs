/*
 * Lets the player pick a primary gun from a fixed list of ten. Controller input moves a wrapping
 * selection, and Draw lists each gun colored by whether it is equipped, unlocked or locked, with a
 * detail panel for the highlighted one. GunUnlocked decides lock state from redeemed promo codes
 * and the local rank, and both Draw and SelectMenuItem depend on it. Choosing an unlocked gun
 * writes it to the HUD's second gun slot and to the saved player stats.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.Audio;
using DRARAVAN.Input;
using DRARAVAN.Timers;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.Drawing.UI;
using DRARAVAN.AvatarWarfare.Weapons;

namespace DRARAVAN.AvatarWarfare.UI
{
    class PrimaryWeaponScreen : Screen
    {
    	/// <summary>
    	/// The order of this list is the on-screen order, and selectedIndex wraps within its
    	/// bounds.
    	/// </summary>
    	List<GunClass> Guns = new List<GunClass>();
    	int selectedIndex = 0;
    	
        AvatarWarfareGame _game = AvatarWarfareGame.Instance;

        OneShotTimer waitScrollTimer = new OneShotTimer(TimeSpan.FromSeconds(0.5));
        OneShotTimer autoScrollTimer = new OneShotTimer(TimeSpan.FromSeconds(0.1f));

        TextRegionElement activeItemDefinition;
        
        public PrimaryWeaponScreen()
            : base(true, true)
        {
        	// Adding or removing a gun here changes both the drawn rows and the range the
        	// selection wraps over.
        	Guns.Add(GunClass.GetGunType(GunID.M16));
        	Guns.Add(GunClass.GetGunType(GunID.AK47));
        	Guns.Add(GunClass.GetGunType(GunID.MP5K));
        	Guns.Add(GunClass.GetGunType(GunID.FNP90));
        	Guns.Add(GunClass.GetGunType(GunID.M294));
        	Guns.Add(GunClass.GetGunType(GunID.L86));
        	Guns.Add(GunClass.GetGunType(GunID.PSG1));
        	Guns.Add(GunClass.GetGunType(GunID.MK11));
        	Guns.Add(GunClass.GetGunType(GunID.Olympia));
        	Guns.Add(GunClass.GetGunType(GunID.MCS870));
        	
            // Detail box for the highlighted gun's description; Draw replaces its text every
            // frame.
            activeItemDefinition = new TextRegionElement(_game._smallFont);
            activeItemDefinition.Location = new Vector2(900, 330);
            activeItemDefinition.Size = new Vector2(250, 200);
            activeItemDefinition.Color = AWColors.MenuLightTurquoise;
            activeItemDefinition.OutlineWidth = 1;
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            // A stick counts only on the frame it crosses 0.25 from inside, so holding it past the
            // threshold moves the selection once rather than every frame.
            const float stickOffThreshhold = 0.25f;

            if ((controller.PressedDPad.Down ||
                    (controller.PressedButtons.RightShoulder ||
                    (controller.CurrentState.ThumbSticks.Left.Y < -stickOffThreshhold && controller.LastState.ThumbSticks.Left.Y > -stickOffThreshhold) ||
                    (controller.CurrentState.ThumbSticks.Right.Y < -stickOffThreshhold && controller.LastState.ThumbSticks.Right.Y > -stickOffThreshhold))))
            {               
            	SoundManager.Instance.PlayInstance("Click");

                // Wraps, so moving down from the last gun (index 9) returns to index 0.
                selectedIndex++;
                if (selectedIndex >= Guns.Count)
                    selectedIndex = 0;
            }

            if ((controller.PressedDPad.Up ||
                (controller.PressedButtons.LeftShoulder ||
                (controller.CurrentState.ThumbSticks.Left.Y > stickOffThreshhold && controller.LastState.ThumbSticks.Left.Y < stickOffThreshhold) ||
                (controller.CurrentState.ThumbSticks.Right.Y > stickOffThreshhold && controller.LastState.ThumbSticks.Right.Y < stickOffThreshhold))))
            {
            	SoundManager.Instance.PlayInstance("Click");
                // Moving up from index 0 wraps to the last gun. If down and up both fire in one
                // frame, the two steps cancel out.
                selectedIndex--;
                if (selectedIndex < 0)
                    selectedIndex = Guns.Count-1;
            }

            // B or Back closes the screen with a click.
            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {            	
                SoundManager.Instance.PlayInstance("Click");
                PopMe();
            }

            // A or Start tries to equip the highlighted gun; see SelectMenuItem.
            if (controller.PressedButtons.A || controller.PressedButtons.Start)
            {
                SelectMenuItem();
            }

            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)          
        {
        	Sprite lockSprite = _game._uiSprites["Lock"];
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            // The title-safe area is split into three equal columns, and the title is centered
            // horizontally on the middle one.
            Rectangle leftPanel = new Rectangle(
                titleSafeArea.Left,
                titleSafeArea.Top,
                titleSafeArea.Width / 3,
                titleSafeArea.Height);
            Rectangle middlePanel = new Rectangle(leftPanel.Right, titleSafeArea.Top, leftPanel.Width, titleSafeArea.Height);
            Rectangle rightPanel = new Rectangle(middlePanel.Right, titleSafeArea.Top, middlePanel.Width, titleSafeArea.Height);

            string titleText = "Select Primary";
            Vector2 titleSize;
            Vector2 titlePosition = new Vector2(middlePanel.Center.X - _game._largeSpaceFont.MeasureString(titleText).X/2f, 130);
            
            spriteBatch.Begin();
            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, titleText, titlePosition, AWColors.MenuLightTurquoise, Color.Black, 1);

			// The gun list starts at fixed screen coordinates rather than relative to the safe
			// area. Each row moves down by the measured height of that gun's name.
			titlePosition = new Vector2(500, 165);
			Color drawColor;
			
        	for(int i = 0; i<Guns.Count; i++)
			{
				// Slot 1 of PlayersGuns is the primary slot this screen edits. The equipped gun is
				// drawn orange, and this takes precedence over the lock check.
				if(_game.GameScreen.HUD.PlayersGuns[1] == Guns[i])
				{
					drawColor = selectedIndex == i ? AWColors.MenuBurntOrange : AWColors.MenuDarkBurntOrange;
				}
				else if (GunUnlocked(Guns[i]))
                {
                    // Item unlocked
                    drawColor = selectedIndex == i ? AWColors.MenuLightTurquoise : AWColors.MenuDarkTurquoise;                    
                }
                else
                {
                    // Locked guns are drawn grey, with a lock icon 20 pixels left of the name.
                    drawColor = selectedIndex == i ? Color.DarkGray : Color.DimGray;
                    
                    spriteBatch.Draw(lockSprite, new Vector2(titlePosition.X - 20, titlePosition.Y + 5), Color.White);
                }
				if(selectedIndex == i)
				{
					// The selected row gets a translucent grey bar behind it and a "<<" marker 5
					// pixels past the end of its name.
					spriteBatch.Draw(_game.DummyTexture, new Rectangle(455, (int)titlePosition.Y + 2, 374, 25), new Color(0.30f,0.30f,0.30f,0.30f));
					
					spriteBatch.DrawString(_game._medFont, "<<", new Vector2(titlePosition.X + _game._medFont.MeasureString(Guns[i].GunName).X + 5, titlePosition.Y - 5) , AWColors.MenuBurntOrange);
				}
				
				DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, Guns[i].GunName, titlePosition, drawColor, Color.Black,1);
				titlePosition.Y += _game._medFont.MeasureString(Guns[i].GunName).Y;
			}
        	
			// Right-hand detail panel: a 150×150 icon at (960, 105), the name at y 290, then the
			// description box.
			titlePosition = new Vector2(900,105);
			spriteBatch.Draw(Guns[selectedIndex].sprite, new Rectangle((int)titlePosition.X + 60, (int)(titlePosition.Y), 150,150), Color.White);
			titlePosition.Y = 290;

			titleText = Guns[selectedIndex].GunName;
			titleSize = _game._medFont.MeasureString(titleText);
			DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, titleText, titlePosition, AWColors.MenuLightTurquoise, Color.Black,1);
			titlePosition.Y += titleSize.Y + 8;

			activeItemDefinition.Text = Guns[selectedIndex].GunDefinition;
            activeItemDefinition.Draw(device, spriteBatch, gameTime, false);

            // For a locked gun, the unlock requirement is drawn at y = 290 + name height + 8 +
            // 120.
            if (!GunUnlocked(Guns[selectedIndex])) {
            	titlePosition.Y += 120;
				titleText = Guns[selectedIndex].UnlockString();
				DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, titleText, titlePosition,AWColors.MenuLightTurquoise, Color.Black, 1);
            }
			
            spriteBatch.End();
            base.Draw(device, spriteBatch, gameTime);
        }
        
        /// <summary>
        /// Either of two promo codes unlocks every gun. Five guns also have one promo code of their
        /// own. Otherwise a gun is unlocked when the local rank, compared as an integer, is at
        /// least the gun's UnlockRank.
        /// </summary>
        public bool GunUnlocked(GunClass gun)
        {
        	if(_game.FrontEnd.PromoCodes[0].Redeemed || _game.FrontEnd.PromoCodes[3].Redeemed)
        	{
        		return true;
        	}
        	
        	switch(gun.ID)
        	{
        		// Every case returns, so these guns never fall through to the rank check below.
        		case GunID.AK47 : if (_game.FrontEnd.PromoCodes[11].Redeemed) { return true; } else { return (int) RankManager.LocalPlayerRank >= (int) gun.UnlockRank; }
        		case GunID.L86 : if (_game.FrontEnd.PromoCodes[13].Redeemed) { return true; } else { return (int) RankManager.LocalPlayerRank >= (int) gun.UnlockRank; }
        		case GunID.MCS870 : if (_game.FrontEnd.PromoCodes[15].Redeemed) { return true; } else { return (int) RankManager.LocalPlayerRank >= (int) gun.UnlockRank; }
        		case GunID.MK11 : if (_game.FrontEnd.PromoCodes[14].Redeemed) { return true; } else { return (int) RankManager.LocalPlayerRank >= (int) gun.UnlockRank; }
        		case GunID.FNP90 : if (_game.FrontEnd.PromoCodes[16].Redeemed) { return true; } else { return (int) RankManager.LocalPlayerRank >= (int) gun.UnlockRank; }
        	}
			return (int) RankManager.LocalPlayerRank >= (int) gun.UnlockRank;
        }
        
        /// <summary>
        /// Does nothing if the highlighted gun is already equipped. An unlocked gun is equipped and
        /// saved as PrimaryWeapon. A locked gun plays an error sound, then opens the marketplace in
        /// trial mode, or otherwise shows a dialog naming the gun and its unlock requirement.
        /// </summary>
        private void SelectMenuItem()
        {
            if (_game.GameScreen.HUD.PlayersGuns[1] != Guns[selectedIndex])
            {
                if (GunUnlocked(Guns[selectedIndex]))
                {
                    _game.GameScreen.HUD.PlayersGuns[1] = Guns[selectedIndex];
                    _game.PlayerStats.PrimaryWeapon = Guns[selectedIndex].ID;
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
    }
}
