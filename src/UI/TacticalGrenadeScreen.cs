/*
 * Lets the player choose which tactical grenade to carry from a fixed list of five types. Input
 * moves a selection index that wraps at both ends. Confirming either stores the type in
 * PlayerStats.TacticalGrenade or, if the type is locked, plays an error sound and then opens the
 * marketplace in trial mode or shows a locked dialog otherwise. Draw lists every grenade, coloured
 * by whether it is equipped, unlocked or locked, and highlights the selected row. It also shows
 * the selected grenade's sprite, name, definition and, while it is locked, its unlock requirement.
 * GrenadeUnlocked decides locking from redeemed promo codes or the local player's rank.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using DRARAVAN;
using DRARAVAN.CastleMinerZ;
using DRARAVAN.CastleMinerZ.Inventory;
using DRARAVAN.CastleMinerZ.UI;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.CastleMinerZ.Utils;
using DRARAVAN.CastleMinerZ.Net;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using DRARAVAN.Audio;
using DRARAVAN.CastleMinerZ.AI;
using DRARAVAN.Timers;
using DRARAVAN.Input;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;
#endregion

namespace DRARAVAN.AvatarWarfare.UI
{
    class TacticalGrenadeScreen : Screen
    {

        /// <summary>
        /// Index into grenades. The wraparound in OnPlayerInput keeps it between 0 and
        /// grenades.Count - 1.
        /// </summary>
        int selectedIndex = 0;
        AvatarWarfareGame _game = AvatarWarfareGame.Instance;

        /// <summary>
        /// The order in which types are added sets both the display order and the navigation order.
        /// </summary>
        List<GrenadeTypes> grenades = new List<GrenadeTypes>();
        OneShotTimer waitScrollTimer = new OneShotTimer(TimeSpan.FromSeconds(0.5));
        OneShotTimer autoScrollTimer = new OneShotTimer(TimeSpan.FromSeconds(0.1f));
        public TacticalGrenadeScreen():base(true, true)
        {
            grenades.Add(GrenadeTypes.Flash);
            grenades.Add(GrenadeTypes.Concussion);
            grenades.Add(GrenadeTypes.Smoke);
            grenades.Add(GrenadeTypes.Spawn);
            grenades.Add(GrenadeTypes.ECM);
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            // A stick only counts when it crosses 0.25 this frame after being inside that limit
            // last frame, so a held stick moves one step rather than one per frame. For example,
            // last Y -0.1 and current Y -0.4 steps down once; on the next frame last Y is -0.4, so
            // no further step.
            float sticksens = 0.25f;
            if (controller.PressedDPad.Down || controller.PressedButtons.RightShoulder ||
                (controller.CurrentState.ThumbSticks.Left.Y< -sticksens && controller.LastState.ThumbSticks.Left.Y>-sticksens)||
                (controller.CurrentState.ThumbSticks.Right.Y< -sticksens && controller.LastState.ThumbSticks.Right.Y>-sticksens) )
            {
                SoundManager.Instance.PlayInstance("Click");
                selectedIndex++;
                // Moving down past the last grenade wraps to the first.
                if (selectedIndex >= grenades.Count)
                    selectedIndex = 0;

            }

            if (controller.PressedDPad.Up || controller.PressedButtons.LeftShoulder ||
                (controller.CurrentState.ThumbSticks.Left.Y > sticksens && controller.LastState.ThumbSticks.Left.Y < sticksens) ||
                (controller.CurrentState.ThumbSticks.Right.Y > sticksens && controller.LastState.ThumbSticks.Right.Y < sticksens))
            {
                SoundManager.Instance.PlayInstance("Click");
                selectedIndex--;
                // Moving up past the first grenade wraps to the last.
                if (selectedIndex < 0)
                    selectedIndex = grenades.Count - 1;

            }


            // B or Back closes the screen with PopMe, but the rest of this method, including the
            // base call, still runs for this frame.
            if (controller.PressedButtons.B || controller.PressedButtons.Back)
            {
                SoundManager.Instance.PlayInstance("Click");
                PopMe();
            }

            if (controller.PressedButtons.A || controller.PressedButtons.Start)
                SelectMenuItem();
            
            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        public void SelectMenuItem()
        {
            // A locked selection never changes the equipped tactical grenade.
            if (GrenadeUnlocked(grenades[selectedIndex]))
            {
                _game.PlayerStats.TacticalGrenade = grenades[selectedIndex];
                SoundManager.Instance.PlayInstance("Click");
            }
            else
            {
                SoundManager.Instance.PlayInstance("MenuError");
                // Trial players are sent to the marketplace; owners instead get a dialog built
                // from the grenade's name and unlock text.
                if (Guide.IsTrialMode)
                    _game.ShowMarketPlace();
                else
                    _game.GameScreen.ShowUIDialog("Locked", "The " + Grenade.GrenadeName(grenades[selectedIndex]) + " Grenade Is Locked.\n" + Grenade.GrenadeUnlockString(grenades[selectedIndex]), true);
            }
    
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {

            Sprite lockSprite = _game._uiSprites["Lock"];

            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            // The safe area is split into thirds: the list controls use the left third, and the
            // title is centred on the middle third at y=130. For example, a safe width of 1152
            // gives two 384-wide columns.
            Rectangle controlRect = new Rectangle(titleSafeArea.Left, titleSafeArea.Top, titleSafeArea.Width / 3, titleSafeArea.Height);
            Rectangle previewRect = new Rectangle(controlRect.Right, titleSafeArea.Top, controlRect.Width, titleSafeArea.Height);

            string str = "Select Tactical";
            Vector2 pos = new Vector2(previewRect.Center.X - _game._largeSpaceFont.MeasureString(str).X / 2, 130);

            spriteBatch.Begin();
            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, str, pos, AWColors.MenuLightTurquoise, Color.Black, 1);

            // List rows start at (500,165), and each row moves down by the measured height of its
            // name.
            pos = new Vector2(500, 165);
            Color drawColor;
            for (int i = 0; i < grenades.Count; i++)
            {
                // Colour priority: the equipped grenade is always orange, even if it would count
                // as locked; next come unlocked grenades in turquoise; the rest are grey and get a
                // lock icon 20 pixels to the left. The selected row uses the brighter shade.
                if (_game.PlayerStats.TacticalGrenade == grenades[i])
                    drawColor = selectedIndex == i ? AWColors.MenuBurntOrange : AWColors.MenuDarkBurntOrange;
                else
                    if (GrenadeUnlocked(grenades[i]))
                        drawColor = selectedIndex == i ? AWColors.MenuLightTurquoise : AWColors.MenuDarkTurquoise;
                    else
                    {
                        drawColor = selectedIndex == i ? Color.DarkGray : Color.DimGray;
                        spriteBatch.Draw(lockSprite, new Vector2(pos.X - 20, pos.Y + 5), Color.White);
                    }

                if (selectedIndex == i)
                {
                   
                    // A translucent bar is drawn behind the selected row, with a fixed x of 455
                    // and a width of 374.
                    spriteBatch.Draw(_game.DummyTexture, new Rectangle(455, (int)pos.Y + 2, 374, 25), new Color(0.3f,0.3f,0.3f,0.3f));

                    // The "<<" marker is placed 5 pixels past the measured width of the selected
                    // name.
                    spriteBatch.DrawString(_game._medFont, "<<", new Vector2(pos.X + _game._medFont.MeasureString(Grenade.GrenadeName(grenades[i])).X + 5, pos.Y-5), AWColors.MenuBurntOrange);
                }

                DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, Grenade.GrenadeName(grenades[i]), pos, drawColor, Color.Black, 1);
     
                pos.Y += _game._medFont.MeasureString(Grenade.GrenadeName(grenades[i])).Y;
            }

            pos = new Vector2(900, 105);

            // Sprites is indexed by the enum's integer value, so its order must match
            // GrenadeTypes. The preview is 150x150 at (960,105).
            spriteBatch.Draw(Grenade.Sprites[(int)grenades[selectedIndex]], new Rectangle((int)pos.X + 60, (int)pos.Y, 150, 150), Color.White);


            pos.Y = 290;

            str = Grenade.GrenadeName(grenades[selectedIndex]);
            DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, str, pos, AWColors.MenuLightTurquoise, Color.Black, 1);

            Vector2 nameSize = _game._medFont.MeasureString(str);

            pos.Y += nameSize.Y + 8;

            // The definition is drawn 8 pixels below the name, in the small font.
            str = GrenadeDefinition(grenades[selectedIndex]);

            DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, str, pos, AWColors.MenuLightTurquoise, Color.Black, 1);


            // The unlock hint appears only while the selected grenade is locked, 120 pixels below
            // the definition.
            if (!GrenadeUnlocked(grenades[selectedIndex]))
            {
                pos.Y += 120;
                str = Grenade.GrenadeUnlockString(grenades[selectedIndex]);
                DrawingTools.DrawOutlinedText(spriteBatch, _game._smallFont, str, pos, AWColors.MenuLightTurquoise, Color.Black, 1);
            }


            spriteBatch.End();

            base.Draw(device, spriteBatch, gameTime);

        }

        /// <summary>
        /// Checks three sources in order: either of the codes at indices 0 or 4, then one code per
        /// type (Concussion 9, Flash 8, ECM 10, Smoke 7, Spawn 6), then rank. PromoCodes must
        /// therefore hold at least 11 entries. Types with no case go straight to the rank check.
        /// </summary>
        public bool GrenadeUnlocked(GrenadeTypes grenade)
        {
            if (_game.FrontEnd.PromoCodes[0].Redeemed || _game.FrontEnd.PromoCodes[4].Redeemed) //the full pass codes
                return true;

            switch (grenade)
            {
                case GrenadeTypes.Concussion:
                    if (_game.FrontEnd.PromoCodes[9].Redeemed)
                        return true;
                    break;
                case GrenadeTypes.Flash:
                    if (_game.FrontEnd.PromoCodes[8].Redeemed)
                        return true;
                    break;
                case GrenadeTypes.ECM:
                    if (_game.FrontEnd.PromoCodes[10].Redeemed)
                        return true;
                    break;
                case GrenadeTypes.Smoke:
                    if (_game.FrontEnd.PromoCodes[7].Redeemed)
                        return true;
                    break;
                case GrenadeTypes.Spawn:
                    if (_game.FrontEnd.PromoCodes[6].Redeemed)
                        return true;
                    break;
            }

            // Ranks are compared as integers against UnlockRanks, which is indexed by the
            // grenade's enum value. Because the test is >=, a rank exactly equal to the
            // requirement already unlocks the grenade.
            return (int)RankManager.LocalPlayerRank >= (int)Grenade.UnlockRanks[(int)grenade ];
        
        }

        /// <summary>
        /// Returns the one-line description shown under the grenade name. Any type without a case
        /// returns an empty string, so nothing visible is drawn.
        /// </summary>
        public static string GrenadeDefinition(GrenadeTypes grenade)
        {
            switch (grenade)
            {
                case GrenadeTypes.Concussion:
                    return "Blur Player's Vision";
                case GrenadeTypes.ECM:
                    return "Disable Electronic Devices";
                case GrenadeTypes.Flash:
                    return "Flash Stun Players";
                case GrenadeTypes.Smoke:
                    return "Smoke The Players";
                case GrenadeTypes.Spawn:
                    return "Choose Your Next Spawn Location";
            }

            return "";
        }
       }
}
