/*
 * A thrown grenade with a flickering red light and a sparking trail. When it explodes close to an
 * enemy local player who is in line of sight, it starts a HUD timer and removes that player's
 * shield. Update sends the explode message from the thrower's game once the lifetime runs out and
 * removes the grenade later. Explode applies the effect to the local player only, spawns burst and
 * spark particles, then calls the base class. OnCollisionWith bounces the grenade and brings it to
 * rest once it is slow.
 */
using System;
using Microsoft.Xna.Framework;
using DRARAVAN.Audio;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.Timers;
using DRARAVAN.AvatarWarfare.Net;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Drawing.Collision;

namespace DRARAVAN.AvatarWarfare.Weapons.Grenades
{
    public class ECMGrenade : Grenade
    {
        #region Fields

        /// <summary>
        /// Loaded once by the static constructor and shared by all ECM grenades.
        /// </summary>
        static ParticleEffect _explodeEffect, _trailEffectECM;
        FastRand frand = new FastRand();

        #endregion

        #region Protected

        protected override TimeSpan TotalLifeTime
        {
            get { return TimeSpan.FromSeconds(2); }
        }

        protected override string TrailSound
        {
            get
            {
                return "Sparks";
            }
        }
        #endregion

        #region Initialization

        static ECMGrenade()
        {
            _explodeEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>(@"ParticleEffects\EMPGrenadeBurst");
            _trailEffectECM = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>(@"ParticleEffects\EMPGrenadeTrail");
        }

        public ECMGrenade(Player shooter)
            : base(shooter)
        {
            GrenadeType = GrenadeTypes.ECM;
            MaxDamageRadius = 20;
            _light.LightColor = Color.Red;
            _light.InnerRadius = 0.1f;
            _light.OuterRadius = 2;
            _light.FallOff = FallOffType.Exponential;
            Children.Add(_light);
            explosionSound = "Emp";
            Gravity = new Vector3(0, -10.0f, 0);

            MicroGravity = new Vector3(0, -2, 0);
        }

        #endregion


        protected override ParticleEmitter CreateTrailEffect(Color color)
        {
            ParticleEmitter trailEffect = _trailEffectECM.CreateEmitter(AvatarWarfareGame.Instance);
            trailEffect.DrawPriority = (int)DrawPriorities.Effects;
            trailEffect.EntityColor = color;
            trailEffect.Emitting = true;
            return trailEffect;
        }


        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            // Hides the light on updates where the random value is 0.2 or less, giving a flicker.
            _light.Visible = frand.GetNextValue() > 0.2f;
            if (!InHand)
            {
                // Only the thrower's game sends the explode message, once, when the lifetime
                // reaches zero. After that, and on every other game, the grenade is removed once
                // the lifetime is 5 seconds past zero.
                if (_lifeTime <= TimeSpan.Zero && _shooter == AvatarWarfareGame.Instance.LocalPlayer && !detonated)
                {
                    SendExplodeMessage();
                }
                else if (_lifeTime <= -TimeSpan.FromSeconds(5))
                {
                    RemoveFromParent();
                }
            }
            base.Update(game, gameTime);
        }

        public override void Explode()
        {
            // With no parent the grenade is already removed, so nothing is shown or applied.
            if (Parent == null)
            {
                return;
            }


            LocalRotation = Quaternion.Identity;

            if (!_game.LocalPlayer.Dead)
            {
                // Line from the grenade to one unit above the local player's position. Its length
                // is the distance, and the same line serves as the line-of-sight test against
                // arena collision.
                LineF3D localplayerRay = new LineF3D(LocalPosition, _game.LocalPlayer.LocalPosition + Vector3.UnitY);

                if (localplayerRay.Length < this.MaxDamageRadius)
                {
                    if (AvatarWarfareGame.Instance.GameScreen._environment.arenaCollsion.CollidesWith(localplayerRay) == null)
                    {
                        if (_shooter.Team != _game.LocalPlayer.Team)
                        {
                            _game.GameScreen.HUD.ECMGrenadeTimer = new OneShotTimer(TimeSpan.FromSeconds(5.0d));
                            SoundManager.Instance.PlayInstance("PowerDown");
                            // Past 10 units the timer is shortened linearly, leaving adjust
                            // seconds. At 15 units, adjust is (20 - 15) / 10 * 5 = 2.5, so the
                            // timer is advanced 2.5 seconds; near 20 units almost nothing remains.
                            if (localplayerRay.Length > 10)
                            {
                                float adjust = ((20 - localplayerRay.Length) / 10) * 5;
                                _game.GameScreen.HUD.ECMGrenadeTimer.Update(TimeSpan.FromSeconds(5 - adjust));
                            }
                            // A shielded player loses the shield, flags a state message and tells
                            // the thrower about the hit.
                            if (_game.LocalPlayer.Shielded)
                            {
                                _game.LocalPlayer.Shielded = false;
                                _game.SendStateMessage = true;
                                GrenadeHitPlayerMessage.Send((LocalNetworkGamer)AvatarWarfareGame.Instance.LocalPlayer.Gamer, _shooter.Gamer, GrenadeTypes.ECM);
                            }
                        }
                    }
                }
            }    
      
            ParticleEmitter explodeParticles = _explodeEffect.CreateEmitter(AvatarWarfareGame.Instance);
            explodeParticles.Reset();
            // Green when the thrower is on the local player's team, red otherwise.
            explodeParticles.EntityColor = _shooter.Team == _game.LocalPlayer.Team ? Color.Green : Color.Red;
            explodeParticles.Emitting = true;
            explodeParticles.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90.0f).Radians);


            ParticleEmitter sparkParticles = _sparkEffect.CreateEmitter(AvatarWarfareGame.Instance);
            sparkParticles.Reset();
            sparkParticles.Emitting = true;
            sparkParticles.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90.0f).Radians);


            Vector3 reflectedDirection = Vector3.Reflect(this.GrenadePhysics.WorldVelocity, this.explodingPlane.Normal);
            reflectedDirection.Normalize();

            explodeParticles.LocalPosition = this.WorldPosition;
            sparkParticles.LocalPosition = this.WorldPosition;

            // Effects are added to the grenade's parent at its world position, so they stay after
            // the grenade itself is removed.
            this.Parent.Children.Add(explodeParticles);
            this.Parent.Children.Add(sparkParticles);

            base.Explode();
        }

        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {
            if (this.Parent != null)
            {
                explodingPlane = collsionPlane;


                // Bounces with factor 0.5, then moves back to the last position so the grenade is
                // not left inside the surface, and sets _noCollideFrame.
                GrenadePhysics.Reflect(collsionPlane.Normal, 0.5f);
                LocalPosition = _lastPosition;
                _noCollideFrame = true;
                // Above a squared speed of 0.5 (a speed of about 0.71) it plays a hit sound.
                // Slower than that, velocity and both gravities are cleared so the grenade stays
                // where it is.
                if (GrenadePhysics.LocalVelocity.LengthSquared() > 0.5f)
                {
                    SoundManager.Instance.PlayInstance("Hit", SoundEmitter);
                }
                else
                {
                    GrenadePhysics.WorldVelocity = Vector3.Zero;
                    Gravity = Vector3.Zero;
                    MicroGravity = Vector3.Zero;
                }

            }
        }
    }
}
