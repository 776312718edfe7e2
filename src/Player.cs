/*
 * Represents one networked player, local or remote, built around an avatar model that carries a
 * gun, grenades, cameras, a shadow and FPS physics. For the local player, input enters through
 * ProcessInput and goes to UpdateAnimation. That method runs an upper-body state machine
 * (shoulder, reload, bolt, switch guns), blends the walk and run legs, sets the camera field of
 * view and writes the movement velocity. Remote players are driven instead by ProcessMessage,
 * which copies their state and spawns their bullets, rockets and grenades. Each frame OnUpdate
 * advances timers, sprint, recoil decay, cloak, audio and a downward ground ray, and
 * ResolveCollsion sweeps an ellipsoid through the world. Flags such as Reloading, BoltGun,
 * SwitchGuns, Shouldering and UsingGun are set from outside and consumed by UpdateAnimation on its
 * next call.
 */
namespace DRARAVAN.AvatarWarfare {
    using DRARAVAN.AvatarWarfare.Environment;
    using DRARAVAN.AvatarWarfare.Net;
    using DRARAVAN.AvatarWarfare.UI;
    using DRARAVAN.AvatarWarfare.Weapons;
    using DRARAVAN.AvatarWarfare.Weapons.Grenades;

    using DRARAVAN.Avatars;
    using DRARAVAN.Collections;
    using DRARAVAN.Drawing;
    using DRARAVAN.Drawing.Animation;
    using DRARAVAN.Drawing.Collision;
    using DRARAVAN.Drawing.Lights;
    using DRARAVAN.Input;
    using DRARAVAN.Net;
    using DRARAVAN.Timers;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Net;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using DRARAVAN.Audio;

    public class Player : FPSRig {
        #region Animation Channels
        /// <summary>
        /// Each value is an index into Avatar.Animations. Each channel plays its own animation, so
        /// legs, torso tilt, upper body, gun use, head, death and left arm can all run at the same
        /// time.
        /// </summary>
        public enum AnimChannels {
            Lower = 0,
            Tilt = 1,
            Upper = 2,
            UpperUse = 3,
            Head = 4,
            Death = 5,
            LeftArm = 6
        }
        /// <summary>
        /// Held in currentAnimState. Unshouldered is the resting state: reload, bolt and gun switch
        /// can only start from it. Shouldering leads to Shouldered, and UnShouldering returns to
        /// Unshouldered. A gun switch runs Dropping, then Raising, then Unshouldered, and the
        /// Reloading and Bolting states return to Unshouldered when the Upper channel finishes.
        /// </summary>
        private enum AnimationState {
            Unshouldered = 0,
            Shouldering,
            UnShouldering,
            Shouldered,
            Reloading,
            Raising,
            Dropping,
            Bolting

        }
        #endregion

        #region Constants
        /// <summary>
        /// Horizontal radius of the collision ellipsoid and radius of the capsule. The player's
        /// collision body is 0.5 units across.
        /// </summary>
        public const float CollisionRadius = 0.25f;
        /// <summary>
        /// Squared collision radius, 0.0625. Distances can be compared against it without a square
        /// root.
        /// </summary>
        public const float CollisionRadiusSq = CollisionRadius * CollisionRadius;

        private const float FALL_DAMAGE_MIN_VELOCITY = 15.0f;
        private const float FALL_DAMAGE_VELOCITY_MULTIPLIER = 1.0f / 15.0f;
        /// <summary>
        /// Threshold on the squared displacement of one collision step. Steps whose squared length
        /// exceeds 0.005 (a move of about 0.07 units) are split in half by InnerResolveCollision.
        /// </summary>
        private const float maxMoveDelta = 0.005f;
        #endregion
        #region Fields

        /// <summary>
        /// Rank of a remote player, filled from PlayerPointsMessage through RankNumber. The local
        /// player's rank is read from RankManager and never from this field.
        /// </summary>
        private int _rank;

        /// <summary>
        /// The local copy of the score. For remote players these are overwritten whenever a
        /// PlayerPointsMessage arrives.
        /// </summary>
        public int Points, Kills, Deaths, Assists;

        #region Things we know about already...
        /// <summary>
        /// Backing value for remote players. For the local player the getter reads the HUD instead.
        /// </summary>
        private bool _isThrowingLethalGrenade;

        public Team Team;

        private ShieldBubble ShieldBubble;

        /// <summary>
        /// While the HUD exists, the local player reports the HUD's choice, so assigning this
        /// property only affects remote players or a local player without a HUD. OnUpdate uses it
        /// to decide whether a grenade cooked for 4 seconds becomes ready to throw on its own.
        /// </summary>
        public bool IsThrowingLethalGrenade {
            get {
                if (IsLocal && InGameHUD.Instance != null) {
                    return InGameHUD.Instance.IsThrowingLethalGrenade;
                }
                return _isThrowingLethalGrenade;
            }
            set {
                _isThrowingLethalGrenade = value;
            }
        }

        /// <summary>
        /// Perk assumed for a remote player until a PlayerPerksMessage sets it.
        /// </summary>
        private Perks _perk = Perks.ClipSize;

        /// <summary>
        /// Grows by the elapsed game time in every OnUpdate.
        /// </summary>
        public TimeSpan TimeConnected = TimeSpan.Zero;

        public NetworkGamer Gamer;
        public Texture2D GamerPicture;
        public GamerProfile Profile;

        public DRARAVAN.Avatars.Avatar Avatar;

        #region States
        /// <summary>
        /// Grows in OnUpdate while the grenade animation is requested and the throw is not yet
        /// ready. It is sent with the GrenadeStateMessage so receivers can start the fuse with the
        /// same cook time.
        /// </summary>
        public TimeSpan grenadeCookTime = TimeSpan.Zero;
        /// <summary>
        /// When true, UpdateAnimation follows a finished Grenade_Cook animation with Grenade_Throw.
        /// </summary>
        public bool ReadyToThrowGrenade;
        #endregion

        #region Per Perk Variables
        public float AccuracyMult = 1.0f;
        #endregion

        #endregion
        #region Collisions
        /// <summary>
        /// Axis-aligned box around the feet origin: 0.7 units wide and deep, 1.7 units tall.
        /// </summary>
        public BoundingBox PlayerAABB = new BoundingBox(
            new Vector3(-0.35f, 0f, -0.35f),
            new Vector3(0.35f, 1.7f, 0.35f));

        /// <summary>
        /// Blob shadow child. Its position, scale and alpha are reset in OnUpdate from a downward
        /// ray against the arena.
        /// </summary>
        public ModelEntity _shadow;
        /// <summary>
        /// Loaded once in the static constructor and shared by every player's shadow entity.
        /// </summary>
        static Model _shadowModel;
        #endregion

        #region AI Stuff

        public IntVector3 FocusCrate;
        public Point FocusCrateItem;

        #endregion

        #region Character Properties public
        #region Angles
        /// <summary>
        /// First-person camera field of view when unshouldered. It is divided by the gun's
        /// ShoulderMagnification when shouldered.
        /// </summary>
        public Angle DefaultFOV = Angle.FromDegrees(73.0f);
        /// <summary>
        /// Field of view for the avatar eye camera and the hands camera while unshouldered.
        /// </summary>
        public Angle DefaultAvatarFOV = Angle.FromDegrees(90.0f);

        /// <summary>
        /// Hands and eye field of view while shouldered. UpdateAnimation lerps between this and
        /// DefaultAvatarFOV during the shoulder transitions.
        /// </summary>
        public Angle ShoulderedAvatarFOV = Angle.FromDegrees(45);
        #endregion
        #region States
        /// <summary>
        /// While true, every UpdateAnimation call restarts the gun's using animation, resets
        /// gunFiredUAVtimer and snapshots the radar position.
        /// </summary>
        public bool UsingGun = false;
        /// <summary>
        /// Requested aim state. UpdateAnimation turns a change of this flag into the Shouldering or
        /// UnShouldering animation.
        /// </summary>
        public bool Shouldering = false;
        /// <summary>
        /// Request for a bolt action. It is consumed, and cleared, by UpdateAnimation once the
        /// upper body is free, or dropped at once for guns without a bolt animation.
        /// </summary>
        public bool BoltGun = false;
        /// <summary>
        /// Request to reload. UpdateAnimation starts the reload animation when the upper body is
        /// free, and FinishReload clears it.
        /// </summary>
        public bool Reloading = false;
        /// <summary>
        /// Set from the gun by PutItemInHand and passed into UpdateAnimation by ProcessInput.
        /// </summary>
        public PlayerMode _playerMode = PlayerMode.Gun;
        /// <summary>
        /// Avatar attachment points found in the constructor. The right hand holds the gun entity
        /// and the left hand holds a held grenade.
        /// </summary>
        public Entity RightHand, LeftHand;
        public GunEntity GunEntityInHand;

        /// <summary>
        /// Both flags are recomputed at the start of every UpdateAnimation. UpdateAudio reads them
        /// to choose the footstep interval.
        /// </summary>
        bool _isWalkingFast;
        bool _isMoveing;
        public bool Sprint = false;
        /// <summary>
        /// Cleared by ProcessInput whenever the movement stick is near rest (squared length below
        /// 0.1).
        /// </summary>
        public bool LockedFromFalling;

        public bool _flyMode;
        #endregion

        #region Gameplay Camera's
        /// <summary>
        /// Camera built by SetupFrontCamera. It sits in front of the player and looks back at head
        /// height.
        /// </summary>
        public BoundedLookAtCamera _frontCamera;
        /// <summary>
        /// Child of the avatar eye camera. Gun shots use its WorldToLocal to move the hand-held gun
        /// from the first-person scene into world space.
        /// </summary>
        public PerspectiveCamera AvatarHandsCamera = new PerspectiveCamera();
        #endregion

        #region Gun Properties
        /// <summary>
        /// The gun in hand. PutItemInHand keeps it matched with GunEntityInHand.
        /// </summary>
        public GunClass CurrentGun;
        /// <summary>
        /// The gun at the moment a switch started. After the drop animation, a different CurrentGun
        /// means the switch happened and the raise animation can play.
        /// </summary>
        private GunClass gunAtSwitchGunStart;
        #endregion

        #region Grenade Properties
        /// <summary>
        /// Rolling ID for grenades thrown by the local player, going 0 to 50 and then back to 0.
        /// Receivers match explode and update messages to grenades by this value.
        /// </summary>
        int currentGrenadeID;
        /// <summary>
        /// Live grenades of this player, added by GrenadeStateMessage Create and removed when an
        /// explode message with the same ID arrives. At most one Spawn grenade is kept.
        /// </summary>
        public List<Grenade> Grenades = new List<Grenade>();
        #endregion

        /// <summary>
        /// Snapshot of the transform taken by RadarScan. The radar shows this frozen pose rather
        /// than the live one.
        /// </summary>
        public Matrix UAVLocalToWorld;
        /// <summary>
        /// While running, UAVJammerEnabled is true. The constructor advances it by its full 30
        /// seconds so it starts expired.
        /// </summary>
        public OneShotTimer UAVJammerTimer = new OneShotTimer(TimeSpan.FromSeconds(30));

        /// <summary>
        /// Both start with zero length. When either one runs out on the local player, OnUpdate
        /// flags a state message so peers learn the effect ended.
        /// </summary>
        public OneShotTimer FlashTimer = new OneShotTimer(TimeSpan.Zero);
        public OneShotTimer ConcussionTimer = new OneShotTimer(TimeSpan.Zero);
        private OneShotTimer CamoTimer = new OneShotTimer(TimeSpan.FromSeconds(30));

        /// <summary>
        /// After a shot, the player shows on the radar for 3 seconds unless they have the Silencer
        /// perk. The constructor expires it at once.
        /// </summary>
        public OneShotTimer gunFiredUAVtimer = new OneShotTimer(TimeSpan.FromSeconds(3));
        /// <summary>
        /// Runs for 3 seconds after another player spotted this one outside Team Deathmatch. While
        /// it runs, drawUAVlocation is true regardless of perk.
        /// </summary>
        public OneShotTimer teamVisualUAVtimer = new OneShotTimer(TimeSpan.FromSeconds(3));
        public Vector3 UAVLocalPosition = Vector3.Zero;

        #region Mouthtimer
        /// <summary>
        /// Name tag lifetime, restarted each time DrawNametag is set true.
        /// </summary>
        public OneShotTimer NameTagTimer = new OneShotTimer(TimeSpan.FromSeconds(3d));
        /// <summary>
        /// Set by the first PlayerUpdateMessage received while visible. Until then DrawNametag
        /// stays false and its setter does nothing.
        /// </summary>
        bool playerUpdateMessageRecieved;

        /// <summary>
        /// Interval between random mouth shapes while talking. SimulateTalking re-randomizes it
        /// after each change.
        /// </summary>
        private OneShotTimer mouthTimer = new OneShotTimer(TimeSpan.FromSeconds(0.1d));
        #endregion

        /// <summary>
        /// 3D sound source that follows the player's world position in UpdateAudio. Gun, reload,
        /// footstep and grenade sounds play through it.
        /// </summary>
        public AudioEmitter SoundEmitter = new AudioEmitter();
        #region FPS Physics
        /// <summary>
        /// Players start dead. ProcessInput then only feeds zero movement to UpdateAnimation, which
        /// plays the Die animation, until this is cleared elsewhere.
        /// </summary>
        public bool Dead = true;
        public Vector3 Gravity = BasicPhysics.Gravity;
        /// <summary>
        /// Cleared at the start of each world collision pass. It is set when a contact pushes
        /// mostly upward, and OnUpdate copies it into InContact.
        /// </summary>
        private bool onGround;
        #endregion
        #region Rand
        /// <summary>
        /// Drives the random mouth expressions and their timing in SimulateTalking.
        /// </summary>
        public Random rand = new Random();
        /// <summary>
        /// Supplies the random spread in ApplyRecoil.
        /// </summary>
        private FastRand _fastRand = new FastRand();
        #endregion
        #region Timers
        /// <summary>
        /// Counts down to the next footstep. UpdateAudio advances it faster or slower through
        /// _walkSpeed and changes its length with the gait.
        /// </summary>
        private OneShotTimer _footStepTimer = new OneShotTimer(TimeSpan.FromSeconds(0.5d));
        #endregion
        #region Sounds
        /// <summary>
        /// Gait speed computed in UpdateAnimation. It scales how fast the footstep timer runs, so
        /// at 0.5 a 0.5 s interval takes a full second of game time.
        /// </summary>
        public float _walkSpeed = 1.0f;
        #endregion
        #endregion
        #endregion
        #region Properties

        /// <summary>
        /// The local rank comes from the zero-based RankManager value plus one, so LocalPlayerRank
        /// 0 reads as 1. Remote ranks use the stored value.
        /// </summary>
        public int RankNumber {
            get {
                if (IsLocal) {
                    return (int)RankManager.LocalPlayerRank + 1;
                }
                return _rank;
            }
            set {
                _rank = value;
            }
        }

        /// <summary>
        /// For the local player the perk lives in PlayerStats and is read from there. The setter
        /// always updates _perk and also writes PlayerStats when local, so both stay in step.
        /// </summary>
        public Perks Perk {
            get {
                if (IsLocal) {
                    return AvatarWarfareGame.Instance.PlayerStats.Perk;
                }
                return _perk;
            }
            set {
                _perk = value;

                if (IsLocal) {
                    AvatarWarfareGame.Instance.PlayerStats.Perk = value;
                }
            }
        }

        /// <summary>
        /// True while the jammer timer runs or, with no time limit, when the perk is BlindEye.
        /// </summary>
        public bool UAVJammerEnabled {
            get {
                return !UAVJammerTimer.Expired || Perk == Perks.BlindEye;
            }
        }
        /// <summary>
        /// The radar shows this player in two cases: within 3 s of firing without the Silencer
        /// perk, or within 3 s of being spotted by a teammate outside Team Deathmatch.
        /// </summary>
        public bool drawUAVlocation {
            get {
                if ((!gunFiredUAVtimer.Expired && Perk != Perks.Silencer) ||
                    (!teamVisualUAVtimer.Expired)) {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Freezes the radar position at the current transform. Called on each firing frame and
        /// when spotted, so the radar shows the last known spot rather than tracking live.
        /// </summary>
        public void RadarScan() {
            UAVLocalToWorld = LocalToWorld;
            UAVLocalPosition = LocalPosition;
        }

        #region Animation Trackers
        /// <summary>
        /// Shortcuts into the Avatar's animation channel array. They return null when the channel
        /// holds no animation.
        /// </summary>
        private AnimationPlayer LowerAnimation {
            get { return Avatar.Animations[(int)AnimChannels.Lower]; }
        }

        private AnimationPlayer UpperAnimation {
            get { return Avatar.Animations[(int)AnimChannels.Upper]; }
        }

        private AnimationPlayer HeadAnimation {
            get { return Avatar.Animations[(int)AnimChannels.Head]; }
        }
        #endregion

        /// <summary>
        /// Determines whether or not to show the nametag.  Regardless of the value assigned to it, this property
        /// will always be false if this player has never connected (meaning we've never recieved a player update message).
        /// </summary>
        public bool DrawNametag {
            // All three conditions must hold: the timer is still running, the player is visible,
            // and an update message has arrived.
            get {
                return !NameTagTimer.Expired && Visible && playerUpdateMessageRecieved;
            }

            // Ignored until a player update message has been received. True restarts the 3 s tag
            // timer and spreads the sighting: in Team Deathmatch the local gamer sends
            // ShowPlayerOnRadarMessage with this player's Id, and otherwise the team-visual UAV
            // timer starts and the position is snapshotted. False ends the timer by advancing it 3
            // s and clears the received flag, so the tag stays hidden until the next update
            // message arrives while visible.
            set {
                if (playerUpdateMessageRecieved) {
                    if (value) { // If Draw It...
                        NameTagTimer.Reset(); // then reset the timer as well.
                        if (AvatarWarfareGame.Instance.GameMode == GameMode.TeamDeathmatch) {
                            ShowPlayerOnRadarMessage.Send(AvatarWarfareGame.Instance.MyNetworkGamer, Gamer.Id);
                        } else {
                            teamVisualUAVtimer.Reset();
                            RadarScan();
                        }
                    } else {    // If Destroy It...
                        NameTagTimer.Update(TimeSpan.FromSeconds(3));
                        playerUpdateMessageRecieved = false;
                    }
                }
            }
        }
        #endregion

        #region Constructor Stuff
        /// <summary>
        /// Runs before the first Player is made, so AvatarWarfareGame.Instance and its Content must
        /// already exist. It loads the cloak proxy and shadow models and fills four mouth
        /// expressions; SimulateTalking shows index 0 when silent and picks among all four while
        /// talking.
        /// </summary>
        static Player() {
            mouthLevels = new AvatarExpression[4];

            AvatarProxyModel =
                AvatarWarfareGame.Instance.Content.Load<Model>("AvatarProxy");

            mouthLevels[0].Mouth = AvatarMouth.Neutral;

            mouthLevels[0].LeftEye = AvatarEye.Neutral;
            mouthLevels[0].RightEye = AvatarEye.Neutral;
            mouthLevels[1].Mouth = (AvatarMouth)9;
            mouthLevels[1].LeftEye = AvatarEye.Neutral;
            mouthLevels[1].RightEye = AvatarEye.Neutral;
            mouthLevels[2].Mouth = (AvatarMouth)8;
            mouthLevels[2].LeftEye = AvatarEye.Neutral;
            mouthLevels[2].RightEye = AvatarEye.Neutral;
            mouthLevels[3].Mouth = (AvatarMouth)5;
            mouthLevels[3].LeftEye = (AvatarEye)13;
            mouthLevels[3].RightEye = (AvatarEye)13;
            _shadowModel = AvatarWarfareGame.Instance.Content.Load<Model>("Shadow");
        }

        /// <summary>
        /// Builds the avatar from the description and parents it to this player. It also finds the
        /// hand bones, adds the muzzle flash light and shadow, starts the idle animations and
        /// installs the basic physics.
        /// </summary>
        public Player(NetworkGamer gamer, AvatarDescription description) {
            Gamer = gamer;
            Avatar = new DRARAVAN.Avatars.Avatar(description);
            Avatar.Tag = this;
            RightHand = Avatar.GetAvatarPart(AvatarBone.SpecialRight);
            LeftHand = Avatar.GetAvatarPart(AvatarBone.SpecialLeft);
            Avatar.EyePointCamera.FieldOfView = Angle.FromDegrees(90.0f);
            AvatarHandsCamera.FieldOfView = Angle.FromDegrees(90.0f);
            // The avatar starts as a child, so FPSMode reads false until it is moved to the
            // first-person scene.
            Children.Add(Avatar);

            // Light shown briefly when the gun fires in first person
            _muzzleFlashLight = new PointLight();
            // Linear falloff between the 0.25 inner and 2.0 outer radius. The light sits 1 unit up
            // and 0.25 forward, and _processGunShotMessage turns it on only in first-person mode.
            _muzzleFlashLight.FallOff = FallOffType.Linear;
            _muzzleFlashLight.InnerRadius = 0.25f;
            _muzzleFlashLight.OuterRadius = 2.0f;
            _muzzleFlashLight.LightColor = new Color(255, 255, 190);
            _muzzleFlashLight.LocalPosition = new Vector3(0, 1, -0.25f);
            _muzzleFlashLight.Visible = false;
            Children.Add(_muzzleFlashLight);

            // The draw priority is set before SetupAnimation, which needs the avatar's animation
            // channels.
            Avatar.DrawPriority = (int)DrawPriorities.Player;
            SetupAnimation();
            Avatar.EyePointCamera.Children.Add(AvatarHandsCamera);

            // The physics object must exist before PlayerPhysics is used on the next line.
            Physics = new BasicPhysics(this);
            PlayerPhysics.WorldAcceleration = Gravity;
            FlyMode = false;
            Collider = true;
            Collidee = true;

            // Advancing each timer by its full length makes it start expired. Until a real event
            // resets them, there is no radar trace, no team sighting and no jammer.
            gunFiredUAVtimer.Update(TimeSpan.FromSeconds(3));
            teamVisualUAVtimer.Update(TimeSpan.FromSeconds(3));
            UAVJammerTimer.Update(TimeSpan.FromSeconds(30));
            // Has no effect here because no update message has been received yet. The name tag is
            // already off.
            DrawNametag = false;

            // The profile and gamer picture load asynchronously. Any exception during the fetch or
            // texture decode is caught and ignored, so Profile or GamerPicture may stay unset.
            Gamer.BeginGetProfile(delegate(IAsyncResult result) {
                try {
                    Profile = Gamer.EndGetProfile(result);
                    using (Stream pictureStream = Profile.GetGamerPicture()) {
                        GamerPicture = Texture2D.FromStream(AvatarWarfareGame.Instance.GraphicsDevice, pictureStream);
                    }
                } catch {
                }
            }, null);

            // Each player gets its own shadow entity over the shared model. It is alpha blended
            // and only reads depth, so it does not hide geometry drawn after it.
            _shadow = new ModelEntity(_shadowModel);
            _shadow.LocalPosition = new Vector3(0, 0.05f, 0);
            _shadow.BlendState = BlendState.AlphaBlend;
            _shadow.DepthStencilState = DepthStencilState.DepthRead;
            _shadow.DrawPriority = (int)DrawPriorities.Shadows;
            Children.Add(_shadow);

            // Every player starts holding the Colt, so CurrentGun and GunEntityInHand are never
            // null when OnUpdate and the shot handlers read them.
            PutItemInHand(GunID.Colt);
            // Tagging the gamer lets message handlers recover the Player from message.Sender.Tag.
            Gamer.Tag = this;
        }

        protected override bool CanJump {
            get {
                return base.CanJump;
            }
        }

        /// <summary>
        /// Decided by the network gamer, so it is fixed for the life of the player.
        /// </summary>
        public bool IsLocal {
            get {
                return Gamer.IsLocal;
            }
        }

        /// <summary>
        /// The getter is true once the avatar is no longer a child of this player. The setter moves
        /// the avatar into the first-person scene with its head hidden, or back under this player
        /// with its head shown. Update copies the player transform onto the avatar while it is
        /// detached.
        /// </summary>
        public bool FPSMode {
            get {
                return !this.Children.Contains(Avatar);
            }
            set {
                if (value) {
                    if (Avatar.Parent != null) {
                        Avatar.RemoveFromParent();

                    }
                    AvatarWarfareGame.Instance.GameScreen._fpsScene.Children.Add(Avatar);
                    Avatar.HideHead = true;
                } else {
                    if (Avatar.Parent != null) {
                        Avatar.RemoveFromParent();
                    }
                    Children.Add(Avatar);
                    Avatar.HideHead = false;
                }
            }
        }

        /// <summary>
        /// Read by UpdateAnimation for camera-relative flying and by OnUpdate to turn off gravity.
        /// Footsteps are silent while it is set.
        /// </summary>
        public bool FlyMode {
            get {
                return _flyMode;
            }
            set {
                _flyMode = value;
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Querying whether or not the gamer's still valid.
        /// </summary>
        public bool ValidGamer {
            // False once the gamer is disposed or has left the session. Callers can then skip
            // players whose network identity is gone.
            get {
                return Gamer != null && !Gamer.IsDisposed && !Gamer.HasLeftSession;
            }
        }

        public bool ValidLivingGamer {
            get {
                // A player counts as living only when not dead and the gamer is still valid.
                return !Dead && ValidGamer;
            }
        }
        #endregion
        #region Update + Audio stuff
        /// <summary>
        /// This function updates the sound emmiter and the sound listener...
        /// </summary>
        private void UpdateAudio(GameTime gameTime) {
            Vector3 inTheDirectionOf = new Vector3(0, 0, -1);
            // TransformNormal applies rotation only, so the -Z forward vector becomes the player's
            // world facing without translation.
            inTheDirectionOf = Vector3.TransformNormal(inTheDirectionOf, this.LocalToWorld);

            if (Gamer.IsLocal) { // Update the listener as it is the local player's gamertag
                AvatarWarfareGame.Instance.Listener.Position = WorldPosition + new Vector3(0f, 1.8f, 0f);
                AvatarWarfareGame.Instance.Listener.Forward = inTheDirectionOf;
                AvatarWarfareGame.Instance.Listener.Up = new Vector3(0, 1, 0);
                AvatarWarfareGame.Instance.Listener.Velocity = PlayerPhysics.WorldVelocity;
            }

            SoundEmitter.Position = this.WorldPosition;
            SoundEmitter.Forward = inTheDirectionOf;
            SoundEmitter.Up = Vector3.Up;
            SoundEmitter.Velocity = PlayerPhysics.WorldVelocity;

            // The footstep timer only runs while moving and stands still when idle. Each expiry
            // restarts it, even when the step is silent because of flying, being airborne or the
            // Recon perk.
            if (_isMoveing) {
                this._footStepTimer.Update(TimeSpan.FromSeconds(gameTime.ElapsedGameTime.TotalSeconds * _walkSpeed));
                if (_footStepTimer.Expired) {
					if (!_flyMode && InContact && Perk != Perks.Recon) {
                        SoundManager.Instance.PlayInstance("FootStep", SoundEmitter);
                    }
                    _footStepTimer.Reset();

                    // Step intervals: 0.3 s at the start of a sprint, rising to 0.4 s as
                    // SprintTimer nears SprintMax; 0.4 s when running; 0.5 s when walking.
                    if (Sprint) {
                        _footStepTimer.MaxTime = TimeSpan.FromSeconds(0.3 + 0.1 * (SprintTimer / SprintMax));
                    } else if (_isWalkingFast) {
                        _footStepTimer.MaxTime = TimeSpan.FromSeconds(0.4d);
                    } else {
                        _footStepTimer.MaxTime = TimeSpan.FromSeconds(0.5d);
                    }

                }
            }

        }
        #endregion


        /// <summary>
        /// Places the appropriate item in our hand.
        /// </summary>
        public void Equip(GunClass gun) {
            if (Reloading) {
                // If we were in the middle of reloading, we need to stop because our gun changed!
                Reloading = false;
                AvatarWarfareGame.Instance.SendStateMessage = true;
            }
            if (BoltGun) {
                // If we were in the middle of BoltGuning, we need to stop because our gun changed!
                BoltGun = false;
                AvatarWarfareGame.Instance.SendStateMessage = true;
            }
            PutItemInHand(gun.ID);
            ChangeGunMessage.Send((LocalNetworkGamer)AvatarWarfareGame.Instance.LocalPlayer.Gamer, gun.ID);
        }

        /// <summary>
        /// Clearing every right-hand child removes the old gun entity before the new one is
        /// attached. No message is sent here, so remote players call it directly from
        /// ChangeGunMessage.
        /// </summary>
        public void PutItemInHand(GunID gunID) {
            RightHand.Children.Clear();
            GunClass newGun = GunClass.GetGunType(gunID);

            GunEntityInHand = newGun.CreateEntity(true);
            RightHand.Children.Add(GunEntityInHand);

            // The animation mode comes from the new gun and is used in the next ProcessInput.
            _playerMode = newGun.PlayerAnimationMode;

            CurrentGun = newGun;
        }

        public override void Draw(GraphicsDevice device, GameTime gameTime, Matrix view, Matrix projection) {
            // A remote player who is invisible to others gets the default avatar description
            // before drawing. Their own look is replaced from then on, not just for this frame.
            if (!IsLocal && Avatar.IsInvisible) {
                Avatar.SetDescription(DRARAVAN.Avatars.Avatar.DefaultDescription);
            }
            base.Draw(device, gameTime, view, projection);
        }

        /// <summary>
        /// Reads false until a shield bubble has been created. Setting the property does nothing
        /// while there is no game screen, and otherwise creates the bubble the first time it is
        /// needed.
        /// </summary>
        public bool Shielded {
            get {
                return this.ShieldBubble != null && this.ShieldBubble.ShowShield;
            }
            set {
                if (AvatarWarfareGame.Instance == null || AvatarWarfareGame.Instance.GameScreen == null) {
                    return;
                }
                if (this.ShieldBubble == null) {
                    CreateShieldBubble();
                }
                this.ShieldBubble.ShowShield = value;
            }
        }

        /// <summary>
        /// Green for the local player's team and red otherwise, fixed at creation. A later team
        /// change does not recolor an existing bubble.
        /// </summary>
        private void CreateShieldBubble() {
            ShieldBubble = new ShieldBubble(AvatarWarfareGame.Instance,
                AvatarWarfareGame.Instance.GameScreen.WorldEnvMap,
                this);
            this.ShieldBubble.ShieldColor = this.Team == AvatarWarfareGame.Instance.LocalPlayer.Team ?
                Color.Green : Color.Red;

            // Centered 1 unit up, tilted 4 degrees and scaled by 1.5, so it encloses the avatar.
            this.ShieldBubble.LocalPosition = new Vector3(0, 1, 0);
            this.ShieldBubble.LocalRotation =
                Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(4.0).Radians);
            this.ShieldBubble.LocalScale = new Vector3(1.5f, 1.5f, 1.5f);
            Children.Add(this.ShieldBubble);
        }
        
        public void StopSounds() {
            // Only acts when the bubble exists and is showing. Otherwise there is nothing to stop.
            if (Shielded) {
                this.ShieldBubble.StopSound();
            }
        } 

        /// <summary>
        /// Needs GameScreen._environment to be loaded, because the camera is bounded by the arena
        /// BSP. The number 4 is passed as the BSP update frame count.
        /// </summary>
        public void SetupFrontCamera() {
            int numberOfFramesToUpdateBSP = 4;

            // Initializing the front camera
            BSPTree bspTree = AvatarWarfareGame.Instance.GameScreen._environment.arenaCollsion;
            // Near plane 0.1, placed 1.5 up and 2 units along -Z, the player's forward direction.
            // It looks back at the helper entity.
            _frontCamera = new BoundedLookAtCamera(bspTree, numberOfFramesToUpdateBSP);
            _frontCamera.NearPlane = .1f;
            _frontCamera.LocalPosition = new Vector3(0, 1.5f, -2);

            // The point the camera will follow...
            Entity lookAt = new Entity();
            // The camera aims at this child entity 1.5 units above the feet, so it follows the
            // player's head height as they move.
            lookAt.LocalPosition = new Vector3(0, 1.5f, 0);
            this.Children.Add(lookAt);

            _frontCamera.LookAtEntity = lookAt;

            this.Children.Add(_frontCamera);
        }


        /// <summary>
        /// Moves the hands camera in its own X and Y and leaves its depth unchanged.
        /// </summary>
        public void UpdateGunEyePointCamera(Vector2 location) {
            Vector3 pos = this.AvatarHandsCamera.LocalPosition;
            pos.X = location.X;
            pos.Y = location.Y;
            AvatarHandsCamera.LocalPosition = pos;
        }

        #region Animation Stuff
        /// <summary>
        /// The Tilt animation is started and paused at once. UpdateAnimation then scrubs its
        /// Progress to pose the torso pitch instead of letting it play.
        /// </summary>
        public void SetupAnimation() {

            Avatar.Animations.Play("Stand", (int)AnimChannels.Lower, TimeSpan.Zero);
            _torsoPitchAnimation = Avatar.Animations.Play("Tilt", (int)AnimChannels.Tilt, TimeSpan.Zero);
            _torsoPitchAnimation.Pause();
            Avatar.Animations.Play("GenericIdle", (int)AnimChannels.Upper, TimeSpan.Zero);
            Avatar.Animations.Play("IdleHead", (int)AnimChannels.Head, TimeSpan.Zero);
            // Ping-pong makes the idle head motion play back and forth rather than jump back to
            // the start.
            HeadAnimation.PingPong = true;

        }

        /// <summary>
        /// Dropped when this player is not in a scene or the sender has no Player tag. The rocket
        /// is created from the message's position and direction, with this player's IsLocal flag
        /// passed in.
        /// </summary>
        private void ProcessFireRocketMessage(Message message) {
            if (Scene != null && message.Sender.Tag != null) {
                Player sendingPlayer = (Player)message.Sender.Tag;
                FireRocketMessage recievedMessage = (FireRocketMessage)message;

                RocketEntity projectile = new RocketEntity(recievedMessage.Position,
                    recievedMessage.Direction, IsLocal, sendingPlayer);

                SoundManager.Instance.PlayInstance("RPGLaunch", SoundEmitter);
                Scene.Children.Add(projectile);
            }
        }

        /// <summary>
        /// The local player's own updates are ignored. The received flag is only set while visible,
        /// which is what lets the name tag be shown.
        /// </summary>
        private void _processPlayerUpdateMessage(Message message) {
            if (!Gamer.IsLocal) {
                PlayerUpdateMessage msg = ((PlayerUpdateMessage)message);

                msg.Apply(this);
                if (Visible) {
                    playerUpdateMessageRecieved = true;
                }
            }
        }

        private void _processPlayerTeamMessage(Message message) {
            PlayerTeamMessage msg = ((PlayerTeamMessage)message);
            
            Team = msg.Team;
        }

        /// <summary>
        /// Visible is checked before Apply changes it. A hidden player who becomes visible has
        /// their name tag cleared, even for the local player whose state is not applied.
        /// </summary>
        private void _processPlayerStateMessage(Message message) {
            PlayerStateMessage msg = (PlayerStateMessage)message;
            if (!Visible && msg.Visible) { // We just became visible
                DrawNametag = false;
            }
            if (!Gamer.IsLocal) {
                msg.Apply(this);
            }
        }

        /// <summary>
        /// The local player's own echoed points are ignored, so local scores are never overwritten
        /// by the network.
        /// </summary>
        private void _processPlayerPointsMessage(Message message) {
            if (!Gamer.IsLocal) { // Ignore if this is the local players own message!
                PlayerPointsMessage msg = (PlayerPointsMessage)message;

                Points = msg.Points;
                Kills = msg.Kills;
                Deaths = msg.Deaths;
                Assists = msg.Assists;
                RankNumber = msg.Rank;
            }
        }

        /// <summary>
        /// Spawns one bullet from this player's gun muzzle toward the point in the message, plays
        /// the gun sound and shows the muzzle flash. When the scene is missing it returns before
        /// creating anything.
        /// </summary>
        private void _processGunShotMessage(Message message) {
            GunShotMessage msg = (GunShotMessage)message;
            if (Scene == null) {
                // Can't add bullets to a scene that doesn't exist
                return;
            }
            Bullet b = Bullet.Create(this, msg.Bounces, true);
            Matrix gunWorld = GunEntityInHand.LocalToWorld;


            // In first-person mode the gun is drawn in a separate scene through the hands camera.
            // Its world matrix is rebuilt as hand-in-FPS-scene, then into hands-camera space, then
            // out through the real FPS camera, which gives the muzzle position in the game world.
            if (FPSMode) {

                Matrix handToModel = RightHand.LocalToWorld;
                Matrix modelToHandCam = AvatarHandsCamera.WorldToLocal;
                Matrix handCamToBody = FPSCamera.LocalToWorld;

                gunWorld = handToModel * modelToHandCam * handCamToBody;
            }
            // The bullet starts at the barrel tip and is aimed at msg.ShootingAt, so spread and
            // hit points come from the sender rather than from this copy's gun pose.
            Vector3 bulletPos = Vector3.Transform(CurrentGun.BarrelTipLocation, gunWorld);
                
            Vector3 shootingDirection = msg.ShootingAt - bulletPos;
            shootingDirection.Normalize();

            // For the RPG the bullet is not added to the scene; rockets arrive as a separate
            // FireRocketMessage. The bullet is still positioned below.
            if (CurrentGun.ID != GunID.RPG) {
                Scene.Children.Add(b);
            }

            b.LocalRotation = MathTools.RotationBetween(Vector3.Forward, shootingDirection);
            b.SetInitalPosition(bulletPos);
            // Velocity is set along local Forward, and the rotation set above turns it toward the
            // target.
            b.BulletPhysics.LocalVelocity = Vector3.Forward * CurrentGun.ProjectileSpeed;

            // Guns without their own sound fall back to GunShot3.
            if (CurrentGun.UseSound == null) {
                SoundManager.Instance.PlayInstance("GunShot3", SoundEmitter);
            }
            else {
                SoundManager.Instance.PlayInstance(CurrentGun.UseSound, SoundEmitter);
            }

            // The muzzle flash only plays when the first right-hand child is a gun entity. The
            // flash light is lit only in first person and is turned off again in OnAfterFrame.
            if (RightHand.Children.Count > 0 && RightHand.Children[0] is GunEntity) {
                GunEntity g = (GunEntity)RightHand.Children[0];
                g.ShowMuzzleFlash();
                if (FPSMode) {
                    _muzzleFlashLight.Visible = true;
                }
            }
        }

        /// <summary>
        /// Fires five pellets from one muzzle point, so msg.ShootingAt must hold at least five
        /// targets. Only the first pellet passes true to Bullet.Create.
        /// </summary>
        private void _processShotgunShotMessage(Message message) {
            ShotgunShotMessage msg = (ShotgunShotMessage)message;
            if (Scene == null) {
                // Can't add bullets to a scene that doesn't exist
                return;
            }
            Matrix gunWorld = GunEntityInHand.LocalToWorld;

            if (FPSMode) {
                Matrix handToModel = RightHand.LocalToWorld;
                Matrix modelToHandCam = AvatarHandsCamera.WorldToLocal;
                Matrix handCamToBody = FPSCamera.LocalToWorld;

                gunWorld = handToModel * modelToHandCam * handCamToBody;
            }
            Vector3 bulletPos = Vector3.Transform(CurrentGun.BarrelTipLocation, gunWorld);

                
            // All five pellets share the start position and speed and differ only in their target
            // direction.
            for(int i = 0; i < 5; i++) {
                Bullet b = Bullet.Create(this, msg.Bounces, i == 0);

                Vector3 shootingDirection = msg.ShootingAt[i] - bulletPos;
                shootingDirection.Normalize();

                Scene.Children.Add(b);
                b.LocalRotation = MathTools.RotationBetween(Vector3.Forward, shootingDirection);
                b.SetInitalPosition(bulletPos);
                b.BulletPhysics.LocalVelocity = Vector3.Forward * CurrentGun.ProjectileSpeed;
            }
            if (CurrentGun.UseSound == null) {
                SoundManager.Instance.PlayInstance("GunShot3", SoundEmitter);
            }
            else {
                SoundManager.Instance.PlayInstance(CurrentGun.UseSound, SoundEmitter);
            }

            if (RightHand.Children.Count > 0 && RightHand.Children[0] is GunEntity) {
                GunEntity g = (GunEntity)RightHand.Children[0];
                g.ShowMuzzleFlash();
                if (FPSMode) {
                    _muzzleFlashLight.Visible = true;
                }
            }
        }

        /// <summary>
        /// A remote gun change is applied with PutItemInHand, which does not resend the message.
        /// </summary>
        private void _processChangeGunMessage(Message message) {
            ChangeGunMessage msg = (ChangeGunMessage)message;
            PutItemInHand(msg.gunID);
        }

        /// <summary>
        /// Create clears any grenade held in the left hand, resets the left-arm animation and
        /// spawns the thrown grenade with the sender's position, velocity, cook time and ID. Any
        /// other state explodes and removes the grenade with the matching ID; unknown IDs are
        /// ignored.
        /// </summary>
        private void _processGrenadeStateMessage(Message message) {
            GrenadeStateMessage msg = (GrenadeStateMessage)message;

            if (msg.State == GrenadeState.Create) { // Create the grenade...
                LeftHand.Children.Clear();
                Avatar.Animations.Play("Grenade_Reset", (int)AnimChannels.LeftArm, TimeSpan.Zero);
                Grenade g = Grenade.Create(this, msg.Type);
                g.UpdateCookTime(msg.CookTime);
                Scene.Children.Add(g);
                g.LocalPosition = msg.Location;
                g.SetInitalPosition(msg.Location);
                g.GrenadePhysics.LocalVelocity = msg.Velocity;
                g.ID = msg.ID;

                // Only one Spawn grenade is kept per player. A new one explodes and removes the
                // first older one found before being added.
                if (g.GrenadeType == GrenadeTypes.Spawn) {
                    for (int i = 0; i < Grenades.Count; i++) {
                        if (Grenades[i].GrenadeType == GrenadeTypes.Spawn) {
                            Grenades[i].Explode();
                            Grenades.RemoveAt(i);
                            break;
                        }
                    }
                }

                Grenades.Add(g);

            }
            else {

                for (int i = 0; i < Grenades.Count; i++) {
                    if (Grenades[i].ID == msg.ID) {
                        // On the local player's copy, the HUD's multi-kill counters reset when the
                        // grenade that may score them detonates: normal or sticky grenades for
                        // kills, flash grenades for opponents flashed.
                        if (IsLocal) {
                            if (Grenades[i].GrenadeType == GrenadeTypes.Normal || Grenades[i].GrenadeType == GrenadeTypes.Sticky) {
                                AvatarWarfareGame.Instance.GameScreen.HUD.SingleGrenadeKills = 0;
                            }
                            if (Grenades[i].GrenadeType == GrenadeTypes.Flash) {
                                AvatarWarfareGame.Instance.GameScreen.HUD.OpponentsFlashedAtOnce = 0;
                            }
                        }

                        Grenades[i].Explode();
                        Grenades.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites position and velocity of the grenade with the matching ID to correct drift.
        /// Messages for unknown IDs are ignored.
        /// </summary>
        private void _processGrenadeUpdateMessage(Message message) {
            GrenadeUpdateMessage msg = (GrenadeUpdateMessage)message;
            for (int i = 0; i < Grenades.Count; i++) {
                if (Grenades[i].ID == msg.ID) { // message for this grenade...
                    Grenades[i].LocalPosition = msg.Location;
                    Grenades[i].GrenadePhysics.LocalVelocity = msg.Velocity;
                    break;
                }
            }
        }
        private void _processPlayerPerksMessage(Message message) {
            PlayerPerksMessage msg = (PlayerPerksMessage)message;

            // Goes through the Perk setter, so a message about the local player would also write
            // PlayerStats.
            Perk = msg.Perk;
        }
        /// <summary>
        /// Dispatches by runtime type, and the first matching handler wins. Unknown message types
        /// are ignored. Virtual so derived players can add types.
        /// </summary>
        public virtual void ProcessMessage(Message message) {
            if (message is PlayerUpdateMessage) {
                _processPlayerUpdateMessage(message);
            } else
                if (message is PlayerTeamMessage) {
                    _processPlayerTeamMessage(message);
                } else
                    if (message is PlayerStateMessage) {
                        _processPlayerStateMessage(message);
                    } else
                        if (message is PlayerPointsMessage) {
                            _processPlayerPointsMessage(message);
                        } else
                            if (message is FireRocketMessage) {
                                ProcessFireRocketMessage(message);
                            } else
                                if (message is GunShotMessage) {
                                    _processGunShotMessage(message);
                                } else
                                    if (message is ShotgunShotMessage) {
                                        _processShotgunShotMessage(message);
                                    } else
                                        if (message is ChangeGunMessage) {
                                            _processChangeGunMessage(message);
                                        } else
                                            if (message is GrenadeStateMessage) {
                                                _processGrenadeStateMessage(message);
                                            } else
                                                if (message is GrenadeUpdateMessage) {
                                                    _processGrenadeUpdateMessage(message);
                                                } else
                                                    if (message is PlayerPerksMessage) {
                                                        _processPlayerPerksMessage(message);
                                                    }
        }


        /// <summary>
        /// The muzzle light is switched on by a shot handler and off after each frame, so it lights
        /// exactly one frame per shot.
        /// </summary>
        public override void OnAfterFrame() {
            _muzzleFlashLight.Visible = false;
            base.OnAfterFrame();
        }
        /// <summary>
        /// While talking, a random one of the four expressions is picked every 0.05 to 0.15
        /// seconds. Silence resets to the neutral expression.
        /// </summary>
        private void SimulateTalking(bool talking, GameTime gameTime) {
            if (talking) {
                mouthTimer.Update(gameTime.ElapsedGameTime);
                if (mouthTimer.Expired) {
                    mouthTimer.Reset();
                    mouthTimer.MaxTime = TimeSpan.FromSeconds(rand.NextDouble() * 0.1 + 0.05);
                    Avatar.Expression = mouthLevels[rand.Next(mouthLevels.Length)];
                }
            } else {
                Avatar.Expression = mouthLevels[0];
            }
        }

        /// <summary>
        /// Broadcasts the current position and velocity of every live grenade. The cast requires
        /// Gamer to be a LocalNetworkGamer, so this only fits the local player.
        /// </summary>
        public void SendGrenadeUpdateMessages() {
            for (int i = 0; i < Grenades.Count; i++) {
                GrenadeUpdateMessage.Send((LocalNetworkGamer)Gamer, Grenades[i].ID,
                    Grenades[i].LocalPosition, Grenades[i].GrenadePhysics.LocalVelocity);
            }
        }

        /// <summary>
        /// True only once the shoulder animation has finished, not during the Shouldering
        /// transition.
        /// </summary>
        public bool ShoulderedAnimationPlaying {
            get {
                return currentAnimState == AnimationState.Shouldered;
            }
        }

        /// <summary>
        /// A dead player still updates animation, with no movement, so the death animation plays.
        /// Otherwise the base class handles look input with speed 5, and stick Y and X become walk
        /// and strafe for UpdateAnimation.
        /// </summary>
        public override void ProcessInput(FPSControllerMapping controller, GameTime gameTime) {
            if (Dead) {
                UpdateAnimation(0f, 0f, TorsoPitch, _playerMode);
                return;
            }
            Speed = 5f;
            base.ProcessInput(controller, gameTime);

            if (controller.Movement.LengthSquared() < 0.1) {
                LockedFromFalling = false;
            }
            UpdateAnimation(controller.Movement.Y, controller.Movement.X, TorsoPitch, _playerMode);
        }

        /// <summary>
        /// Clears Reloading. On the local player, the gun's Reload result becomes the new flag, so
        /// true starts another reload cycle on the next UpdateAnimation. A state message is flagged
        /// only if the value actually changed.
        /// </summary>
        public void FinishReload() {
            bool wasReloading = Reloading;
            Reloading = false;
            if (IsLocal) {
                Reloading = CurrentGun.Reload();
                if (wasReloading != Reloading) {
                    AvatarWarfareGame.Instance.SendStateMessage = true;
                }
            }
        }

        #endregion
        #region Recoil

        /// <summary>
        /// Recoil returns toward rest at 30 degrees per second in OnUpdate.
        /// </summary>
        Angle recoilDecay = Angle.FromDegrees(30);
        /// <summary>
        /// Adds a random kick: pitch is 0.5 to 1 times amount and yaw is -0.25 to 0.25 times
        /// amount. For amount 4 degrees that is 2 to 4 degrees up and up to 1 degree sideways.
        /// Kicks multiply into RecoilRotation, so rapid shots stack before decay pulls them back.
        /// </summary>
        public void ApplyRecoil(Angle amount) {
            Quaternion leftRight = Quaternion.CreateFromAxisAngle(Vector3.UnitY,
                _fastRand.GetNextValue(-0.25f, 0.25f) * amount.Radians);

            Quaternion rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX,
                _fastRand.GetNextValue(.5f, 1f) * amount.Radians);

            RecoilRotation = RecoilRotation * rotation * leftRight;
        }
        #endregion

        #region Cloak Stuff

        /// <summary>
        /// Turning cloak on creates, once, a distortion proxy that samples the last post-processed
        /// frame, and has the avatar draw through it. Turning it off removes the proxy from the
        /// avatar but keeps it for reuse.
        /// </summary>
        public bool Cloak {
            get {
                return _cloak;
            }
            set {
                _cloak = value;
                if (_cloak) {
                    if (proxyModel == null) {
                        proxyModel = new DistortSkinnedModelEntity(AvatarWarfareGame.Instance,
                            AvatarProxyModel, AvatarWarfareGame.Instance.GameScreen.postProcessView.LastFrame);
                        proxyModel.Blur = false;
                        proxyModel.DrawPriority = 7;
                    }
                    Avatar.ProxyModelEntity = proxyModel;
                } else {
                    Avatar.ProxyModelEntity = null;
                }
                _cloak = value;
            }
        }
        #endregion
        #region Private Fields

        #region Lights
        private PointLight _muzzleFlashLight;
        #endregion
        #region Input States
        private bool _cloak;
        #endregion
        #region Animation
        private static Model AvatarProxyModel;
        private static AvatarExpression[] mouthLevels;
        private DistortSkinnedModelEntity proxyModel;
        #endregion
        #endregion
        #region Animations
        private AnimationPlayer _torsoPitchAnimation;
        #endregion        
        #region Shooting
        private bool usingAnimationPlaying = false;
        public bool BoltAnimationPlaying = false;
        public bool PlayGrenadeAnim = false;
        public bool PlayMeleeAnim = false;
        public bool SwitchGuns = false;
        private AnimationState currentAnimState = AnimationState.Unshouldered;
        #endregion
        #region Sound
        private SoundCue3D _reloadCue;
        #endregion
        #region states
        public bool RunFasterActivated;
        #endregion
        #region Sounds

        public SoundCue3D OpticCamoSoundCue;
        public bool OpticCamoActivated;
        private float SprintTimer = 0;
        #endregion
        #region Contacts
        /// <summary>
        /// Physics whose Move does nothing, for entities that must have a physics component but
        /// stay where they are.
        /// </summary>
        public class NoMovePhysics : BasicPhysics {
            public NoMovePhysics(Entity e) : base(e) { }
            public override void Move(TimeSpan dt) { }
        }
        #endregion

        #region bspCollsion

        /// <summary>
        /// bspContacts is refilled by each collision query. Contact objects are recycled through
        /// oldContacts instead of being allocated anew on every step.
        /// </summary>
        private List<CollisionMap.ContactPoint> bspContacts = new List<CollisionMap.ContactPoint>();
        private List<Contact> contacts = new List<Contact>();
        private Stack<Contact> oldContacts = new Stack<Contact>();
        /// <summary>
        /// Pushes the shared velocity out of one contact plane. _velocity is static, so every
        /// Contact in a resolution corrects the same vector in turn, and only one resolution can
        /// use it at a time.
        /// </summary>
        class Contact {
            public static Vector3 _velocity;

            private Vector3 _lastDelta;
            private float _lastDot;
            private Vector3 _normal;
            private bool _lastDeltaIsValid;

            public Contact() {
            }

            /// <summary>
            /// Resets the contact for a new step and keeps its push-out direction as the plane
            /// normal.
            /// </summary>
            public void Init(CollisionMap.ContactPoint contact) {
                this._lastDelta = Vector3.Zero;
                this._lastDot = 0.0f;
                this._lastDeltaIsValid = false;
                this._normal = contact.PenetrationDirection;
            }

            /// <summary>
            /// First undoes this contact's previous push, then pushes again if velocity still
            /// points into the plane. Example: normal (0,1,0) and velocity (2,-3,0) give penDot -3,
            /// a push of (0,3.01,0) and velocity (2,0.01,0). It returns true when there is no
            /// penetration, or when the push matches the last one within 0.01, meaning the other
            /// contacts no longer disturb it.
            /// </summary>
            public bool StepContact() {
                bool ret = false;

                if (_lastDeltaIsValid) {
                    _velocity -= _lastDelta;
                }

                float penDot = Vector3.Dot(_normal, _velocity);
                if (penDot < 0.0f) {
                    // The extra 0.01 leaves a small outward component, so the body drifts off the
                    // surface instead of resting exactly on it.
                    Vector3 lastDelta = Vector3.Multiply(_normal, -penDot + 0.01f);
                    _velocity = _velocity + lastDelta;
                    if (_lastDeltaIsValid) {
                        ret = Math.Abs(_lastDot - penDot) < 0.01f;
                    } else {
                        ret = false;
                    }
                    _lastDeltaIsValid = true;
                    _lastDelta = lastDelta;
                    _lastDot = penDot;
                } else {
                    _lastDeltaIsValid = false;
                    ret = true;
                }

                return ret;
            }
        }
        #endregion

        #region Player Physics
            #region Animation state and physics stuff
        /// <summary>
        /// Seconds of sprint available: 5, doubled by ExtremeConditioning and doubled again by
        /// RunFasterActivated, up to 20.
        /// </summary>
        private float SprintMax {
            get {
                float returnValue = 5;

                if (Perk == Perks.ExtremeConditioning) {
                    returnValue *= 2f;
                }
                if (RunFasterActivated) {
                    returnValue *= 2f;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Left empty so the base controller does not set velocity. UpdateAnimation writes
        /// PlayerPhysics velocity directly.
        /// </summary>
        protected override void UpdateVelocity(FPSControllerMapping input, GameTime gameTime) {
            // Do not use the base physics for the player...

        }
        /// <summary>
        /// Called once per frame with stick input. It moves the upper-body state machine, the
        /// left-arm grenade and melee animations, death, reload, bolt and switch sequences, picks
        /// leg animations, sets camera field of view and sensitivity, and writes the movement
        /// velocity. The order matters: earlier sections change currentAnimState, and later
        /// sections read it in the same call.
        /// </summary>
        public void UpdateAnimation(float walkAmount, float strafeAmount, Angle torsoPitch, PlayerMode playerMode) {
            float absWalkAmount = Math.Abs(walkAmount);
            float absStrafeAmount = Math.Abs(strafeAmount);
            float maxAmount = Math.Max(absWalkAmount, absStrafeAmount);

            float s = 0.0f;
            float walkSpeedFactor = 0.0f;

            // Walk uses 0.947 as its speed scale. Running, sprinting and strafing use 4.0 through
            // walkSpeedFactor.
            float _forwardSpeed = .947f;
            float _backwardSpeed = 4.0f;

            _isWalkingFast = false;
            // Sticks under 0.1 count as idle, the same dead zone used for the leg animations
            // below.
            _isMoveing = maxAmount >= 0.1f;

            #region Upper animations
            if (UsingGun) {
                Avatar.Animations.Play(CurrentGun.UpperUsing(Shouldering), (int)AnimChannels.UpperUse, TimeSpan.Zero);
                usingAnimationPlaying = true;
                this.gunFiredUAVtimer.Reset();
                RadarScan();
            } else {
                // When use stops, the using animation finishes its current loop and is then
                // cleared, which frees the upper body for reload, bolt and switch.
                if (Avatar.Animations[(int)AnimChannels.UpperUse] != null) { 
                    Avatar.Animations[(int)AnimChannels.UpperUse].Looping =
                        false;
                    if (Avatar.Animations[(int)AnimChannels.UpperUse].Finished) {
                        Avatar.Animations.ClearAnimation((int)AnimChannels.UpperUse, TimeSpan.Zero);
                        usingAnimationPlaying = false;
                    }
                }
            }

            #region Right Hand Animation
            // Melee or grenade animations only start on an empty left-arm channel. A grenade first
            // plays Grenade_Cook. When that finishes with ReadyToThrowGrenade set, Grenade_Throw
            // plays, and when the throw finishes the local player sends the create message.
            if (PlayMeleeAnim && Avatar.Animations[(int)AnimChannels.LeftArm] == null) {
                Avatar.Animations.Play("GenericUse", (int)AnimChannels.LeftArm, TimeSpan.Zero);
            } else if (PlayGrenadeAnim && Avatar.Animations[(int)AnimChannels.LeftArm] == null) {
                SoundManager.Instance.PlayInstance("GrenadeArm", SoundEmitter);
                Avatar.Animations.Play("Grenade_Cook", (int)AnimChannels.LeftArm, TimeSpan.FromSeconds(0.25));
            } else if (Avatar.Animations[(int)AnimChannels.LeftArm] != null) {
                Avatar.Animations[(int)AnimChannels.LeftArm].Looping =
                    false;
                if (Avatar.Animations[(int)AnimChannels.LeftArm].Finished) {
                    PlayMeleeAnim = false;

                    if (PlayGrenadeAnim) {
                        if (Avatar.Animations[(int)AnimChannels.LeftArm].Name ==
                            "Grenade_Throw") {

                            if (IsLocal) {
                                Matrix fpsCamMatrix = FPSCamera.LocalToWorld;
                                // The throw direction is the camera forward tilted up slightly.
                                // The grenade starts 0.5 units ahead at 20 units per second, and a
                                // Spawn grenade instead drops at 1 unit per second backward.
                                Vector3 fpsCamForward = fpsCamMatrix.Forward + fpsCamMatrix.Up * 0.015f;
                   
                                Vector3 forward = Vector3.Normalize(fpsCamForward);

                                Vector3 lStartPos = FPSCamera.WorldPosition + forward * 0.5f;
                                Vector3 lVelocity = forward * 20.0f;
                                if (AvatarWarfareGame.Instance.GameScreen.HUD.GrenadeToThrow() == GrenadeTypes.Spawn) {
                                    lVelocity = forward * -1.0f;
                                }

                                GrenadeStateMessage.Send((LocalNetworkGamer)Gamer, currentGrenadeID, lStartPos, lVelocity,
                                    GrenadeState.Create, AvatarWarfareGame.Instance.GameScreen.HUD.GrenadeToThrow(), grenadeCookTime);

                                // Only the local player counts and sends throws. Remote copies
                                // just finish the animation and wait for the GrenadeStateMessage.
                                AvatarWarfareGame.Instance.PlayerStats.GrenadesThrown++;

                                currentGrenadeID++;
                                // IDs run 0 to 50 and then wrap, so 51 in-flight grenades from one
                                // player would reuse an ID.
                                if (currentGrenadeID > 50) {
                                    currentGrenadeID = 0;
                                }
                            }
                            PlayGrenadeAnim = false;
                        } else {
                            if (ReadyToThrowGrenade) {
                                Avatar.Animations.Play("Grenade_Throw", (int)AnimChannels.LeftArm, TimeSpan.FromSeconds(0.25));
                            }
                        }
                    } else {
                        // A finished melee, or a finished cook that is not yet ready to throw, is
                        // faded out over 0.25 s.
                        Avatar.Animations.ClearAnimation((int)AnimChannels.LeftArm, TimeSpan.FromSeconds(0.25));
                    }
                }
            }
            #endregion
            #region DEATH ANIMATION
            // The Die animation starts once on the death channel and is faded out when the player
            // is alive again.
            if (Dead) {
                if (Avatar.Animations[(int)AnimChannels.Death] == null) {
                    Avatar.Animations.Play("Die", (int)AnimChannels.Death, TimeSpan.FromSeconds(0.25));
                }
            } else {
                if (Avatar.Animations[(int)AnimChannels.Death] != null) {
                    Avatar.Animations.ClearAnimation((int)AnimChannels.Death, TimeSpan.FromSeconds(0.25));
                }
            }
            #endregion
            #region Reloading
            // A finished reload animation returns to Unshouldered and asks FinishReload whether
            // another cycle is needed.
            if (currentAnimState == AnimationState.Reloading &&
                Avatar.Animations[(int)AnimChannels.Upper].Finished) {
                currentAnimState = AnimationState.Unshouldered;
                FinishReload();
            }
            #endregion
            #region BoltGuning
            if (currentAnimState == AnimationState.Bolting &&
                Avatar.Animations[(int)AnimChannels.Upper].Finished) {
                currentAnimState = AnimationState.Unshouldered;
                BoltAnimationPlaying = false;

            }
            // A bolt only starts from Unshouldered with no using animation playing. Otherwise the
            // request waits for a later frame. Guns without a bolt animation drop the request at
            // once.
            if (BoltGun) {
                if (CurrentGun._boltAnimation != null) {
                    if (currentAnimState == AnimationState.Unshouldered && !usingAnimationPlaying) {

                        BoltGun = false;
                        BoltAnimationPlaying = true;
                        currentAnimState = AnimationState.Bolting;
                        AnimationPlayer  _boltPlayer = Avatar.Animations.Play(CurrentGun._boltAnimation,
                            (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.25));
                        float boltTime = (float)CurrentGun.BoltTime.TotalSeconds;
                        // Playback speed is chosen so the clip lasts BoltTime. A 1.5 s clip with a
                        // 0.75 s BoltTime plays at speed 2.
                        _boltPlayer.Speed = (float)(_boltPlayer.Duration.TotalSeconds / boltTime);
                        if (CurrentGun.BoltSound != null)
                        {
                            SoundManager.Instance.PlayInstance(
                                CurrentGun.BoltSound, SoundEmitter);
                        }
                    }
                } else {
                    BoltGun = false;
                }
            }
            #endregion

            #region Reloading
            if (Reloading) {
                // A reload waits for a free, unshouldered upper body. A gun without a reload
                // animation finishes immediately through FinishReload.
                if (currentAnimState == AnimationState.Unshouldered && !usingAnimationPlaying) {
                    if (CurrentGun._reloadAnimation != null) {

                        currentAnimState = AnimationState.Reloading;
                        AnimationPlayer _reloadPlayer = Avatar.Animations.Play(CurrentGun._reloadAnimation,
                            (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.25));
                        float reloadTime = (float)CurrentGun.ReloadTime.TotalSeconds;

                        // The SleightOfHand perk halves the reload time. Example: a 2 s reload with a
                        // 1 s clip gives speed 1 at the normal time and speed 2 with the perk.
                        if (this.Perk == Perks.SleightOfHand) {
                            reloadTime /= 2.0f;
                        }

                        // Speed is clip length divided by the wanted reload time, so the animation
                        // ends exactly when the reload should.
                        _reloadPlayer.Speed = (float)(_reloadPlayer.Duration.TotalSeconds / reloadTime);
                        if (CurrentGun.ReloadSound == null) {
                            _reloadCue = SoundManager.Instance.PlayInstance("AssaultReload", SoundEmitter);
                        } else {

                            _reloadCue = SoundManager.Instance.PlayInstance(
                                CurrentGun.ReloadSound, SoundEmitter);
                        }


                    } else {
                        FinishReload();
                    }
                }
            } else {
                // If Reloading is cleared from outside mid-animation, the state returns to
                // Unshouldered and the reload sound is cut off.
                if (currentAnimState == AnimationState.Reloading) {
                    currentAnimState = AnimationState.Unshouldered;
                    if (_reloadCue != null && _reloadCue.IsPlaying) {
                        _reloadCue.Stop(AudioStopOptions.Immediate);
                    }
                }
            }
            #endregion

            #region SwitchGuns
            // A switch first plays the current gun's take-out animation in reverse over DropTime.
            // It can start from Unshouldered, or by cutting off a reload. Once the drop finishes,
            // the local HUD performs the switch and the new gun's take-out plays over RaiseTime.
            if (SwitchGuns) {
                if (currentAnimState == AnimationState.Reloading) {
                    if (_reloadCue != null && _reloadCue.IsPlaying) {
                        _reloadCue.Stop(AudioStopOptions.Immediate);
                    }
                    gunAtSwitchGunStart = CurrentGun;
                    currentAnimState = AnimationState.Dropping;
                    AnimationPlayer player = Avatar.Animations.Play(CurrentGun._takeOutAnimation,
                        (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.25));
                    player.Reversed = true;
                    float dropTime = (float)CurrentGun.DropTime.TotalSeconds;
                    player.Speed = (float)(player.Duration.TotalSeconds / dropTime);
                } else if (currentAnimState == AnimationState.Unshouldered && !usingAnimationPlaying) {
                    gunAtSwitchGunStart = CurrentGun;
                    currentAnimState = AnimationState.Dropping;
                    AnimationPlayer player = Avatar.Animations.Play(CurrentGun._takeOutAnimation,
                        (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.25));
                    player.Reversed = true;
                    float dropTime = (float)CurrentGun.DropTime.TotalSeconds;
                    player.Speed = (float)(player.Duration.TotalSeconds / dropTime);
                } else if (currentAnimState == AnimationState.Dropping &&
                    Avatar.Animations[(int)AnimChannels.Upper].Finished) {

                    // Ok, after the gun is dropped, we're going to actually switch guns
                    if (IsLocal) {
                        AvatarWarfareGame.Instance.GameScreen.HUD.SwitchGuns();
                    }
                    // Until CurrentGun differs from the gun the switch started with, for a remote
                    // player until its ChangeGunMessage arrives, the state stays Dropping and this
                    // branch runs again every frame.
                    if (gunAtSwitchGunStart != CurrentGun) {
                        currentAnimState = AnimationState.Raising;
                        AnimationPlayer player = Avatar.Animations.Play(CurrentGun._takeOutAnimation,
                            (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.25));
                        float raiseTime = (float)CurrentGun.RaiseTime.TotalSeconds;
                        player.Speed = (float)(player.Duration.TotalSeconds / raiseTime);
                    }
                } else if (currentAnimState == AnimationState.Raising &&
                    Avatar.Animations[(int)AnimChannels.Upper].Finished) {
                    currentAnimState = AnimationState.Unshouldered;
                    SwitchGuns = false;
                }
            }
            #endregion

            #region Left Mouse
            // A shoulder transition starts only from a settled state, so a reload, bolt or switch
            // in progress delays aiming. QuickDraw halves ShoulderTime, making the clip play twice
            // as fast.
            if (Shouldering) {
                if (currentAnimState == AnimationState.Unshouldered) {
                    currentAnimState = AnimationState.Shouldering;
                    AnimationPlayer shoulderPlayer = Avatar.Animations.Play(CurrentGun._shoulderAnimation,
                        (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.25));
                    float shoulderTime = (float)CurrentGun.ShoulderTime.TotalSeconds;

                    if (Perk == Perks.QuickDraw) {
                        shoulderTime /= 2.0f;
                    }

                    shoulderPlayer.Speed = (float)(shoulderPlayer.Duration.TotalSeconds /
                        shoulderTime);
                }
            }
            if (!Shouldering) {
                if (currentAnimState == AnimationState.Shouldered) {
                    currentAnimState = AnimationState.UnShouldering;
                    AnimationPlayer shoulderPlayer = Avatar.Animations.Play(CurrentGun._shoulderAnimation,
                        (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.25));

                    shoulderPlayer.Reversed = true;
                    float shoulderTime = (float)CurrentGun.ShoulderTime.TotalSeconds;

                    if (Perk == Perks.QuickDraw) {
                        shoulderTime /= 2.0f;
                    }

                    shoulderPlayer.Speed = (float)(shoulderPlayer.Duration.TotalSeconds /
                        shoulderTime);
                }
            }
            // The transition states settle once the Upper channel's clip finishes.
            if (currentAnimState == AnimationState.Shouldering &&
                Avatar.Animations[(int)AnimChannels.Upper].Finished) {
                currentAnimState = AnimationState.Shouldered;
            }
            if (currentAnimState == AnimationState.UnShouldering &&
                Avatar.Animations[(int)AnimChannels.Upper].Finished) {
                currentAnimState = AnimationState.Unshouldered;
            }
            #endregion

            #region idle and walking
            // In a settled state the upper body loops the gun's walk or idle clip for the current
            // aim. The walk clip's speed follows the larger stick magnitude. Blends take 0.10 s
            // when shouldered and 0.25 s otherwise.
            if ((!Reloading || !BoltGun) &&
                (currentAnimState == AnimationState.Unshouldered ||
                currentAnimState == AnimationState.Shouldered)) {
                if (_isMoveing) {
                    if (Avatar.Animations[(int)AnimChannels.Upper] == null ||
                            Avatar.Animations[(int)AnimChannels.Upper].Name != CurrentGun.UpperWalk(Shouldering)) {
                        if (Shouldering) {
                            Avatar.Animations.Play(CurrentGun.UpperWalk(Shouldering), (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.10));
                        } else {
                            Avatar.Animations.Play(CurrentGun.UpperWalk(Shouldering), (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.25));
                        }
                    }
                    if (Avatar.Animations[(int)AnimChannels.Upper] != null &&
                            Avatar.Animations[(int)AnimChannels.Upper].Name ==
                            CurrentGun.UpperWalk(Shouldering)) {
                        Avatar.Animations[(int)AnimChannels.Upper].Speed =
                             Math.Max(absWalkAmount, absStrafeAmount);
                    }

                } else if (Avatar.Animations[(int)AnimChannels.Upper] == null ||
                        Avatar.Animations[(int)AnimChannels.Upper].Name != CurrentGun.UpperIdle(Shouldering)) {
                    if (Shouldering) {
                        Avatar.Animations.Play(CurrentGun.UpperIdle(Shouldering), (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.10));
                    } else {
                        Avatar.Animations.Play(CurrentGun.UpperIdle(Shouldering), (int)AnimChannels.Upper, TimeSpan.FromSeconds(0.25));
                    }
                }
            }
            #endregion
            #endregion

            #region Lower animations
            // Below the dead zone, sprint ends and the third-person legs return to Stand.
            if (maxAmount < 0.1f) {
                Sprint = false;
                if (!FPSMode) {
                    if (Avatar.Animations[(int)AnimChannels.Lower] == null ||
                        Avatar.Animations[(int)AnimChannels.Lower].Name != "Stand") {
                        Avatar.Animations.Play("Stand", (int)AnimChannels.Lower, TimeSpan.FromSeconds(0.25));
                    }
                }
                _isMoveing = false;
            } else {
                // s is the forward speed along local Z, negative for pushing forward because -Z is
                // forward. Walking gives t=(|w|-0.1)/0.4, so stick 0.3 gives t 0.5 and s -0.47;
                // 0.8 and above gives -|w|*4, so full stick is -4. Sprinting gives
                // 4+4*(1-SprintTimer/SprintMax), falling from 8 to 4 as the sprint runs out,
                // whatever the stick strength.
                s = 0.0f;
                walkSpeedFactor = _backwardSpeed;
                if (Sprint && SprintTimer < SprintMax) {
                    float sprintSlowDown = _backwardSpeed + _backwardSpeed * (1.0f - (SprintTimer / SprintMax));
                    if (walkAmount < 0.0f) {
                        s = sprintSlowDown;
                    } else {
                        s = -sprintSlowDown;
                    }
                } else if (absWalkAmount < 0.8f) {
                    float t = (absWalkAmount - 0.1f) / 0.4f;    // (0, 1)
                    if (walkAmount < 0.0f) {
                        s = t  * _forwardSpeed;
                    } else {
                        s = -t * _forwardSpeed;
                    }
                } else {
                    float fasterFactor = 0.8f + (absWalkAmount - 0.8f);
                    if (walkAmount < 0.0f) {
                        s = fasterFactor * _backwardSpeed;
                    } else {
                        s = -fasterFactor * _backwardSpeed;
                    }

                    _isWalkingFast = true;
                }
                // Aiming halves both forward and strafe speed unless the perk is Stalker.
                if(Shouldering && Perk != Perks.Stalker) {
                    s /= 2f;
                    walkSpeedFactor /= 2f;
                }
                // Below Y -1.5 movement slows linearly down to half at one unit deeper. At Y -2,
                // depth 0.5 gives a factor of 0.75.
                if (LocalPosition.Y < -1.5f) { // We're below the fallDeath level, we want to slow down
                    float depth = -1.5f - LocalPosition.Y;
                    s *= (1 - Math.Min(depth, 1)) * 0.5f + 0.5f;
                    walkSpeedFactor *= (1 - Math.Min(depth, 1)) * 0.5f + 0.5f;
                }

                // A positive s means moving backward, which is halved together with strafe speed.
                if (s > 0) {
                    s /= 2;
                    walkSpeedFactor /= 2;
                }

                // In first person only the footstep speed is set, because the legs are not seen.
                // It follows the same walk and run curve and is halved when aiming without
                // Stalker.
                if (FPSMode) {
                    if (absWalkAmount < 0.8f) {
                        _walkSpeed = (absWalkAmount - 0.1f) / 0.4f;    // (0, 1)
                    } else {
                        _walkSpeed = 0.8f + (absWalkAmount - 0.8f);
                    }
                    if(Shouldering && Perk != Perks.Stalker) {
                        _walkSpeed /= 2;
                    }
                
                } else if (!_flyMode) {
                    // In third person, forward motion picks Walk below 0.8 and Run above, and sets
                    // the clip speed from the stick. Mostly-sideways motion uses the strafe
                    // magnitude instead. The clip is reversed while moving backward.
                    if (absWalkAmount > absStrafeAmount) {
                        if (absWalkAmount < 0.8f) {
                            if (Avatar.Animations[(int)AnimChannels.Lower] == null ||
                                Avatar.Animations[(int)AnimChannels.Lower].Name != "Walk") {
                                Avatar.Animations.Play("Walk", (int)AnimChannels.Lower, TimeSpan.FromSeconds(0.25));
                            }

                            float t = (absWalkAmount - 0.1f) / 0.4f;    // (0, 1)
                            if(Shouldering && Perk != Perks.Stalker) {
                                t /= 2;
                            }
                            _walkSpeed = Avatar.Animations[(int)AnimChannels.Lower].Speed = 
                                 t;
                        } else {
                            if (Avatar.Animations[(int)AnimChannels.Lower] == null ||
                                Avatar.Animations[(int)AnimChannels.Lower].Name != "Run") {
                                Avatar.Animations.Play("Run", (int)AnimChannels.Lower, TimeSpan.FromSeconds(0.25));
                            }
                            float t = 0.8f + (absWalkAmount - 0.8f);
                            if (Shouldering && Perk != Perks.Stalker) {
                                t /= 2;
                            }
                            _walkSpeed = Avatar.Animations[(int)AnimChannels.Lower].Speed = t;
                        }
                    } else {
                        if (absStrafeAmount > 0.1f) {
                            if (maxAmount > 0.8f) {
                                // Running
                                if (Avatar.Animations[(int)AnimChannels.Lower] == null ||
                                    Avatar.Animations[(int)AnimChannels.Lower].Name != "Run") {
                                    Avatar.Animations.Play("Run", (int)AnimChannels.Lower, TimeSpan.FromSeconds(0.25));
                                }
                            } else {
                                // Walking
                                if (Avatar.Animations[(int)AnimChannels.Lower] == null ||
                                    Avatar.Animations[(int)AnimChannels.Lower].Name != "Walk") {
                                    Avatar.Animations.Play("Walk", (int)AnimChannels.Lower, TimeSpan.FromSeconds(0.25));
                                }
                            }
                        }
                        Avatar.Animations[(int)AnimChannels.Lower].Speed = absStrafeAmount;
                    }
                    Avatar.Animations[(int)AnimChannels.Lower].Reversed = walkAmount < 0.0f;
                }
            }
            #endregion
            #region fireing angles/positions/offsets

            // Unshouldered and Shouldered set fixed fields of view. The two transitions lerp by
            // the Upper clip's progress, so with magnification 2 the view narrows smoothly from 73
            // to 36.5 degrees. Reload, bolt and switch states leave view and sensitivity as they
            // were.
            if (FPSMode) {
                float shoulderedMultiplier = CurrentGun.ShoulderMagnification;

                switch (currentAnimState) {
                    case AnimationState.Unshouldered:
                        FPSCamera.FieldOfView = DefaultFOV;
                        Avatar.EyePointCamera.FieldOfView = DefaultAvatarFOV;
                        AvatarHandsCamera.FieldOfView = DefaultAvatarFOV;
                        ControlSensitivity = 1f; 
                        break;
                    case AnimationState.Shouldered:
                        FPSCamera.FieldOfView = DefaultFOV / shoulderedMultiplier;
                        Avatar.EyePointCamera.FieldOfView = ShoulderedAvatarFOV;
                        AvatarHandsCamera.FieldOfView = ShoulderedAvatarFOV;
                        // Aim sensitivity drops to a quarter while the gun is shouldered or moving
                        // between states.
                        ControlSensitivity = 0.25f; 
                        break;
                    case AnimationState.UnShouldering:
                        FPSCamera.FieldOfView = Angle.Lerp(DefaultFOV / shoulderedMultiplier, DefaultFOV,
                            Avatar.Animations[(int)AnimChannels.Upper].Progress);
                        Avatar.EyePointCamera.FieldOfView = Angle.Lerp(ShoulderedAvatarFOV, DefaultAvatarFOV,
                            Avatar.Animations[(int)AnimChannels.Upper].Progress);
                        AvatarHandsCamera.FieldOfView = Avatar.EyePointCamera.FieldOfView;
                        ControlSensitivity = 0.25f; 
                        break;
                    case AnimationState.Shouldering:
                        FPSCamera.FieldOfView = Angle.Lerp(DefaultFOV, DefaultFOV / shoulderedMultiplier,
                            Avatar.Animations[(int)AnimChannels.Upper].Progress);
                        Avatar.EyePointCamera.FieldOfView = Angle.Lerp(DefaultAvatarFOV, ShoulderedAvatarFOV,
                            Avatar.Animations[(int)AnimChannels.Upper].Progress);
                        AvatarHandsCamera.FieldOfView = Avatar.EyePointCamera.FieldOfView;
                        ControlSensitivity = 0.25f; 
                        break;
                }
            } 
            // Speed multiplier applied in fly mode.
            float flySpeed = 8f;
            // Flying moves along the camera axes without gravity. Full forward stick gives s -4,
            // so the velocity is 32 units per second along the camera's forward.
            if (_flyMode) {
                Matrix orientation = FPSCamera.LocalToWorld;
                Vector3 flyVelocity = Vector3.Multiply(orientation.Right, strafeAmount * walkSpeedFactor * flySpeed);
                flyVelocity += Vector3.Multiply(orientation.Forward, -s * flySpeed);
                PlayerPhysics.WorldVelocity = flyVelocity;
            } else if (InContact) {
                float scaler = Math.Abs(Vector3.Dot(GroundNormal, Vector3.Up));
                PlayerPhysics.LocalVelocity = new Vector3(strafeAmount * walkSpeedFactor * scaler,
                    PlayerPhysics.LocalVelocity.Y, s * scaler);
            }

            // The tilt clip is reinstalled each frame so it stays on its channel while paused.
            Avatar.Animations.PlayAnimation((int)AnimChannels.Tilt,
                _torsoPitchAnimation, TimeSpan.Zero);
            // In first person the legs stand, head motion is cleared and tilt is held at 0.5, the
            // neutral middle. In third person pitch -90 to 90 degrees maps to progress 0 to 1, so
            // 45 degrees gives 0.75.
            if (FPSMode) {
                if (Avatar.Animations[(int)AnimChannels.Lower] == null ||
                        Avatar.Animations[(int)AnimChannels.Lower].Name != "Stand") {
                    Avatar.Animations.Play("Stand", (int)AnimChannels.Lower, TimeSpan.Zero);
                }
                Avatar.Animations.ClearAnimation((int)AnimChannels.Head, TimeSpan.FromSeconds(0.25));
                _torsoPitchAnimation.Progress = 0.5f;
            } else {
                _torsoPitchAnimation.Progress = (torsoPitch.Degrees + 90) / 180;
            }
            #endregion
        }

        /// <summary>
        /// Reuses a Contact released by an earlier step when one is available, and otherwise
        /// allocates one.
        /// </summary>
        private Contact AllocContact() {
            if (oldContacts.Count == 0) {
                return new Contact();
            } else {
                return oldContacts.Pop();
            }
        }

        /// <summary>
        /// Height is the avatar height plus 0.15. The ellipsoid is centered at half that height,
        /// with the collision radius horizontally and half the height vertically, so it spans from
        /// the feet to the top.
        /// </summary>
        public Ellipsoid PlayerEllipsoid {
            get {
                float height = Avatar.AvatarHeight + 0.15f;
                return new Ellipsoid(WorldPosition + new Vector3(0, height / 2.0f, 0),
                    new Vector3(CollisionRadius, height / 2.0f, CollisionRadius),
                    Quaternion.Identity);
            }
        }

        /// <summary>
        /// The segment runs from one radius above the feet to one radius below the avatar height,
        /// so the capsule's rounded ends touch the feet and the top of the head.
        /// </summary>
        public Capsule PlayerCapsule {
            get {
                return new Capsule(
                    new LineF3D(LocalPosition + new Vector3(0f, CollisionRadius, 0f), 
                    LocalPosition + new Vector3(0f, Avatar.AvatarHeight - CollisionRadius, 0f)),
                    CollisionRadius);
            }
        }

        /// <summary>
        /// Returns true when the step was subdivided. The caller then rebuilds velocity from the
        /// net displacement.
        /// </summary>
        private bool InnerResolveCollision(World env, float dt, ref Vector3 position, ref Vector3 velocity ) {
            bool ret = false;

            //
            // Steps for collision detection
            //
            // If velocity^2 > maxMoveDelta, where maxMoveDelta is say 0.01, 
            // then move half of it, and continue with collision detection


            // If the character moves really fast, then it's possible that it 
            // can get trapped between two planes at 90 degrees to each other.
            // When the first plane is detected and removed from it's velocity, 
            // the second collision with some other plane isn't detected and it 
            // is resolved. Then the character shoots out the other side. Bad!
            //
            // To fix this, we keep track of the last direction we move each time
            // we solve a collision. Then if we see a new collison, we solve it 
            // and check to see if the projection of the previous velocity onto 
            // the new velocity is in a different direction, if so we're trapped 
            // in a V shaped region and we should try to iterate collision detection 
            // a few times.


            //
            // This function moves the character in a constant gravity, straight line
            // inside of the environment world returning the position and velocity vectors
            // it changes them. The function ends being called recursively until the character has been move
            // as dictated by the velocity vector, or the time has elapsed. 
            //

            Vector3 displacement = dt * velocity;
            // Example at 10 units per second and dt 1/60: the squared displacement of 0.028
            // exceeds the threshold, and so does 0.0069 at 1/120. At 1/240 it is 0.0017, so the
            // step resolves as up to four sub-steps.
            float dSq = displacement.LengthSquared();

            if (dt > 0.0f && dSq > maxMoveDelta)
            {
                float subDelta = dt / 2.0f;
                InnerResolveCollision(env, subDelta, ref position, ref velocity);
                // The second half is skipped when the first half's contacts have almost stopped
                // the motion, with squared displacement at or below 0.00001.
                if ((dt * velocity).LengthSquared() > 0.00001f)
                {
                    InnerResolveCollision(env, subDelta, ref position, ref velocity);
                }
                ret = true;
            } else
            {
            
                float height = Avatar.AvatarHeight + 0.15f;

                // Create the ellipsoid
                Ellipsoid playerEllipsoid = new Ellipsoid(position + new Vector3(0, height / 2.0f, 0),
                    new Vector3(CollisionRadius, height / 2.0f, CollisionRadius),
                    Quaternion.Identity);

                // Retrieve all contacts with our level mesh
                env.arenaCollsion.FindCollisions(playerEllipsoid, bspContacts);
                // Level geometry and boundary contacts are gathered into one list, so both are
                // resolved together.
                env.boundaryCollision.AppendCollisions(playerEllipsoid, bspContacts);

                // Perform collision detection & response, if required
                if (bspContacts.Count > 0) {
                    // Put all old contacts on "unused" stack
                    for (int i = 0; i < contacts.Count; ++i) {
                        // The previous step's Contact objects go back to the pool before this step
                        // reuses them.
                        oldContacts.Push(contacts[i]);
                    }
                    contacts.Clear();

                    Contact._velocity = velocity;
                    for (int i = 0; i < bspContacts.Count; ++i) {
                        Contact contact = AllocContact();
                        contact.Init(bspContacts[i]);
                        contacts.Add(contact);
                        // 0.6428 is the cosine of 50 degrees. A contact pushing within 50 degrees
                        // of straight up counts as ground.
                        if (bspContacts[i].PenetrationDirection.Y > 0.6428f) {
                            onGround = true;
                            InContact = true;
                        }
                    }

                    // On the ground while dead or idle and moving downward, the velocity is
                    // zeroed. This keeps a standing player from sliding down slopes.
                    if (onGround && (Dead || !_isMoveing) && PlayerPhysics.WorldVelocity.Y < 0f) {
                        // Standing still on the ground, don't slide
                        velocity = Vector3.Zero;
                    } else {
                        // Iterate the contacts until the velocity settles
                        bool resolved = false;
                        // Passes repeat until every contact reports stable, at most 10 times. Any
                        // penetrating contact needs at least two passes, because its first push
                        // always reports false.
                        int iterationsLeft = 10;
                        while (!resolved && iterationsLeft > 0) {
                            iterationsLeft--;
                            resolved = true;
                            for (int i = 0; i < contacts.Count; ++i) {
                                if (!contacts[i].StepContact()) {
                                    resolved = false;
                                }
                            }
                        }
                        velocity = Contact._velocity;
                    }
                }
                // Position advances along the resolved velocity. On the subdividing path the
                // recursive calls have already moved it.
                position = position + velocity * dt;
                ret = false;
                }
            
            return ret;
        }

        /// <summary>
        /// Check for collisions and deal with them...
        /// </summary>
        public override bool ResolveCollsion(Entity e, out Plane collsionPlane, GameTime dt) {

            if (e is World) {
                World env = (World)e;

                #region Discrete physic just to update velocity and position vectors
                // Check to see if there was a collision, if so, update
                // the physics component of this game component.

                this.onGround = false;
                Vector3 position = WorldPosition;
                Vector3 velocity = PlayerPhysics.WorldVelocity;
                float deltaInSeconds = (float)dt.ElapsedGameTime.TotalSeconds;

                // When subdivided, the written velocity is the average over the frame, meaning net
                // displacement divided by frame time, so wall deflections carry into the next
                // frame. A zero frame time never subdivides, so that division is not reached with
                // zero. Only velocity is written back, because position here is a local copy.
                if (InnerResolveCollision(env, deltaInSeconds, ref position, ref velocity)) {
                    
                    // We want to send back the adjusted velocity vector. This is necessary if we 
                    // have deflected off of a wall so that the velocity vector has a component
                    // parallel to the wall.
                    Vector3 adjustedDisplacement = position - WorldPosition;
                    Vector3 adjustedVelocity = adjustedDisplacement * (1.0f / deltaInSeconds);
                    PlayerPhysics.WorldVelocity = adjustedVelocity;
                } else {
                    PlayerPhysics.WorldVelocity = velocity;
                }
                #endregion
            }
            return base.ResolveCollsion(e, out collsionPlane, dt);
        }

            #endregion
        #endregion


        #region UpdateStuff

        /// <summary>
        /// Per-frame upkeep, run before the base update. It covers grenade cooking, effect timers,
        /// cloak syncing, sprint stamina, recoil decay, gravity, audio, ground contact and the
        /// shadow, talking, fall death, and the gun's cloak look.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime) {
            if (PlayGrenadeAnim && !ReadyToThrowGrenade) {
                grenadeCookTime += gameTime.ElapsedGameTime;
                // A lethal grenade cooked for 4 seconds becomes ready to throw by itself, and
                // peers are told through a state message.
                if (IsThrowingLethalGrenade &&
                    grenadeCookTime >= TimeSpan.FromSeconds(4)) {
                    ReadyToThrowGrenade = true;
                    AvatarWarfareGame.Instance.SendStateMessage = true;
                }
            }

            // The gun smokes exactly while it is being used.
            GunEntityInHand.EmitSmoke = UsingGun;

            // Each effect timer only advances while it is still running. Flash and concussion
            // endings on the local player flag a state message.
            if (!gunFiredUAVtimer.Expired) {
                gunFiredUAVtimer.Update(gameTime.ElapsedGameTime);
            }
            if (!teamVisualUAVtimer.Expired) {
                teamVisualUAVtimer.Update(gameTime.ElapsedGameTime);
            }
            if (!UAVJammerTimer.Expired) {
                UAVJammerTimer.Update(gameTime.ElapsedGameTime);
            }
            if (!FlashTimer.Expired) {
                FlashTimer.Update(gameTime.ElapsedGameTime);
                if (IsLocal && FlashTimer.Expired) {
                    AvatarWarfareGame.Instance.SendStateMessage = true;
                }
            }
            if (!ConcussionTimer.Expired) {
                ConcussionTimer.Update(gameTime.ElapsedGameTime);
                if (IsLocal && ConcussionTimer.Expired) {
                    AvatarWarfareGame.Instance.SendStateMessage = true;
                }
            }

            // The local cloak follows OpticCamoActivated. A state message is sent only on the
            // change itself, and the camo sound starts on enable and stops on disable.
            if (IsLocal) {
                if (!OpticCamoActivated) {
                    if (Cloak) {
                        Cloak = false;
                        AvatarWarfareGame.Instance.SendStateMessage = true;
                        if (OpticCamoSoundCue != null && OpticCamoSoundCue.IsPlaying) {
                            OpticCamoSoundCue.Stop(AudioStopOptions.AsAuthored);
                        }
                    }
                } else if (!Cloak) {
                    Cloak = true;
                    AvatarWarfareGame.Instance.SendStateMessage = true;
                    OpticCamoSoundCue = SoundManager.Instance.PlayInstance("Cammo",
                        AvatarWarfareGame.Instance.LocalPlayer.SoundEmitter);
                }
            }

            if (!NameTagTimer.Expired) {
                NameTagTimer.Update(gameTime.ElapsedGameTime);
            }

            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Sprint spends stamina one second per second until SprintMax and is then forced off.
            // When not sprinting, stamina recovers at the same rate. With SprintMax 5, a full
            // sprint takes 5 s to recover.
            if (Sprint && SprintTimer < SprintMax) {
                SprintTimer += elapsedSeconds;
            } else if (Sprint) {
                Sprint = false;
            } else if (SprintTimer > 0f) {
                SprintTimer -= elapsedSeconds;
            }

            // Let the recoil settle back
            Angle recoilAngle = MathTools.AngleBetween(Quaternion.Identity, RecoilRotation);
            // Recoil shrinks toward identity by 30 degrees per second. Example at 60 fps: 3
            // degrees loses 0.5, so it is slerped to 2.5/3 of the way. The remaining angle is
            // clamped at zero so it never overshoots.
            if (recoilAngle > Angle.Zero) {
                Angle decay = recoilDecay * elapsedSeconds;
                Angle remaining = recoilAngle - decay;
                if (remaining < Angle.Zero) {
                    remaining = Angle.Zero;
                }
                RecoilRotation = Quaternion.Slerp(Quaternion.Identity, RecoilRotation, remaining / recoilAngle);
            }

            // Fly mode turns gravity off, and it comes back as soon as fly mode ends.
            if (_flyMode) {
                PlayerPhysics.WorldAcceleration = Vector3.Zero;
            } else {
                PlayerPhysics.WorldAcceleration = Gravity;
            }

            UpdateAudio(gameTime);
            TimeConnected += gameTime.ElapsedGameTime;
            // InContact starts from the collision pass's ground flag. The ray below can also set
            // it.
            InContact = onGround;

            // Find the ground below us for the shadow
            Vector3 rayStart = WorldPosition + new Vector3(0f, 2f, 0f);
            // The ray starts 2 units above the feet, so a hit within 2.5 means ground no more than
            // 0.5 below the feet counts as contact. The ground normal updates only on a hit and
            // feeds the slope scaling in UpdateAnimation.
            Ray downRay = new Ray(rayStart, new Vector3(0f, -1f, 0f));
            Triangle3D groundTriangle;
            float? groundDistance = AvatarWarfareGame.Instance.GameScreen._environment.arenaCollsion.CollidesWith(downRay, out groundTriangle);
            if (groundDistance.HasValue) {
                if (groundDistance.Value < 2.5f) {
                    InContact = true;
                }
                GroundNormal = groundTriangle.GetPlane().Normal;
                GroundNormal.Normalize();

                _shadow.Visible = true;
                Vector3 groundPoint = DrawingTools.Compute(downRay, groundDistance.Value);
                Vector3 shadowOffset = groundPoint - WorldPosition;
                _shadow.LocalPosition = shadowOffset + new Vector3(0f, 0.08f, 0f);
                // The shadow grows and fades with height. At 1 unit above the ground the ratio is
                // 0.5, giving scale 2 and alpha 0.25, and at 2 units or more it is fully
                // transparent.
                float heightRatio = Math.Abs(shadowOffset.Y) / 2;
                _shadow.LocalScale = new Vector3(1f + 2f * heightRatio, 1f, 1f + 2f * heightRatio);
                _shadow.EntityColor = new Color(1f, 1f, 1f, Math.Max(0f, 0.5f * (1f - heightRatio)));
            } else {
                _shadow.Visible = false;
            }

            SimulateTalking(Gamer.IsTalking, gameTime);

            // Falling below Y -10 kills the living local player through the HUD. Remote copies
            // wait for their own owner's update.
            if (LocalPosition.Y < -10f && IsLocal && !Dead) {
                AvatarWarfareGame.Instance.GameScreen.HUD.PlayerHealth = 0f;
                AvatarWarfareGame.Instance.GameScreen.HUD.KillPlayer();
            }

            if (GunEntityInHand != null) {
                // A cloaked player's gun draws with the Cloak technique, and null restores the
                // default.
                GunEntityInHand.Technique = Cloak ? "Cloak" : null;
            }

            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// In first person the avatar lives in another scene, so it copies this player's transform.
        /// Otherwise, as a child, it sits at the local origin. Each frame the gun glows green for
        /// the local team and red for others.
        /// </summary>
        public override void Update(DRARAVANGame game, GameTime gameTime) {
            if (FPSMode) {
                Avatar.LocalPosition = LocalPosition;
                Avatar.LocalRotation = LocalRotation;
            } else {
                Avatar.LocalPosition = Vector3.Zero;
                Avatar.LocalRotation = Quaternion.Identity;
            }
            Avatar.LightingManager = AvatarWarfareGame.Instance.GameScreen.AvatarLighting;

            if (GunEntityInHand != null) {
                GunEntityInHand.EmissiveColor = this.Team == AvatarWarfareGame.Instance.LocalPlayer.Team ?
                    Color.Green : Color.Red;
            }

            base.Update(game, gameTime);
        }
        #endregion
    }
}
