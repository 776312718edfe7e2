/*
 * Smoke grenade with its own gravity settings and smoke trail that reflects off surfaces and
 * settles when slow. Once _lifeTime reaches zero out of the hand, the shooter's own copy sends an
 * explode message. Explode then leaves a team-coloured smoke emitter in the grenade's parent. When
 * _lifeTime reaches -5 s, the grenade removes itself.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Drawing.Animation;
using DRARAVAN.Collections;
using DRARAVAN.Drawing;
using DRARAVAN.Avatars.OGRE.XML;
using DRARAVAN.Utility;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.AvatarWarfare.Weapons.Explosives;
using DRARAVAN.Drawing.Models;
using DRARAVAN.Input;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.Drawing.Models.Biped.OGRE.XML;
using DRARAVAN.Audio;
using DRARAVAN.Timers;
using DRARAVAN.Extensions;

namespace DRARAVAN.AvatarWarfare.Weapons.Grenades
{
    public class SmokeGrenade : Grenade
    {
        protected override TimeSpan TotalLifeTime { get { return TimeSpan.FromSeconds(2.0);} }
        /// <summary>
        /// Loaded once in the static constructor and shared; each trail gets its own emitter from
        /// it.
        /// </summary>
        private static ParticleEffect _smokeTrail;
        public SmokeGrenade(Player shooter)
            : base(shooter)
        {
            GrenadeType = GrenadeTypes.Smoke;
            explosionSound = "SmokeGernade";
            Gravity = new Vector3(0, -10, 0);
            MicroGravity = new Vector3(0, -2, 0);
        }



        static SmokeGrenade()
        {
            _smokeTrail = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>(@"ParticleEffects\SmokeGrenadeTrail");
        }

        protected override ParticleEmitter CreateTrailEffect(Color color)
        {
            ParticleEmitter trail = _smokeTrail.CreateEmitter(AvatarWarfareGame.Instance);
            trail.DrawPriority = (int)DrawPriorities.Effects;
            trail.EntityColor = color;
            trail.Emitting = true;
            return trail;
        }

        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            if (!InHand)
            {
                // Only the shooter's local copy sends the explode message, and detonated keeps it
                // to once. The else-if removal check runs on other copies, and on the shooter's
                // copy once detonated is set.
                if (_lifeTime <= TimeSpan.Zero && _shooter == AvatarWarfareGame.Instance.LocalPlayer && !detonated)
                {
                    SendExplodeMessage();
                }
                else if (_lifeTime <= -TimeSpan.FromSeconds(5.0))
                {
                    RemoveFromParent();
                }
            }
            base.Update(game, gameTime);
        }

        public override void Explode()
        {
            // A grenade already taken out of the scene has no parent to hold the smoke emitter.
            if (Parent == null)
            {
                return;
            }

            LocalRotation = Quaternion.Identity;

            ParticleEmitter particleEmitter = _smokeGrenadeEffect.CreateEmitter(AvatarWarfareGame.Instance);
            particleEmitter.Reset();
            // Green when the shooter is on the local player's team, red otherwise.
            particleEmitter.EntityColor = _shooter.Team == _game.LocalPlayer.Team ? Color.Green : Color.Red;
            particleEmitter.Emitting = true;
            particleEmitter.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90).Radians);

            Vector3 reflectedDirection = Vector3.Reflect(GrenadePhysics.WorldVelocity, explodingPlane.Normal);
            reflectedDirection.Normalize();

            // Placed at the grenade's world position and added to its parent, so the smoke stays
            // after the grenade removes itself.
            particleEmitter.LocalPosition = WorldPosition;

            Parent.Children.Add(particleEmitter);
            base.Explode();
        }

        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {
            if (Parent != null)
            {
                // Kept for Explode, which reflects the velocity across this plane's normal.
                explodingPlane = collsionPlane;

                GrenadePhysics.Reflect(collsionPlane.Normal,0.5f);
                
                // Step back to the position before the collision so the grenade is not left inside
                // the surface.
                LocalPosition = _lastPosition;

                _noCollideFrame = true;

                // Above a squared speed of 0.5 (about 0.71) it bounces with a hit sound; slower,
                // velocity and both gravities are zeroed so it rests. For example, (0.5, 0, 0.5)
                // has squared length 0.5 and stops.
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
