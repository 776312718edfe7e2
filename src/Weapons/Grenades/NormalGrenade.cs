/*
 * Defines a standard grenade with a five-second fuse, with weaker gravity in micro-gravity. Once
 * thrown, the shooter's own machine sends the explode message when the fuse time runs out. Explode
 * applies damage only to the local player, spawns the blast effects and then hands off to the base
 * class. Collisions bounce the grenade off the surface, and the grenade comes to rest once it is
 * slow enough.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.Audio;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Animation;
using DRARAVAN.AvatarWarfare.Net;

namespace DRARAVAN.AvatarWarfare.Weapons.Grenades
{
    public class NormalGrenade : Grenade
    {

        public NormalGrenade(Player shooter)
            : base(shooter)
        {
            this.GrenadeType = GrenadeTypes.Normal;
            // Gravity and MicroGravity are both zeroed when the grenade comes to rest in
            // OnCollisionWith.
            this.Gravity = new Vector3(0, -10, 0);
            this.MicroGravity = new Vector3(0, -2, 0);
        }

        protected override TimeSpan TotalLifeTime
        {
            get
            {
                return TimeSpan.FromSeconds(5);
            }
        }

        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            if (!InHand)
            {
                // Only the shooter's local machine triggers the explosion, and the detonated flag
                // stops it being sent again.
                if (_lifeTime <= TimeSpan.Zero && _shooter == AvatarWarfareGame.Instance.LocalPlayer && !detonated)
                {
                    SendExplodeMessage();
                }
                else if (_lifeTime <= -TotalLifeTime)
                {
                    RemoveFromParent();
                }
            }

            base.Update(game, gameTime);
        }

        //boom
        public override void Explode()
        {
            // A grenade that is no longer attached to a parent does nothing here, not even
            // base.Explode.
            if (this.Parent == null)
            {
                return;
            }
            this.LocalRotation = Quaternion.Identity;

            if (!_game.LocalPlayer.Dead)
            {
                // A player is hurt by their own grenade or by an enemy's, but never by a
                // teammate's.
                if (_shooter == _game.LocalPlayer || _shooter.Team != _game.LocalPlayer.Team)
                {
                    // The distance is measured to a point one unit above the local player's
                    // position.
                    LineF3D line = new LineF3D(LocalPosition, _game.LocalPlayer.LocalPosition + Vector3.UnitY);
                    if (line.Length < this.MaxDamageRadius)
                    {
                        // Any hit on the arena along the line blocks the blast, so damage needs a
                        // clear line of sight.
                        float? collision = _game.GameScreen._environment.arenaCollsion.CollidesWith(line);
                        if (!collision.HasValue)
                        {
                            _game.GameScreen.HUD.HitByGrenade();
                            float dam = DamageAmount;
                            if (_game.LocalPlayer.Perk == Perks.BlastShield)
                            {
                                dam /= 2f;
                            }
                            // Damage falls off linearly with distance. For example, with
                            // DamageAmount 100, MaxDamageRadius 10 and a distance of 4, damage is
                            // 0.6 × 100 = 60, or 30 with BlastShield.
                            float damage = (1.0f - line.Length / MaxDamageRadius) * dam;

                            bool dead = _game.GameScreen.HUD.ApplyDamage(damage, _shooter.Gamer.Id, LocalPosition);
                            if (dead)
                            {
                                _game.PlayerStats.GrenadeDeaths++;
                            }
                            // The hit message goes to the shooter's gamer for every damaging hit,
                            // whether or not the player died.
                            GrenadeHitPlayerMessage.Send((LocalNetworkGamer)_game.LocalPlayer.Gamer, _shooter.Gamer, GrenadeTypes.Normal);

                        }
                    }

                }

            }
            ParticleEmitter spashEmitter = _spashEffect.CreateEmitter(AvatarWarfareGame.Instance);
            spashEmitter.Reset();
            spashEmitter.Emitting = true;
            // All three emitters get the same 90-degree rotation about Vector3.Left.
            spashEmitter.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90).Radians);

            ParticleEmitter sparkEmitter = _sparkEffect.CreateEmitter(AvatarWarfareGame.Instance);
            sparkEmitter.Reset();
            sparkEmitter.Emitting = true;
            sparkEmitter.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90).Radians);

            ParticleEmitter smokeEmitter = _smokeEffect.CreateEmitter(AvatarWarfareGame.Instance);
            smokeEmitter.Reset();
            smokeEmitter.Emitting = true;
            smokeEmitter.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90).Radians);
            Vector3 reflectedDirection = Vector3.Reflect(this.GrenadePhysics.WorldVelocity, explodingPlane.Normal);
            reflectedDirection.Normalize();
            spashEmitter.LocalPosition = this.WorldPosition;
            sparkEmitter.LocalPosition = this.WorldPosition;
            smokeEmitter.LocalPosition = this.WorldPosition;
            // The emitters are added to the grenade's parent rather than to the grenade, so they
            // stay in the scene after the grenade is removed.
            this.Parent.Children.Add(spashEmitter);
            this.Parent.Children.Add(sparkEmitter);
            this.Parent.Children.Add(smokeEmitter);

            base.Explode();
        }

        //bounce off what the grenade hit, and come to rest when slow enough
        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {

            if (this.Parent != null)
            {
                // This plane is kept so that Explode can use its normal later.
                explodingPlane = collsionPlane;
                
                this.GrenadePhysics.Reflect(collsionPlane.Normal,.5f);
                // The grenade is moved back to its previous position and collision is skipped for
                // one frame, so it does not register the same surface again at once.
                this.LocalPosition = _lastPosition;
                _noCollideFrame = true;
                // The test uses the squared speed, so the cutoff is a speed of about 0.707. For
                // example, a speed of 0.6 gives 0.36, and the grenade stops instead of playing the
                // hit sound.
                if (this.GrenadePhysics.LocalVelocity.LengthSquared() > .5f)
                {
                    SoundManager.Instance.PlayInstance("Hit", this.SoundEmitter);
                }
                else
                {

                    this.GrenadePhysics.WorldVelocity = Vector3.Zero;
                    this.Gravity = Vector3.Zero;
                    this.MicroGravity = Vector3.Zero;
                }
            }
        }

    }
}
