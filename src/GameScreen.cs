/*
 * Runs the in-match screen: Initialize builds the 3D scene, the render views, the UI stack and the
 * spawn points, after which OnUpdate and two draw callbacks run every frame. OnUpdate restores
 * normal gravity when the microgravity timer runs out. It also picks bloom and audio effects from
 * the local player's health and their flash and concussion timers. The scene screen's AfterDraw
 * callback creates the shared SpriteBatch and draws teammate and enemy name tags. The minimap
 * view's callback reuses that SpriteBatch to draw a player-centred radar. Menus and dialogs are
 * pushed onto _uiGroup, which sits above the scene screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.AvatarWarfare.Items;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare.Weapons.Projectiles;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;
using DRARAVAN.Audio;
using DRARAVAN.Timers;
using DRARAVAN.AvatarWarfare.Environment;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.Avatars;
using DRARAVAN.AvatarWarfare.Killstreaks;
using DRARAVAN.Drawing.Animation3D;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Drawing.Collision;
using DRARAVAN.Drawing.Animation3D.General;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using DRARAVAN.Collections;
using Microsoft.Xna.Framework.Content;

namespace DRARAVAN.AvatarWarfare
{
    public class GameScreen : ScreenGroup
    {
        /// <summary>
        /// Initial capacities only; GenerateSpawnPoints replaces both arrays with ones sized by the
        /// markers found in the arena model.
        /// </summary>
        public const int SpawnPointTotal = 50;
        public const int PowerUpSpawnPointTotal = 200;

        private AvatarWarfareGame _game;

        private PrimaryWeaponScreen _primaryWeaponScreen = new PrimaryWeaponScreen();
        private SidearmScreen _sidearmScreen = new SidearmScreen();
        private LethalGrenadeScreen _lethalGrenadeScreen = new LethalGrenadeScreen();
        private TacticalGrenadeScreen _tacticalGrenadeScreen = new TacticalGrenadeScreen();
        private Player _localPlayer;
        private CameraView mainView;
        private CameraView _fpsView;
        public PostProcessView postProcessView;

        public ScreenGroup _uiGroup = new ScreenGroup(true);
        public Avatar.AvatarVerifyView AvatarVerifier;

        public BloomSettings OutDoorBloomSettings = new BloomSettings(0.4f, 8, 1.25f, 1, 1, 1);
        public BloomSettings InDoorBloomSettings = new BloomSettings(1, 0, 0, 1, 0, 1);
        public BloomSettings DeathBloomSettings = new BloomSettings(0.1f, 8, 2.0f, 0.3f, 0.1f, 1f);
        public BloomSettings FlashBloomSettings = new BloomSettings(0, 4, 20f, 1, 0.25f, 1);
        public BloomSettings ConcussionBloomSettings = new BloomSettings(0.2f, 4, 5f, 1, 0.8f, 1f);
        public BloomSettings HUDBloomSettings = new BloomSettings(0, 12, 1f, 0, 1, 1);

        /// <summary>
        /// Starts out expired because the constructor advances it by its full span, so the
        /// gravity-restore block in OnUpdate stays idle until the timer is running again.
        /// </summary>
        public OneShotTimer MicroGravTimer = new OneShotTimer(TimeSpan.FromSeconds(30));

        public PerspectiveCamera FreeFlyCamera = new PerspectiveCamera();
        public bool FreeFlyCameraEnabled = false;

        public SpawnPoint[] _spawnPoints = new SpawnPoint[SpawnPointTotal];
        public Vector3[] _powerUpSpawnPoints = new Vector3[PowerUpSpawnPointTotal];

        Random rand = new Random();

        private static SpriteEffect _stencilEffect;

        public SummaryScreen SummaryScreen
        {
            get { return _summaryScreen; }
        }

        public InGameHUD HUD
        {
            get { return _inGameUI; }
        }

        ControllerScreen _controllerScreen;
        SettingsMenu _settingsMenu;

        public Scene _fpsScene;
        public Scene mainScene;
        public World _environment;

        CameraView reflectionView;
        ReflectionCamera _reflectionCamera;

        Screen _equipScreen;

        PerksMenu _perksMenu;
        KillStreaksMenu _killstreaksMenu;

        SummaryScreen _summaryScreen;
        InGameMenu _inGameMenu;
        InGameHUD _inGameUI;
        SkySphere _sky;

        /// <summary>
        /// While microgravity is running, ticks its timer and restores every tagged gamer's gravity
        /// on the frame it expires; then derives the frame's bloom from health and stun effects
        /// before updating child screens.
        /// </summary>
        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
            if (!MicroGravTimer.Expired)
            {
                MicroGravTimer.Update(gameTime.ElapsedGameTime);

                // Checked again after Update so the sound and gravity reset happen once, on the
                // exact frame the timer crosses its limit.
                if (MicroGravTimer.Expired)
                {
                    SoundManager.Instance.PlayInstance("PowerUp");

                    for (int i = 0; i < game.CurrentNetworkSession.AllGamers.Count; i++)
                    {
                        NetworkGamer ng = _game.CurrentNetworkSession.AllGamers[i];

                        // Gamers whose Tag has no Player attached are skipped.
                        if(ng.Tag != null)
                        {
                            Player player = (Player)ng.Tag;

                            player.Gravity = BasicPhysics.Gravity;
                        }
                    }
                }
            }

            // With an amount of 0 the lerp yields the outdoor settings unchanged; this is the
            // baseline that damage and stun effects blend away from.
            BloomSettings bs = BloomSettings.Lerp(OutDoorBloomSettings,InDoorBloomSettings,0.0f);

            // Effects only apply while the HUD is the top UI screen; any menu or dialog above it
            // switches to the fixed HUD bloom instead.
            if (_uiGroup.CurrentScreen == HUD)
            {
                // Blends from the death look toward the baseline by health, so full health shows
                // the baseline and a health of 0.5 sits halfway to the death look.
                postProcessView.BloomSettings = BloomSettings.Lerp(DeathBloomSettings, bs, HUD.PlayerHealth);

                if (!_localPlayer.FlashTimer.Expired)
                {
                    float fade = 0;

                    // The flash effect stays at full strength (fade 0) until its last three
                    // seconds. It then ramps linearly: with 1.5 s remaining, fade is 0.5 and
                    // deafness is 0.5.
                    TimeSpan remaining = _localPlayer.FlashTimer.MaxTime - _localPlayer.FlashTimer.ElaspedTime;

                    if (remaining < TimeSpan.FromSeconds(3))
                    {
                        fade = 1.0f - (float)remaining.TotalSeconds / 3f;
                        SoundManager.Instance.SetGlobalVarible("Deafness", 1.0f - fade);
                        _game.EarRingSound.SetVolume(1.0f - fade);
                    }

                    // Min/Max means the flash can only lower saturation and threshold and raise
                    // intensity relative to the health-based value, so if both flash and
                    // concussion are active the stronger value wins per channel.
                    postProcessView.BloomSettings.BloomSaturation = Math.Min(postProcessView.BloomSettings.BloomSaturation, MathHelper.Lerp(FlashBloomSettings.BloomSaturation, bs.BloomSaturation, fade));
                    postProcessView.BloomSettings.BloomThreshold = Math.Min(postProcessView.BloomSettings.BloomThreshold, MathHelper.Lerp(FlashBloomSettings.BloomThreshold, bs.BloomThreshold, fade));
                    postProcessView.BloomSettings.BloomIntensity = Math.Max(postProcessView.BloomSettings.BloomIntensity, MathHelper.Lerp(FlashBloomSettings.BloomIntensity, bs.BloomIntensity, fade));
                }
                else
                {
                    // Clears the audio deafness variable whenever no flash is active, so the
                    // muffling ends even if the timer expired before the ramp reached zero.
                    SoundManager.Instance.SetGlobalVarible("Deafness", 0);
                }

                if (!_localPlayer.ConcussionTimer.Expired)
                {
                    float fade = 0;

                    // Same three-second ramp as the flash; with 2 s remaining, fade is 1/3 and the
                    // "Stunned" audio variable is 2/3.
                    TimeSpan remaining = _localPlayer.ConcussionTimer.MaxTime - _localPlayer.ConcussionTimer.ElaspedTime;

                    if (remaining < TimeSpan.FromSeconds(3))
                    {
                        fade = 1.0f - (float)remaining.TotalSeconds / 3f;
                        SoundManager.Instance.SetGlobalVarible("Stunned", 1.0f - fade);
                    }

                    postProcessView.BloomSettings.BloomSaturation = Math.Min(postProcessView.BloomSettings.BloomSaturation, MathHelper.Lerp(ConcussionBloomSettings.BloomSaturation, bs.BloomSaturation, fade));
                    postProcessView.BloomSettings.BloomThreshold = Math.Min(postProcessView.BloomSettings.BloomThreshold, MathHelper.Lerp(ConcussionBloomSettings.BloomThreshold, bs.BloomThreshold, fade));
                    postProcessView.BloomSettings.BloomIntensity = Math.Max(postProcessView.BloomSettings.BloomIntensity, MathHelper.Lerp(ConcussionBloomSettings.BloomIntensity, bs.BloomIntensity, fade));
                }
                else
                {
                    // Resets the stun audio variable every frame no concussion is active.
                    SoundManager.Instance.SetGlobalVarible("Stunned", 0);
                }

            }
            else
            {
                postProcessView.BloomSettings = HUDBloomSettings;
            }

            _game.SetAudio(1,0,0);

            base.OnUpdate(game, gameTime);
        }


        public void ShowInGameMenu()
        {
            _uiGroup.PushScreen(_inGameMenu);
        }

        /// <summary>
        /// Guarded so the summary screen is never pushed twice; scores are repopulated only when it
        /// is actually shown.
        /// </summary>
        public void ShowSummaryScreen()
        {
            if (!_uiGroup.Contains(_summaryScreen))
            {
                _summaryScreen.PopulatePlayerScores();
            
                _uiGroup.PushScreen(_summaryScreen);
            }
        }

        public void ShowPrimaryWeaponScreen()
        {
            _uiGroup.PushScreen(_primaryWeaponScreen);
        }

        public void ShowSidearmScreen()
        {
            _uiGroup.PushScreen(_sidearmScreen);
        }

        public void ShowLethalGrenadeScreen()
        {
            _uiGroup.PushScreen(_lethalGrenadeScreen);
        }

        public void ShowTacticalGrenadeScreen()
        {
            _uiGroup.PushScreen(_tacticalGrenadeScreen);
        }

        public void ShowPerksScreen()
        {
            _uiGroup.PushScreen(_perksMenu);
        }

        public void ShowKillstreaksMenu()
        {
            _uiGroup.PushScreen(_killstreaksMenu);
        }

        public void ShowEquipScreen()
        {
            _uiGroup.PushScreen(_equipScreen);
        }

        /// <summary>
        /// Builds a message-only dialog using the game's dialog image and small font and shows it
        /// on the UI stack; drawbehind is passed straight to the dialog.
        /// </summary>
        public void ShowUIDialog(string title, string message, bool drawbehind)
        {
            DialogScreen ds = new DialogScreen(title, message, null, false, _game.DialogScreenImage, _game._smallFont,drawbehind);
            ds.TitlePadding = new Vector2(55,15);
            ds.DescriptionPadding = new Vector2(25,35);
            ds.ButtonsPadding = new Vector2(25, 20);
            ds.ClickSound = "Click";
            ds.OpenSound = "Popup";

            _uiGroup.ShowDialogScreen(ds, null);
        }

        /// <summary>
        /// Half-resolution render of the world from the current main camera, filtered of guns and
        /// particles by Filter; valid only after Initialize creates the target.
        /// </summary>
        public Texture2D WorldEnvMap
        {
            get
            {
                return _renderTargetPreDistortNoHands;
            }
        }

        public Texture2D LastFrame
        {
            get
            {
                return postProcessView.LastFrame;
            }
        }

        static TextureCube nightSkyTexture;
        static Effect skySphereEffect;
        /// <summary>
        /// Loads shared sky assets once through AvatarWarfareGame.Instance, so the game instance
        /// and its content manager must exist before GameScreen is first used.
        /// </summary>
        static GameScreen()
        {
            nightSkyTexture = AvatarWarfareGame.Instance.Content.Load<TextureCube>(@"Environment\NightSky");
            skySphereEffect = AvatarWarfareGame.Instance.Content.Load<Effect>("SkySphere");
        }

        CameraView preDistortView;
        RenderTarget2D _renderTargetPreDistortNoHands;

        public GameScreen()
            : base(false)
        {
        }

        /// <summary>
        /// Only this constructor sets the game and local player; Initialize depends on both, so the
        /// parameterless constructor leaves an instance Initialize cannot use.
        /// </summary>
        public GameScreen(AvatarWarfareGame game, Player localPlayer)
            : base(false)
        {
            _game = game;
            _localPlayer = localPlayer;

            // Advancing by the full 30 seconds makes the timer expired from the start, so no
            // gravity reset fires at match start.
            MicroGravTimer.Update(TimeSpan.FromSeconds(30));
        }

        public Camera MainViewCamera
        {
            get
            {
                return mainView.Camera;
            }
        }

        /// <summary>
        /// Must run once before the first update or draw. It corrects the saved loadout against
        /// unlocks, then builds the world, spawn points, menus, scene graph and render views.
        /// </summary>
        public void Initialize()
        {
            _summaryScreen = new SummaryScreen();
            _perksMenu = new PerksMenu(_game);
            _killstreaksMenu = new KillStreaksMenu(_game);

            _stencilEffect = new SpriteEffect(_game.Content.Load<Effect>(@"UI\StencilEffect"));

            //adjust stock equipment selection for locked equipment
            if (!_primaryWeaponScreen.GunUnlocked(GunClass.GetGunType(_game.PlayerStats.PrimaryWeapon)))
            {
                // Each locked loadout slot falls back to a stock item: M16, Colt, normal grenade,
                // flash grenade.
                _game.PlayerStats.PrimaryWeapon = GunID.M16;
            }

            if (!_sidearmScreen.GunUnlocked(GunClass.GetGunType(_game.PlayerStats.Sidearm)))
            {
                _game.PlayerStats.Sidearm = GunID.Colt;
            }

            if (!_lethalGrenadeScreen.GrenadeUnlocked(_game.PlayerStats.LethalGrenade))
            {
                _game.PlayerStats.LethalGrenade = GrenadeTypes.Normal;
            }

            if (!_tacticalGrenadeScreen.GrenadeUnlocked(_game.PlayerStats.TacticalGrenade))
            {
                _game.PlayerStats.TacticalGrenade = GrenadeTypes.Flash;
            }

            // A locked perk falls back to ClipSize when that is unlocked, otherwise to no perk.
            if (!_perksMenu.PerkUnlocked(_game.PlayerStats.Perk))
            {
                if (_perksMenu.PerkUnlocked(Perks.ClipSize))
                {
                    _game.PlayerStats.Perk = Perks.ClipSize;
                }
                else
                {
                    _game.PlayerStats.Perk = Perks.None;
                }
            }

            for (int i = 0; i < _game.PlayerStats.KillstreaksList.Count; i++)
            {
                if (!_killstreaksMenu.KillStreakUnlocked(_game.PlayerStats.KillstreaksList[i]))
                {
                    // Decrementing i after RemoveAt re-examines the element that shifted into slot
                    // i; without it two adjacent locked killstreaks would leave the second one in
                    // place.
                    _game.PlayerStats.KillstreaksList.RemoveAt(i);
                    i--;
                }
            }

            PresentationParameters pp = _game.GraphicsDevice.PresentationParameters;

            // Half the back-buffer size on each axis; on a 1280x720 buffer this target is 640x360,
            // and it is exposed as WorldEnvMap.
            _renderTargetPreDistortNoHands = new RenderTarget2D(_game.GraphicsDevice, pp.BackBufferWidth / 2, pp.BackBufferHeight / 2, false, pp.BackBufferFormat, pp.DepthStencilFormat, 1, RenderTargetUsage.DiscardContents);

           // Colour source Zero with destination One keeps the target's colour untouched, while
           // alpha source One and destination Zero replaces alpha with the incoming value; the
           // minimap stencil pass uses this to cut the radar's shape without tinting it.
           multiplyState.AlphaBlendFunction = BlendFunction.Add;
            multiplyState.AlphaSourceBlend = Blend.One;
            multiplyState.AlphaDestinationBlend = Blend.Zero;
            multiplyState.ColorBlendFunction = BlendFunction.Add;
            multiplyState.ColorSourceBlend = Blend.Zero;
            multiplyState.ColorDestinationBlend = Blend.One;

            _mapBackground = _game._uiSprites["MapBackground"];
            _playerIndicator = _game._uiSprites["Indicator"];
            _blipPlayerIndicator = _game._uiSprites["BlipIndicator"];
            _mapOverlay = _game._uiSprites["MapOverlay"];
            _mapStencil = _game._uiSprites["MapStencil"];

            _environment = new World(_game);

            // Spawn markers come from the arena model's bones, so spawning depends on the
            // environment being created first.
            GenerateSpawnPoints(_environment.arenaNodes);
            AvatarLighting = new AWAvatarLightManager(_environment.arenaCollsion);

            // 150x150 target with mipmaps that the minimap view renders into and its AfterDraw
            // callback draws over.
            _minimapTarget = new RenderTarget2D(_game.GraphicsDevice, 150, 150, true, SurfaceFormat.Color, DepthFormat.None);

            _controllerScreen = new ControllerScreen(_game, true);
            _settingsMenu = new SettingsMenu(_game);
            _inGameUI = new InGameHUD(_game);
            _equipScreen = new EquipScreenGroup(_game);
            _inGameMenu = new InGameMenu(_game);
            _inGameMenu.MenuItemSelected += new EventHandler<SelectedMenuItemArgs>(_inGameMenu_MenuItemSelected);

            SceneScreen sscreen = new SceneScreen(false, false);

            // The scene screen is pushed before _uiGroup so the UI sits on top of the 3D view.
            this.PushScreen(sscreen);
            this.PushScreen(this._uiGroup);
            _uiGroup.PushScreen(_inGameUI);
            // The summary screen starts on top of the HUD, so the bloom in OnUpdate uses
            // HUDBloomSettings until it is dismissed.
            this.ShowSummaryScreen();

            sscreen.AfterDraw += new EventHandler<DrawEventArgs>(gameScreen_AfterDraw);

            mainScene = new Scene();
            sscreen.Scenes.Add(mainScene);

            mainScene.Children.Add(FreeFlyCamera);

            DirectionalLight dl = new DirectionalLight();
            Vector3 direction = Vector3.Normalize(new Vector3(0, 2, 4));
            // The light faces along -direction, a normalised (0, 2, 4); CreateWorld takes that as
            // the light's forward vector with world up as its up.
            dl.LocalToParent = Matrix.CreateWorld(Vector3.Zero, -direction, Vector3.Up);
            dl.LightColor = new Color(.65f,.65f,.65f);
            mainScene.Children.Add(dl);

            _sky = new SkySphere(_game.GraphicsDevice, 500f, Vector3.Zero, 20, skySphereEffect, nightSkyTexture);
            _sky.DrawPriority = (int)DrawPriorities.Sky;

            mainScene.Children.Add(_environment);

            mainScene.Children.Add(_localPlayer);
            // The local player and their avatar are hidden because the first-person view shows
            // only the separately rendered hands.
            _localPlayer.Visible = false;
            _localPlayer.Avatar.Visible = false;
            // Parenting the sky sphere to the local player keeps the 500-unit sphere centred on
            // them as they move.
            _localPlayer.Children.Add(_sky);

            View minimapView = new View(_minimapTarget);
            minimapView.BackgroundColor = new Color(0, 10, 53);
            sscreen.Views.Add(minimapView);
            minimapView.AfterDraw += new EventHandler<DrawEventArgs>(minimapView_AfterDraw);

            postProcessView = new PostProcessView(_game);

            _fpsScene = new Scene();
            sscreen.Scenes.Add(_fpsScene);

            _localPlayer.FPSMode = true;
            _localPlayer.SetupFrontCamera();

            _localPlayer.FPSCamera.NearPlane = .1f;

            // Renders the world without hands into the half-size env-map target, using Filter to
            // drop guns and particles.
            preDistortView = new CameraView(_renderTargetPreDistortNoHands, _localPlayer.FPSCamera, Filter);

            // mainView and _fpsView both render into postProcessView's off-screen target: the
            // world from the FPS camera, then the avatar hands from their own camera.
            mainView = new CameraView(postProcessView.OffScreenTarget, _localPlayer.FPSCamera);
            this._fpsView = new CameraView(this.postProcessView.OffScreenTarget, this._localPlayer.AvatarHandsCamera);
            // The reflection camera follows mainView and the water plane, and reflectionView
            // renders it into the water's reflection texture.
            this._reflectionCamera = new ReflectionCamera(this.mainView, this._environment._waterPlane);
            mainScene.Children.Add(_reflectionCamera);

            reflectionView = new CameraView(_environment._waterPlane._reflectionTexture, _reflectionCamera, WaterFilter);
            
            AvatarVerifier = new Avatar.AvatarVerifyView(_game.GraphicsDevice);
            sscreen.Views.Add(AvatarVerifier);

            // Views are added in this sequence, with the post-process view last so it follows
            // every view that writes to its off-screen target.
            sscreen.Views.Add(preDistortView);
            sscreen.Views.Add(reflectionView);

            sscreen.Views.Add(mainView);

            sscreen.Views.Add(this._fpsView);

            sscreen.Views.Add(postProcessView);
        }

        /// <summary>
        /// Reflection filter: drops guns, avatars and particle emitters, then leaves the rest to
        /// the standard distortion filter.
        /// </summary>
        static bool WaterFilter(Entity e)
        {
            if (e is GunEntity)
                return false;

            if (e is Avatar)
                return false;

            if (e is DRARAVAN.Drawing.Particles.ParticleEmitter)
                return false;

            return CameraView.FilterDistortions(e);
        }

        /// <summary>
        /// Same as WaterFilter except avatars are kept, so the env-map view still shows players.
        /// </summary>
        static bool Filter(Entity e)
        {
            if (e is GunEntity)//hide guns from side cameras
                return false;

            if (e is DRARAVAN.Drawing.Particles.ParticleEmitter)
                return false;

            return CameraView.FilterDistortions(e);
        }

        /// <summary>
        /// Reports true before Initialize has created the hands view.
        /// </summary>
        public bool FPSViewEnabled
        {
            get 
            {
                if (_fpsView == null)
                    return true;

                return _fpsView.Enabled; 
            }
        }

        /// <summary>
        /// Toggles between first-person and front-camera views. mainView and preDistortView always
        /// move together so the env map matches what is on screen, and turning off _fpsView hides
        /// the hands.
        /// </summary>
        public void SwitchCameras()
        {
            if (_fpsView.Enabled)
            {
                _fpsView.Enabled = false;

                mainView.Camera = _localPlayer._frontCamera;
                preDistortView.Camera = _localPlayer._frontCamera;

                _localPlayer.FPSMode = false;
            }
            else
            {
                _fpsView.Enabled = true;
                mainView.Camera = _localPlayer.FPSCamera;
                preDistortView.Camera = _localPlayer.FPSCamera;

                _localPlayer.FPSMode = true;
            }
        }

        /// <summary>
        /// Like SwitchCameras but uses the detached free-fly camera. It also flags free-fly mode
        /// and hides the title-safe overlay, and it restores both when switching back.
        /// </summary>
        public void SwitchFreeFlyCameras()
        {
            if (_fpsView.Enabled)
            {
                _fpsView.Enabled = false;
                mainView.Camera = FreeFlyCamera;
                preDistortView.Camera = FreeFlyCamera;

                _localPlayer.FPSMode = false;
                FreeFlyCameraEnabled = true;
                _game.ShowTitleSafeArea = false;


            }
            else
            {
                _fpsView.Enabled = true;
                mainView.Camera = _localPlayer.FPSCamera;
                preDistortView.Camera = _localPlayer.FPSCamera;

                _localPlayer.FPSMode = true;
                FreeFlyCameraEnabled = false;
                _game.ShowTitleSafeArea = true;
            }
        }

       /// <summary>
       /// Signed angle to rotate v1 onto v2, as the difference of their atan2 headings; v1 = (1,0)
       /// and v2 = (0,1) give 90 degrees.
       /// </summary>
       static Angle AngleRotationBetween(Vector2 v1, Vector2 v2)
        {
            return Angle.ATan2(v2.Y, v2.X) - Angle.ATan2(v1.Y, v1.X);
        }
        BlendState multiplyState = new BlendState();

        /// <summary>
        /// Draws the radar into the minimap target: the map rotated around the local player,
        /// friendly and enemy markers, the overlay, then an alpha stencil. It returns early until
        /// gameScreen_AfterDraw has created the SpriteBatch, and while an ECM grenade is affecting
        /// the HUD.
        /// </summary>
        private void minimapView_AfterDraw(object sender, DrawEventArgs e)
        {
            if (spriteBatch == null)
                return;

            if (!HUD.ECMGrenadeTimer.Expired)
                return;

            float size = .5f;
           spriteBatch.Begin();
           // The map spans world coordinates -50 to 50 on X and Z, a 100-unit square.
           Vector2 topLeft = new Vector2(-1000, -1000) * 0.05f;
            Vector2 lowerRight = new Vector2(1000, 1000) * 0.05f;

            Vector2 center = new Vector2(_minimapTarget.Width / 2, _minimapTarget.Height / 2);
            Vector2 sizef = lowerRight - topLeft;

            // Pixels per world unit at the 0.5 draw scale: a 1000-pixel-wide background gives 0.5
            // * 1000 / 100 = 5.
            Vector3 scale = new Vector3(size * _mapBackground.Width / sizef.X, 1, size * _mapBackground.Height / sizef.Y);

            Vector3 ptopLeft = new Vector3(topLeft.X, 0, topLeft.Y);
            // Local player's offset from the map corner in scaled units; dividing by size below
            // turns it into a texture-pixel origin. A player at x = 0 on a 1000-pixel map gives
            // origin 500, its centre.
            Vector3 posorigin = (_game.LocalPlayer.LocalPosition - ptopLeft) * scale;
            Vector2 posorigin2 = new Vector2(posorigin.X, posorigin.Z);
            Matrix wtg = _game.LocalPlayer.WorldToLocal;
            // Rotates the map so the player's facing, with Z flipped into screen space, points up
            // the minimap.
            Angle rotationOrigin = AngleRotationBetween(new Vector2(wtg.Forward.X, -wtg.Forward.Z), new Vector2(0, 1));

            // Using the player's map position as the sprite origin pins that point to the minimap
            // centre, so the map scrolls under a fixed player marker.
            spriteBatch.Draw(_mapBackground, center, Color.White, rotationOrigin, posorigin2 / size, size, SpriteEffects.None, 0);

            spriteBatch.End();


            // Additive blending makes overlapping markers brighten, and a fully transparent colour
            // adds nothing.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive);

            spriteBatch.Draw(_playerIndicator, center, Color.White, Angle.Zero, new Vector2(_playerIndicator.Width / 2, _playerIndicator.Height / 2), 1, SpriteEffects.None, 0);

            for (int i = 0; i < _game.CurrentNetworkSession.RemoteGamers.Count; i++)
            {
                Player driver = _game.CurrentNetworkSession.RemoteGamers[i].Tag as Player;

                if (driver != null && driver.Dead == false)
                {
                    // Exact markers are shown for teammates always, and for enemies only while
                    // advanced radar is on and they have no jammer.
                    if ((HUD.AdvRadarEnabled && driver.UAVJammerEnabled == false) || driver.Team == _localPlayer.Team)
                    {
                        // Multiplying by the local player's WorldToLocal gives positions relative
                        // to the local player and already rotated with the map, so only scaling is
                        // needed.
                        Matrix wt = driver.LocalToWorld * wtg;
                        Vector3 pos = wt.Translation * scale;
                        Vector2 pos2 = new Vector2(pos.X, pos.Z);

                        Angle rotation = AngleRotationBetween(new Vector2(wt.Forward.X,-wt.Forward.Z), new Vector2(0, 1));

                        Color color = Color.Red;

                        // Enemy markers fade out over the last three seconds before 45 seconds of
                        // advanced radar; at 43.5 s fade is 0.5.
                        if (HUD.AdvRadarTimer.ElaspedTime.TotalSeconds >= 42.0f)
                        {
                            float fade = (45.0f - (float)HUD.AdvRadarTimer.ElaspedTime.TotalSeconds) / 3f;
                            color = new Color(fade, 0, 0, fade);

                        }

                        Color c = driver.Team == _localPlayer.Team ? Color.LimeGreen : color;

                        spriteBatch.Draw(_playerIndicator, center + pos2, c, rotation, new Vector2(_playerIndicator.Width / 2, _playerIndicator.Height / 2), 1, SpriteEffects.None, 0);
                    }
                    else if(driver.drawUAVlocation || (HUD.UAVenabled && driver.UAVJammerEnabled == false))
                    {
                        // Other enemies show as blips only when their UAV location is flagged or a
                        // UAV is active against an unjammed player; the blip uses UAVLocalToWorld
                        // rather than their live transform.
                        Matrix wt = driver.UAVLocalToWorld * wtg;
                        Vector3 pos = wt.Translation * scale;
                        Vector2 pos2 = new Vector2(pos.X, pos.Z);

                        Color color;

                        // && binds tighter than ||: this is (fired recently and no Silencer perk)
                        // or (team-visual timer still running).
                        if (driver.gunFiredUAVtimer.Expired == false && driver.Perk != Perks.Silencer || driver.teamVisualUAVtimer.Expired == false)
                        {
                            // Uses the timer with less elapsed time, i.e. the more recent event,
                            // unless the driver has Silencer, in which case only the team-visual
                            // timer drives the pulse.
                            if (driver.Perk == Perks.Silencer || driver.teamVisualUAVtimer.ElaspedTime < driver.gunFiredUAVtimer.ElaspedTime)
                            {
                                // Pulse repeats every three seconds, fading from full to zero; at
                                // 4.5 s elapsed fade is 1 - 1.5/3 = 0.5.
                                float fade = (1.0f - ((float)driver.teamVisualUAVtimer.ElaspedTime.TotalSeconds % 3) / 3.0f);
                                color = new Color(fade, 0, 0, fade);
                            }
                            else
                            {
                                float fade = (1.0f - ((float)driver.gunFiredUAVtimer.ElaspedTime.TotalSeconds % 3) / 3.0f);
                                color = new Color(fade, 0, 0, fade);


                            }
                        }
                        else
                        {
                            // Fully transparent, which draws nothing under additive blending
                            // unless the UAV pulse below replaces it.
                            color = new Color(0, 0, 0, 0);
                        }

                        if (HUD.UAVenabled && driver.UAVJammerEnabled == false)
                        {
                            float fade = (1.0f - ((float)HUD.UAVTimer.ElaspedTime.TotalSeconds % 3) / 3.0f);
                            Color uavColor = new Color(fade, 0, 0, fade);

                            // Keeps whichever pulse is brighter, compared on the red channel since
                            // both are pure red.
                            if (uavColor.R > color.R)
                            {
                                color = uavColor;
                            }
                        }

                        spriteBatch.Draw(_blipPlayerIndicator, center + pos2, color, Angle.Zero, new Vector2(_playerIndicator.Width / 2, _playerIndicator.Height / 2), 1, SpriteEffects.None, 0);
                    }
                }
            }
            spriteBatch.Draw(_mapOverlay, new Rectangle(0, 0, _minimapTarget.Width, _minimapTarget.Height), Color.White);
            spriteBatch.End();


            // Stencil pass using multiplyState and the stencil effect: colours already drawn are
            // kept and only the minimap's alpha is rewritten.
            spriteBatch.Begin(SpriteSortMode.Immediate, multiplyState, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, _stencilEffect);

            spriteBatch.Draw(_mapStencil, new Rectangle(0, 0, _minimapTarget.Width, _minimapTarget.Height), Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// Checks the avatar through AvatarVerifier, then adds the player to the scene hidden.
        /// </summary>
        public void AddPlayer(Player player)
        {
           
            AvatarVerifier.VerifyAvatar(player.Avatar);
            
            mainScene.Children.Add(player);
            player.Visible = false;
        }

        #region Spawn Points

        /// <summary>
        /// rand.Next(n) returns 0 to n-1; with no spawn markers it returns 0 and indexing the empty
        /// array throws.
        /// </summary>
        public SpawnPoint GetRandomSpawnPoint()
        {
            int index = rand.Next(_spawnPoints.Length);

            return _spawnPoints[index];
        }

        /// <summary>
        /// Picks the spawn point whose nearest visible enemy is farthest away. With no visible
        /// enemies, every point scores 99999 and index 0 wins, and ties keep the earlier index.
        /// </summary>
        public SpawnPoint GetFarthestSpawnPoint()
        {
            int bestSpawn = 0;
            float bestSpawnDistance = 0;

            for (int i = 0; i < _spawnPoints.Length; i++)
            {
                // Sentinel for "no enemy seen"; any real distance below it replaces it.
                float closestDriverDistance = 99999;

                for (int k = 0; k < _game.CurrentNetworkSession.AllGamers.Count; k++)
                {
                    NetworkGamer ng = _game.CurrentNetworkSession.AllGamers[k];

                    if (ng.Tag != null)
                    {
                        Player driver = (Player)ng.Tag;

                        if (driver.Visible && driver.Team != _localPlayer.Team)
                        {
                            float currentDistance = Vector3.Distance(_spawnPoints[i].Position, driver.LocalPosition);

                            if (currentDistance < closestDriverDistance)
                                closestDriverDistance = currentDistance;
                        }
                    }
                }

                if (closestDriverDistance > bestSpawnDistance) 
                {
                    bestSpawnDistance = closestDriverDistance;
                    bestSpawn = i;
                }
            }

            return _spawnPoints[bestSpawn];
        }

        /// <summary>
        /// Scans the arena model's bones: names starting "PS_" become spawn points built from the
        /// bone transform, and names starting "IS_" become power-up positions taken from the
        /// transform's translation.
        /// </summary>
        private void GenerateSpawnPoints(Model model)
        {
            List<SpawnPoint> spawnList = new List<SpawnPoint>();
            foreach (ModelBone modelBone in model.Bones)
            {
                if (modelBone.Name.StartsWith("PS_"))
                {
                    spawnList.Add(new SpawnPoint(modelBone.Transform));
                }
            }

            // Replaces the preallocated array, so its length now equals the number of "PS_" bones
            // found, possibly zero.
            _spawnPoints = spawnList.ToArray();

           
            List<Vector3> powerUpList = new List<Vector3>();
            foreach (ModelBone modelBone in model.Bones)
            {
                if (modelBone.Name.StartsWith("IS_"))
                {
                    // Transforming the origin extracts just the bone's position.
                    powerUpList.Add(Vector3.Transform(Vector3.Zero,modelBone.Transform));
                }
            }

            _powerUpSpawnPoints = powerUpList.ToArray();

        }

        #endregion

       public AWAvatarLightManager AvatarLighting;
       

        public RenderTarget2D _minimapTarget;

        private Sprite _mapBackground;
        private Sprite _mapOverlay;
        private Sprite _mapStencil;
        private Sprite _playerIndicator;
        private Sprite _blipPlayerIndicator;

        SpriteBatch spriteBatch;

        /// <summary>
        /// After the scene draws, creates the shared SpriteBatch on first use and draws name tags
        /// over the frame. Each frame, the line-of-sight test is run for at most one teammate in
        /// rotation, while enemies are tested every frame.
        /// </summary>
        private void gameScreen_AfterDraw(object sender, DrawEventArgs e)
        {
            if (spriteBatch == null)
                spriteBatch = new SpriteBatch(e.Device);

            // Without a network session there are no gamers to tag, so nothing is drawn.
            if (_game.CurrentNetworkSession != null)
            {
                Matrix view = mainView.Camera.View;
                Matrix projection = mainView.Camera.GetProjection(e.Device);
                Matrix viewProjection = view * projection;

                spriteBatch.Begin();

                int friendCount = 0;

                for (int i = 0; i < _game.CurrentNetworkSession.AllGamers.Count; i++)
                {
                    NetworkGamer ng = _game.CurrentNetworkSession.AllGamers[i];

                    if (ng.Tag != null && !ng.IsLocal)
                    {
                        Player driver = (Player)ng.Tag;

                        if (driver.Team == _localPlayer.Team)
                        {
                            // Only the teammate whose order matches friendToUpdate is ray-tested
                            // this frame. An unblocked line turns its tag on, and nothing here
                            // turns a teammate's tag back off.
                            if (friendCount == friendToUpdate)
                            {
                                // Both endpoints are raised one unit on Y so the test runs above
                                // the floor.
                                LineF3D line = new LineF3D(_localPlayer.LocalPosition + Vector3.UnitY, driver.LocalPosition + Vector3.UnitY);
                                float? collidesWith = AvatarWarfareGame.Instance.GameScreen._environment.arenaCollsion.CollidesWith(line);

                                if (!collidesWith.HasValue)
                                {
                                    driver.DrawNametag = true;
                                }
                            }
                            friendCount++;

                        }
                        else if (driver.DrawNametag)
                        {
                            LineF3D line = new LineF3D(_localPlayer.LocalPosition + Vector3.UnitY, driver.LocalPosition + Vector3.UnitY);
                            float? collidesWith = AvatarWarfareGame.Instance.GameScreen._environment.arenaCollsion.CollidesWith(line);

                            if (collidesWith.HasValue)
                            {
                                driver.DrawNametag = false;
                            }
                        }

                        // Tags are suppressed while an ECM grenade affects the HUD or while the
                        // local player is flashed.
                        if (driver.Visible && driver.DrawNametag && HUD.ECMGrenadeTimer.Expired && _localPlayer.FlashTimer.Expired)
                        {
                            Vector3 namePos = driver.LocalPosition + new Vector3(0, 2, 0);
                            // Projects a point two units above the player into clip space; a
                            // positive Z skips points behind the camera.
                            Vector4 rp4 = Vector4.Transform(namePos, viewProjection);

                            if (rp4.Z > 0)
                            {
                                Vector3 rp = new Vector3(rp4.X / rp4.W, rp4.Y / rp4.W, rp4.Z / rp4.W);

                                // Maps normalised device coordinates to pixels. X goes from -1..1
                                // to 0..1, and Y is flipped because screen Y grows downward, so
                                // (0, 0) lands at the viewport centre.
                                rp *= new Vector3(.5f, -.5f, 1);
                                rp += new Vector3(.5f, .5f, 0);
                                rp *= new Vector3(e.Device.Viewport.Width, e.Device.Viewport.Height, 1);

                                Vector2 size = _game._nameTagFont.MeasureString(ng.Gamertag);

                                Color c;
                                float alpha;

                                if (driver.Team == _localPlayer.Team)
                                {
                                    c = Color.LightGreen;
                                    // Teammate tags stay fully visible for the first quarter, then
                                    // fade to zero at the end. At 0.5 complete, alpha = 1 -
                                    // 0.25/0.75 ≈ 0.67.
                                    alpha = driver.NameTagTimer.PercentComplete <= 0.25f ? 1.0f : 1.0f - ((driver.NameTagTimer.PercentComplete - 0.25f) / 0.75f);
                                }
                                else
                                {
                                    c = Color.PaleVioletRed;
                                    // Enemy tags fade linearly over the whole name-tag timer.
                                    alpha = (1.0f - driver.NameTagTimer.PercentComplete);
                                } 
                                
                                // Colour channels are multiplied by alpha as well as the alpha
                                // channel, the premultiplied form SpriteBatch's default blending
                                // expects.
                                c = new Color((int)(c.R * alpha),(int)(c.G * alpha),(int)(c.B * alpha), (int)(255 * alpha));

                                Color o = Color.Black;

                                
                                o = new Color((int)(o.R * alpha), (int)(o.G * alpha), (int)(o.B * alpha), (int)(255 * alpha));

                                DrawingTools.DrawOutlinedText(spriteBatch, _game._nameTagFont, ng.Gamertag, new Vector2(rp.X, rp.Y) - size / 2, c, o, 1);
                            }
                        }
                    }
                }

                friendToUpdate++;

                // Cycles one past the last teammate before wrapping: with 3 teammates the index
                // runs 0, 1, 2, 3, then back to 0.
                if (friendToUpdate > friendCount)
                {
                    friendToUpdate = 0;
                }

                spriteBatch.End();
            }
        }

        /// <summary>
        /// Index of the teammate whose line of sight is tested in the next draw; advanced by
        /// gameScreen_AfterDraw.
        /// </summary>
        int friendToUpdate = 0;

        /// <summary>
        /// Handles in-game menu picks; the menu item's Tag holds its InGameMenuItems value.
        /// </summary>
        void _inGameMenu_MenuItemSelected(object sender, SelectedMenuItemArgs e)
        {
            InGameMenuItems item = (InGameMenuItems)e.MenuItem.Tag;
            SignedInGamer gamer = Screen.CurrentGamer;

            switch (item)
            {
                case InGameMenuItems.Return:
                    // Pops the top screen off the UI stack, which is the in-game menu itself when
                    // it was opened with ShowInGameMenu.
                    _uiGroup.PopScreen();
                    break;
                case InGameMenuItems.Quit:
                    _game.EndGame();
                    break;
                case InGameMenuItems.Purchase: 
                {
                    //show market place
                    _game.ShowMarketPlace();
                    break;
                }
                case InGameMenuItems.Controls:
                    _uiGroup.PushScreen(_controllerScreen);
                    break;
                case InGameMenuItems.Settings:
                    _uiGroup.PushScreen(_settingsMenu);
                    break;
                case InGameMenuItems.Invite:
                {
                    // Invites open only for a non-guest gamer whose communication privilege is not
                    // blocked; otherwise the selection does nothing.
                    if (gamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked && !gamer.IsGuest)
                    {
                        _game.ShowInvite(true);
                        break;
                    }
                    break;
                }
            }
        }
    }
}
