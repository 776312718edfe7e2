/*
 * Builds the attract-mode backdrop. It creates a looping camera flythrough, the environment world,
 * a sun, a sky sphere and a helicopter whose current camera drives the rendered views. The views
 * render a one-eighth-size pre-distortion target, the water reflection, the main off-screen image
 * and a post-process pass. The first instance ever created places dummy avatars at spawn bones and
 * blocks until their renderers finish loading. Each Update points the views and the audio listener
 * at the helicopter's current camera and feeds it the flythrough bone's transform.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare.Weapons.Particles;
using DRARAVAN.AvatarWarfare.AttractMode;
using DRARAVAN.AvatarWarfare.Environment;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Avatars;
using System.Text.RegularExpressions;
using DRARAVAN.Timers;
using AvatarAnimationPreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset;
using AvatarRendererState = Microsoft.Xna.Framework.GamerServices.AvatarRendererState;
using DRARAVAN.Drawing.Particles;
using System.Threading;
using DRARAVAN.Audio;

namespace DRARAVAN.AvatarWarfare
{
    public class AttractModeBackgroundScreen :
        SceneScreen
    {
        /// <summary>
        /// Static, so these assets are loaded once by the static constructor and shared by every
        /// instance.
        /// </summary>
        private static TextureCube nightSkyTexture;
        private static Effect skySphereEffect;

        AvatarWarfareGame _game;

        OneShotTimer _cameraTiltTimer = new OneShotTimer(TimeSpan.FromSeconds(15));
        ModelEntity cameraPath;
        CameraView reflectionView;
        ReflectionCamera _reflectionCamera;
        Scene _mainScene;
        RenderTarget2D _renderTargetPreDistortNoHands;
        World _environment;
        Helicopter _helicopter;
        static Model helo;
        static Model heloBlades;


        /// <summary>
        /// Static: only the first instance constructed in the process places the dummy avatars, and
        /// later instances skip it.
        /// </summary>
        static bool FirstLoad = true;

        /// <summary>
        /// Matches bone names such as "avatar_spawn12" and captures the digits (12) as AvatarNum.
        /// </summary>
        public static Regex _findAvatarName = new Regex(@"avatar_spawn(?<AvatarNum>\d+)" ,
                                            RegexOptions.CultureInvariant
                                          | RegexOptions.Compiled);


        CameraView mainView;
        CameraView preDistortView;

        AWAvatarLightManager _lighting;

        public AttractModeBackgroundScreen(AvatarWarfareGame game)
            : base(false, false)
        {
            _game = game;

            Model model = _game.Content.Load<Model>("Environment\\Camera_Flythrough");
            cameraPath = new ModelEntity(model);
            // Loops the flythrough clip from time zero; Update reads its "Camera_Path_Node" bone
            // every frame to steer the helicopter.
            cameraPath.PlayClip("Take 001", true, TimeSpan.Zero);

            PresentationParameters param = _game.GraphicsDevice.PresentationParameters;

            // One eighth of the back buffer on each side, so a 1280x720 buffer gives a 160x90
            // target. Dummy avatars' guns use it as their environment map.
            _renderTargetPreDistortNoHands = new RenderTarget2D(_game.GraphicsDevice,
                                                                param.BackBufferWidth / 8, param.BackBufferHeight / 8,
                                                                false,
                                                                param.BackBufferFormat, param.DepthStencilFormat);

            
            _environment = new World(game);
            // One lighting manager is shared by the helicopter and every dummy avatar.
            _lighting = new AWAvatarLightManager(_environment.arenaCollsion);
            _mainScene = new Scene();
            this.Scenes.Add(_mainScene);

            DirectionalLight sun = new DirectionalLight();
            Vector3 direction = Vector3.Normalize(new Vector3(0, 2, 4));
            // The world matrix's forward axis is the negated direction, pointing down and toward
            // negative Z, normalized from (0, -2, -4).
            Matrix localToWorld = Matrix.CreateWorld(Vector3.Zero, -direction, Vector3.Up);
            sun.LocalToParent = localToWorld;
            sun.LightColor = new Color(.85f, .85f, .85f);

            _mainScene.Children.Add(sun);

            _mainScene.Children.Add(cameraPath);

            SkySphere sphere = new SkySphere(_game.GraphicsDevice, 500, Vector3.Zero, 20,
                                             skySphereEffect, nightSkyTexture);
            sphere.DrawPriority = (int)DrawPriorities.Sky;
            
            // The sky sphere is handed to the helicopter rather than added to the scene here.
            _helicopter = new Helicopter(helo, heloBlades, _environment.arenaNodes, _mainScene, sphere, _game, _lighting);

            _mainScene.Children.Add(_helicopter);

            PostProcessView postView = new PostProcessView(_game, null);
            // Both views start on the helicopter's current camera, and Update reassigns it each
            // frame so a camera change is followed. The main view renders into the post-process
            // view's off-screen target.
            preDistortView = new CameraView(_renderTargetPreDistortNoHands,
                _helicopter.CurrentCamera, new FilterCallback<Entity>(Filter));
            mainView = new CameraView(postView.OffScreenTarget, _helicopter.CurrentCamera);

            // The reflection camera is built from the main view and the water plane, and its view
            // renders into the plane's reflection texture.
            _reflectionCamera = new ReflectionCamera(mainView, _environment._waterPlane);
            _mainScene.Children.Add(_reflectionCamera);
            reflectionView = new CameraView(_environment._waterPlane._reflectionTexture,
               _reflectionCamera, new FilterCallback<Entity>(WaterFilter));

            // Adds the views in order: the low-resolution and reflection targets first, then the
            // main view, then the post-process view that takes the main view's off-screen target.
            this.Views.Add(preDistortView);
            this.Views.Add(reflectionView);
            this.Views.Add(mainView);
            this.Views.Add(postView);

            _mainScene.Children.Add(_environment);

            if (FirstLoad)
            {
                PlaceDummyAvatars(_environment.arenaNodes);
                FirstLoad = false;
            }
        }
        /// <summary>
        /// Stops the helicopter sound, flushes attract bullets and releases this instance's
        /// low-resolution target before the base pop logic runs.
        /// </summary>
        public override void OnPoped()
        {
            _helicopter.StopSound();
            AttractBullet.Flush();
            _renderTargetPreDistortNoHands.Dispose();
            base.OnPoped();
        }
        /// <summary>
        /// Returns false for guns, attract players and particle emitters; any other entity is
        /// decided by CameraView.FilterDistortions.
        /// </summary>
        static bool WaterFilter(Entity e)
        {
            if (e is GunEntity)
                return false;

            if (e is AttractPlayer)
                return false;

            if (e is ParticleEmitter)
                return false;

            return CameraView.FilterDistortions(e);
        }
        /// <summary>
        /// Same exclusions as WaterFilter, applied to the low-resolution pre-distortion view.
        /// </summary>
        static bool Filter(Entity e)
        {
            if (e is GunEntity)
                return false;

            if (e is AttractPlayer)
                return false;

            if (e is ParticleEmitter)
                return false;

            return CameraView.FilterDistortions(e);
        }

        /// <summary>
        /// Runs once before the type is first used and loads through AvatarWarfareGame.Instance, so
        /// that instance must already exist by then.
        /// </summary>
        static AttractModeBackgroundScreen()
        {
            helo = AvatarWarfareGame.Instance.Content.Load<Model>("Props\\Helo");
            heloBlades = AvatarWarfareGame.Instance.Content.Load<Model>("Props\\Rotor_Blades");

            nightSkyTexture = AvatarWarfareGame.Instance.Content.Load<TextureCube>("Environment\\NightSky");
            skySphereEffect = AvatarWarfareGame.Instance.Content.Load<Effect>("SkySphere");
        }

        /// <summary>
        /// Creates one AttractPlayer per bone whose name matches the spawn pattern, numbered by the
        /// captured digits. Afterwards it blocks the calling thread until every one has finished
        /// loading.
        /// </summary>
        void PlaceDummyAvatars(Model model)
        {
            List<AttractPlayer> avatars = new List<AttractPlayer>();
            foreach (ModelBone bone in model.Bones)
            {
                Match match = _findAvatarName.Match(bone.Name);

                if (match.Success)
                {
                    int avatarNumber = int.Parse(match.Groups["AvatarNum"].Value);
                    AttractPlayer avatar = new AttractPlayer(avatarNumber, false);
                    // The spawn number is stored as the Tag, so it is an int and not a Player.
                    avatar.Tag = avatarNumber;
                    avatars.Add(avatar);
                    // Takes the bone's own Transform, which in XNA is relative to its parent bone,
                    // as the avatar's local transform. Scale is then reset to one.
                    avatar.LocalToParent = bone.Transform;
                    avatar.LocalScale = Vector3.One;
                    avatar.LightingManager = _lighting;
                    avatar.GunEntityInHand.EnvironementMap = _renderTargetPreDistortNoHands;
                    avatar.GunEntityInHand.EmissiveColor = avatar.LaserColor;
                    _mainScene.Children.Add(avatar);

                    
                }
            }
            foreach(AttractPlayer avatar in avatars)
            {
                int avatarNumber = (int)avatar.Tag;

                // Polls every 50 ms until the renderer leaves the Loading state, so the
                // constructor does not return until all avatars are loaded.
                while (avatar.AvatarRenderer.State == AvatarRendererState.Loading)
                {
                    Thread.Sleep(50);
                }
            }
        }


        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            // The base update runs first, before the flythrough bone is read.
            base.Update(game, gameTime);

            preDistortView.Camera = _helicopter.CurrentCamera;
            mainView.Camera = _helicopter.CurrentCamera;

            _cameraTiltTimer.Update(gameTime.ElapsedGameTime);


            // Looked up by name every frame, so its transform follows the looping flythrough clip.
            Bone bone = cameraPath.Skeleton["Camera_Path_Node"];

            _helicopter.BoneTransform = bone.Transform;


            Matrix camToWorld = mainView.Camera.LocalToWorld;

            // Puts the audio listener at the camera's position and orientation, so 3D sound is
            // heard from the viewpoint.
            SoundManager.ActiveListener.Position = camToWorld.Translation;
            SoundManager.ActiveListener.Forward = camToWorld.Forward;
            SoundManager.ActiveListener.Up = camToWorld.Up;
        }
    }
}
