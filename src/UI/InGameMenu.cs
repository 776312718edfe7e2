/*
 * Provides a pause overlay on a running game. Draw dims the whole screen, draws a minimap of
 * player markers on the right-hand side, and then draws the menu items. Update sets Purchase to
 * show only in trial mode and Invite to show only for permitted online gamers, and it passes the
 * elapsed time to the HUD radar. DrawMap fits the map image into its area and maps world x/z
 * positions onto it. For each player it then picks between a rotated arrow and a fading blip,
 * based on team and radar or UAV state.
 */
using DRARAVAN.Drawing.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DRARAVAN.Drawing;
using Microsoft.Xna.Framework.GamerServices;

namespace DRARAVAN.AvatarWarfare.UI
{
    class InGameMenu : MenuScreen
    {
        AvatarWarfareGame _game;
        /// <summary>
        /// These references are kept so that Update can toggle the visibility of the two items.
        /// </summary>
        MenuItemElement purchaseInGameControl;
        MenuItemElement inviteControl;

        /// <summary>
        /// These three sprites come from the game's UI sprite table and are used only by DrawMap.
        /// </summary>
        Sprite _mapBackground;
        Sprite _playerIndicator;
        Sprite _blipPlayerIndicator;
        public InGameMenu(AvatarWarfareGame game)
            : base(game._largeFont, AWColors.MenuBlue, Color.White, false)
        {
            _game = game;
            SelectSound = "Click";
            ClickSound = "Click";
            AddMenuItem("Return", InGameMenuItems.Return);
            purchaseInGameControl = AddMenuItem("Purchase" , InGameMenuItems.Purchase);
            inviteControl = AddMenuItem("Invite Friends" ,InGameMenuItems.Invite);
            AddMenuItem("Controls", InGameMenuItems.Controls);
            AddMenuItem("Settings", InGameMenuItems.Settings);
            AddMenuItem("Main Menu", InGameMenuItems.Quit);
            
            VerticalAlignment = VerticalAlignmentTypes.Top;
            HorizontalAlignment = HorizontalAlignmentTypes.Center;
            // The menu column is 525 pixels wide from the left edge and spans the title-safe
            // height, while the map is drawn from x 640.
            DrawArea = new Rectangle(0, game.GraphicsDevice.Viewport.TitleSafeArea.Top, 525, game.GraphicsDevice.Viewport.TitleSafeArea.Height);
            _mapBackground = _game._uiSprites["MapBackground_Pause"];
            _playerIndicator = _game._uiSprites["Indicator"];
            _blipPlayerIndicator = _game._uiSprites["BlipIndicator"];
            // Negative spacing pulls consecutive items closer together than the font's normal line
            // height.
            LineSpacing = -20;
        }
    
        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            SignedInGamer gamer = CurrentGamer;
            purchaseInGameControl.Visible = Guide.IsTrialMode;
            // Invite shows only in an online game, for a gamer whose communication is not blocked
            // and who is not a guest.
            inviteControl.Visible = _game.IsOnlineGame && gamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked && !gamer.IsGuest;
            // The radar is advanced with the elapsed time here, so the HUD timers that DrawMap
            // reads keep moving while this menu updates.
            _game.GameScreen.HUD.UpdateRadar(gameTime.ElapsedGameTime);
            base.Update(game, gameTime);
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();
            Rectangle r = new Rectangle(0, 0, device.Viewport.Width, device.Viewport.Height);
            // A half-transparent black fill over the full viewport dims the game behind the menu.
            spriteBatch.Draw(_game.DummyTexture, r, new Color(0f, 0f, 0f, 0.5f));
            spriteBatch.End();
            // The drawing order is dimming first, then the map, then the menu items, so the menu
            // text sits on top.
            DrawMap(spriteBatch, device);
            base.Draw(device, spriteBatch, gameTime);
        }

        private void DrawMap(SpriteBatch spriteBatch, GraphicsDevice device)
        {
            Rectangle titleSafe = device.Viewport.TitleSafeArea;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
            // The world bounds of -1000..1000 scaled by 0.05 become -50..50, a range of 100 units
            // on each axis.
            Vector2 min = new Vector2(-1000, -1000) * 0.05f;
            Vector2 max = new Vector2(1000, 1000) * 0.05f;

            // The area starts at x 640 and is 640 minus the title-safe left margin wide. For
            // example, a left margin of 64 gives a width of 576.
            Rectangle realDrawArea = new Rectangle(640, titleSafe.Top, 640 - titleSafe.Left, titleSafe.Height);
            Rectangle spriteFinalRect;
            // The map is fitted with its aspect ratio kept: if the image is relatively wider than
            // the area it fills the width and is centred vertically, otherwise it fills the
            // height. For a 1000x500 image in a 576x600 area, 2 > 0.96, so the scale is 0.576, the
            // height is 288 and the top offset is (600-288)/2 = 156.
            if ((((float)_mapBackground.Width) / ((float)_mapBackground.Height)) > (((float)realDrawArea.Width) / ((float)realDrawArea.Height)))
            {
                float fitScale = ((float)realDrawArea.Width) / ((float)_mapBackground.Width);
                int scaledHeight = (int)(fitScale * _mapBackground.Height);
                int whiteSpace = realDrawArea.Height - scaledHeight;
                spriteFinalRect = new Rectangle(realDrawArea.Left, (whiteSpace / 2) + realDrawArea.Top, realDrawArea.Width, scaledHeight);
            }
            else
            {
                float fitScale = ((float)realDrawArea.Height) / ((float)_mapBackground.Height);
                int scaledWidth = (int)(fitScale * _mapBackground.Width);
                int whiteSpace = realDrawArea.Width - scaledWidth;
                spriteFinalRect = new Rectangle((whiteSpace / 2) + realDrawArea.Left, realDrawArea.Top, scaledWidth, realDrawArea.Height);
            }
            Vector2 realCenter = new Vector2(spriteFinalRect.Width / 2, spriteFinalRect.Height / 2);

            Vector2 range = max - min;
            // This is pixels per world unit on x and z. A width of 576 over a range of 100 gives
            // 5.76, and the Y component is 1 because height is not used.
            Vector3 scale = new Vector3(spriteFinalRect.Width / range.X, 1, spriteFinalRect.Height / range.Y);
            // Subtracting this offset moves the world minimum corner (-50, -50) onto the
            // rectangle's top-left corner.
            Vector3 zero = new Vector3(min.X, 0, min.Y);
            spriteBatch.Draw(_mapBackground, spriteFinalRect, Color.White);
            spriteBatch.End();
            // While the ECM grenade timer runs, only the map background is drawn, with no player
            // markers.
            if (!_game.GameScreen.HUD.ECMGrenadeTimer.Expired)
            {
                return;
            }
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);
            for (int i = 0; i < _game.CurrentNetworkSession.AllGamers.Count; i++)
            {
                Player p = _game.CurrentNetworkSession.AllGamers[i].Tag as Player;
                if (p == null || p.Dead)
                {
                    continue;
                }


                // Teammates always get an arrow, and enemies get one only when advanced radar is
                // on and their UAV jammer is off.
                if ((_game.GameScreen.HUD.AdvRadarEnabled && !p.UAVJammerEnabled)|| p.Team  == _game.LocalPlayer.Team)
                {
                    Vector3 position = p.LocalPosition;
                    EulerAngle ea = new EulerAngle(p.LocalRotation);
                    Angle dir = -ea.Yaw;

                    Color c = Color.Red;
                    // Enemy red fades out over the last 3 seconds: val is 1 at 42 s, 0.5 at 43.5 s
                    // and 0 at 45 s, applied to both the red channel and the alpha.
                    if (_game.GameScreen.HUD.AdvRadarTimer.ElaspedTime.TotalSeconds >= 42)
                    {
                        float val = (45 - (float)_game.GameScreen.HUD.AdvRadarTimer.ElaspedTime.TotalSeconds) / 3f;
                        c = new Color(val, 0, 0, val);
                    }

                    // Teammates are green, enemies use the fading red, and the local player is
                    // white.
                    Color drawColor = p.Team == _game.LocalPlayer.Team ? Color.LimeGreen : c;
                    if (p.IsLocal)
                        drawColor = Color.White;

                    // For example, a world x of 10 becomes (10 - -50) * 5.76 = 345.6 pixels from
                    // the rectangle's left edge.
                    Vector3 tempPosition = (position - zero) * scale;

                    Vector2 pos = new Vector2(tempPosition.X, tempPosition.Z) + new Vector2(spriteFinalRect.X, spriteFinalRect.Y);

                    spriteBatch.Draw(_playerIndicator, pos, drawColor, dir, new Vector2(_playerIndicator.Width / 2, _playerIndicator.Height / 2), 1, SpriteEffects.None, 0);
                }
                else if (p.drawUAVlocation || (_game.GameScreen.HUD.UAVenabled && !p.UAVJammerEnabled))
                {
                    // This branch is for enemies that get no arrow: they are shown as a blip at
                    // UAVLocalPosition if drawUAVlocation is set or an unjammed UAV is active.
                    Vector3 position = p.UAVLocalPosition;

                    Vector3 tempPosition = (position - zero) * scale;

                    Vector2 pos = new Vector2(tempPosition.X, tempPosition.Z) + new Vector2(spriteFinalRect.X, spriteFinalRect.Y);

                    Color c;
                    // The blip is fully transparent once both the gunfire timer (or the silencer
                    // perk) and the team-visual timer have run out.
                    if ((p.gunFiredUAVtimer.Expired || p.Perk == Perks.Silencer) && p.teamVisualUAVtimer.Expired)
                    {
                        c = new Color(0, 0, 0, 0);
                    }
                    else
                    {
                        float colorAlpha;
                        // The pulse follows the more recent of the two timers, the one with less
                        // elapsed time, and the silencer forces the team-visual timer. The alpha
                        // is a 3-second sawtooth: 1 at 0 s, 0.5 at 1.5 s, then back to 1 at 3 s.
                        if (p.Perk ==Perks.Silencer || p.teamVisualUAVtimer.ElaspedTime < p.gunFiredUAVtimer.ElaspedTime)
                        {
                            colorAlpha = 1 - (((float)p.teamVisualUAVtimer.ElaspedTime.TotalSeconds % 3) / 3f);
                        }
                        else
                        {
                            colorAlpha = 1 - ((float)p.gunFiredUAVtimer.ElaspedTime.TotalSeconds % 3 / 3f);
                        }

                        c = new Color(colorAlpha, 0, 0, colorAlpha);
                    }


                    // An active UAV sweep gives its own pulse, and whichever of the two colours
                    // has the stronger red is kept.
                    if (_game.GameScreen.HUD.UAVenabled && !p.UAVJammerEnabled)
                    {
                        float uavColorAlpha = 1 - (((float)_game.GameScreen.HUD.UAVTimer.ElaspedTime.TotalSeconds % 3) / 3f);
                        Color uavColor = new Color(uavColorAlpha, 0, 0, uavColorAlpha);
                        if (uavColor.R > c.R)
                        {
                            c = uavColor;
                        }
                    }

                    // Blips are drawn without rotation and centred on the player's mapped
                    // position.
                    spriteBatch.Draw(_blipPlayerIndicator, pos, c, Angle.Zero, new Vector2(_blipPlayerIndicator.Width / 2, _blipPlayerIndicator.Height / 2), 1, SpriteEffects.None, 0);
                }
            }
            spriteBatch.End();
        }
    }
}
