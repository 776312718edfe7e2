/*
 * Drives an avatar in the attract-mode scene. Setup attaches a hidden muzzle-flash light, a blob
 * shadow and, for non-pilots, an M16, then plays a fixed pose chosen by id. Update fires short
 * bursts on two timers: _bulletTimer holds the pause between bursts and _burstTimer the 0.07 s gap
 * between shots, and each shot spawns an AttractBullet from the barrel tip. Avatars built from a
 * Gamer also animate on layer 1, shooting, fidgeting, and reloading once five or more shots have
 * been fired, while pilots only run the base update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Avatars;
using Microsoft.Xna.Framework.GamerServices;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Animation;
using DRARAVAN.Timers;
using DRARAVAN.Drawing.UI;
using Microsoft.Xna.Framework.Audio;
using DRARAVAN.Audio;

namespace DRARAVAN.AvatarWarfare.AttractMode
{
    public class AttractPlayer : Avatar
    {
        private OneShotTimer _burstTimer = new OneShotTimer(TimeSpan.FromSeconds(0.07));
        private bool startBursts = true;

        private AudioEmitter emitter = new AudioEmitter();

        public ModelEntity _shadow;
        private static Model _shadowModel;

        public OneShotTimer _bulletTimer;

        private int bursts = 0;

        public Color LaserColor;

        static Random rand;

        public GunEntity GunEntityInHand;
        private GunClass CurrentGun = null;

        /// <summary>
        /// Shared by all instances and loaded once, so the game's content manager must be ready
        /// before the first AttractPlayer is created.
        /// </summary>
        static AttractPlayer()
        {
            rand = new Random();
            _shadowModel = AvatarWarfareGame.Instance.Content.Load<Model>(@"Shadow");
        }

        public Entity RightHand;

        private PointLight _muzzleFlashLight;
        private bool _heloPlayer = false;
        private bool _heloPilot = false;

        private int _shotsFired = 0;

        /// <summary>
        /// Gamer-based avatars are the ones that play the layer-1 shoot, fidget and reload
        /// animations.
        /// </summary>
        public AttractPlayer(int id, Gamer gamer) : base(gamer)
        {
            _heloPlayer = true;
            Setup(id);
        }

        /// <summary>
        /// A pilot gets no gun; Update returns before using GunEntityInHand whenever _heloPilot is
        /// set.
        /// </summary>
        public AttractPlayer(int id, bool heloPilot)
            : base(true)
        {
            _heloPilot = heloPilot;
            Setup(id);
        }

        private void Setup(int id)
        {
            // Guns are parented to this finger part, and Update looks for the muzzle flash on its
            // first child.
            RightHand = GetAvatarPart(AvatarBone.RightIndexFinger1);

            _muzzleFlashLight = new PointLight();
            _muzzleFlashLight.FallOff = FallOffType.Linear;
            _muzzleFlashLight.InnerRadius = 0.25f;
            _muzzleFlashLight.OuterRadius = 2f;
            _muzzleFlashLight.LightColor = new Color(255, 255, 190);
            _muzzleFlashLight.LocalPosition = new Vector3(0, 1f, -0.25f);
            _muzzleFlashLight.Visible = false;
            Children.Add(_muzzleFlashLight);

            DrawPriority = (int)DrawPriorities.Player;

            SetupAnimation(id);

            _shadow = new ModelEntity(_shadowModel);
            // Sits just above the avatar's origin, alpha blended and only reading depth, drawn at
            // shadow priority.
            _shadow.LocalPosition = new Vector3(0, .05f, 0);
            _shadow.BlendState = BlendState.AlphaBlend;
            _shadow.DepthStencilState = DepthStencilState.DepthRead;
            _shadow.DrawPriority = (int)DrawPriorities.Shadows;
            Children.Add(_shadow);

            // Each avatar gets red or green bullets with even odds.
            LaserColor = rand.Next(2) == 0 ? Color.Red : Color.Green;

            if (!_heloPilot)
            {
                PutItemInHand(GunID.M16);
            }

            // The first burst waits a random 0 to 0.5 s, so avatars created together do not fire
            // in step.
            _bulletTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.NextDouble() / 2.0));

            AvatarExpression expression = new AvatarExpression();
            expression.LeftEye = AvatarEye.Angry;
            expression.LeftEyebrow = AvatarEyebrow.Angry;
            expression.RightEye = AvatarEye.Angry;
            expression.RightEyebrow = AvatarEyebrow.Angry;
            expression.Mouth = AvatarMouth.Angry;
            Expression = expression;
        }

        public void PutItemInHand(GunID gunID)
        {
            // Clearing first leaves the new gun as the hand's only child, which Update relies on
            // when it reads the first child as the gun.
            RightHand.Children.Clear();

            var gunClass = GunClass.GetGunType(gunID);
            GunEntityInHand = gunClass.CreateEntity(true);
            RightHand.Children.Add(GunEntityInHand);

            // Kept for its ProjectileSpeed when bullets are fired.
            CurrentGun = gunClass;
        }

        public void SetupAnimation(int id)
        {
            // Layer 0 holds the pose; id 2 plays "AttractPose2".
            Animations.Play("AttractPose" + id, 0, TimeSpan.Zero);
        }

        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            if (AvatarState != AvatarRendererState.Ready || _heloPilot)
            {
                base.Update(game, gameTime);
                return;
            }

            emitter.Position = LocalPosition;

            _bulletTimer.Update(gameTime.ElapsedGameTime);
            if (_bulletTimer.Expired)
            {
                _burstTimer.Update(gameTime.ElapsedGameTime);

                // Between bursts only _bulletTimer advances; once it has expired, each run-out of
                // _burstTimer fires one shot.
                if (_burstTimer.Expired)
                {
                    GunEntityInHand.EmitSmoke = true;

                    _burstTimer.Reset();

                    if (startBursts)
                    {
                        startBursts = false;
                        // A new burst is 1 to 4 shots, since the upper bound of Next is exclusive.
                        bursts = rand.Next(1, 5);
                    }

                    // On the last shot, set a new whole-second pause of 2 to 5 s and flag a fresh
                    // burst count. Trace with bursts 3: shots fire at 3, 2 and 1, the third resets
                    // _bulletTimer, and bursts ends at 0.
                    if (bursts <= 1)
                    {
                        _bulletTimer.MaxTime = TimeSpan.FromSeconds((double)rand.Next(2, 6));
                        _bulletTimer.Reset();
                        startBursts = true;
                    }

                    Bone tip = GunEntityInHand.Skeleton[@"BarrelTip"];

                    // Half a turn about Y flips the barrel-tip transform's Forward; the bullet is
                    // placed on this matrix and starts 3 units along that flipped Forward.
                    Matrix pos = Matrix.CreateRotationY(MathHelper.Pi) * GunEntityInHand.WorldBoneTransforms[tip.Index];

                    SoundManager.Instance.PlayInstance("AttractGunShot", emitter);

                    AttractBullet bullet = AttractBullet.Create(pos.Translation, LaserColor);
                    Scene.Children.Add(bullet);
                    bullet.LocalToParent = pos;
                    bullet.SetInitalPosition(pos.Translation + pos.Forward * 3.0f);

                    // Speed comes from the held gun class, the M16 from Setup unless PutItemInHand
                    // changed it.
                    bullet.BulletPhysics.LocalVelocity = Vector3.Forward * CurrentGun.ProjectileSpeed;

                    // find muzzle flash
                    if (RightHand.Children.Count > 0 && RightHand.Children[0] is GunEntity)
                    {
                        GunEntity ge = (GunEntity)RightHand.Children[0];
                        ge.ShowMuzzleFlash();

                        // Only gamer-based avatars play the non-looping shoot animation on layer 1
                        // and count shots toward a reload.
                        if (_heloPlayer)
                        {
                            Animations.Play("AttractShoot", 1, TimeSpan.FromSeconds(0.25));
                            Animations[1].Looping = false;
                            _shotsFired++;
                        }
                    }
                     
                    bursts--;
                }
                else
                {
                    GunEntityInHand.EmitSmoke = false;
                }
            }
            else
            {
                GunEntityInHand.EmitSmoke = false;

                if (_heloPlayer)
                {
                    // Pick the next layer-1 animation once the previous one has finished or none
                    // exists: five or more shots since the last reload play a reload and reset the
                    // count, fewer play a looping fidget from a random point.
                    if (Animations[1] == null || Animations[1].Finished)
                    {
                        if (_shotsFired < 5)
                        {
                            AnimationPlayer fidget = Animations.Play("AttractFidget", 1, TimeSpan.FromSeconds(0.5));
                            fidget.Progress = (float)rand.NextDouble();
                            Animations[1].Looping = true;
                        }
                        else
                        {
                            Animations.Play("AttractReload", 1, TimeSpan.FromSeconds(0.25));
                            Animations[1].Looping = false;
                            _shotsFired = 0;
                        }
                    }
                }
            }

            base.Update(game, gameTime);
        }
    }
}
