/*
 * Flash grenade logic. Once thrown, the grenade runs out its lifetime and the thrower's machine
 * triggers the explosion. Each machine's Explode then decides whether its own local player is
 * blinded and deafened. On each surface hit the grenade bounces until it is slow enough to come to
 * rest.
 */
using System;
using Microsoft.Xna.Framework;
using DRARAVAN.Audio;
using DRARAVAN.Timers;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Collision;

namespace DRARAVAN.AvatarWarfare.Weapons.Grenades
{
    public class FlashGrenade : Grenade
    {
        /// <summary>
        /// 20-unit effect radius; gravity of -10 on Y plus a MicroGravity of -2, both zeroed when
        /// the grenade settles.
        /// </summary>
        public FlashGrenade(Player shooter)
            : base(shooter)
        {
            GrenadeType = GrenadeTypes.Flash;
            MaxDamageRadius = 20.0f;

            Gravity = new Vector3(0, -10, 0);
            MicroGravity = new Vector3(0, -2, 0);
        }

        protected override TimeSpan TotalLifeTime
        {
            get
            {
                return TimeSpan.FromSeconds(2.0);
            }
        }

        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            if (!InHand)
            {
                // Only the thrower's machine sends the explode message, once, when the lifetime
                // reaches zero; the else branch removes the grenade once _lifeTime is five seconds
                // below zero, which is the path taken on other machines and after detonation.
                if (_lifeTime <= TimeSpan.Zero &&
                    _shooter == AvatarWarfareGame.Instance.LocalPlayer &&
                    !detonated)
                {
                    SendExplodeMessage();
                }
                else if (_lifeTime <= -TimeSpan.FromSeconds(5))
                    RemoveFromParent();
            }
            

            base.Update(game, gameTime);
        }

        public override void Explode()
        {
            LocalRotation = Quaternion.Identity;

            // Checked against this machine's local player only: a line from the grenade to a point
            // one unit above the player must be shorter than 20 and hit no arena collision.
            if (!_game.LocalPlayer.Dead)
            {
                LineF3D explodedTo = new LineF3D(LocalPosition,
                    _game.LocalPlayer.LocalPosition + Vector3.UnitY);
                if (explodedTo.Length < MaxDamageRadius)
                {

                    if (AvatarWarfareGame.Instance.GameScreen._environment.
                        arenaCollsion.CollidesWith(explodedTo) == null)
                    {


                        _game.EarRingSound.SetVolume(1f);
                        SoundManager.Instance.PlayInstance("EarRing");
						SoundManager.Instance.SetGlobalVarible("Deafness", 1.0f);
						// Teammates, including the thrower, get 4 s and opponents 8 s. Beyond 10
						// units the timer is run forward: an opponent 15 units away gives (20 -
						// 15) / 10 = 0.5, times 8 = 4, so Update consumes 8 - 4 = 4 s and 4 s
						// remain.
						float flashSeconds = _shooter.Team == _game.LocalPlayer.Team ? 4 : 8;
                        _game.LocalPlayer.FlashTimer = new
                            OneShotTimer(TimeSpan.FromSeconds(flashSeconds));
                        if (explodedTo.Length > 10f)
                        {
                            float percent = (20f - explodedTo.Length) / 10f;
                            percent *= flashSeconds;

                            _game.LocalPlayer.FlashTimer.Update(TimeSpan.FromSeconds(flashSeconds - percent));
                        }
                        
                        _game.SendStateMessage = true;

                        // After SendStateMessage is raised, reports the flash to the thrower's
                        // gamer.
                        Net.GrenadeHitPlayerMessage.Send((Microsoft.Xna.Framework.Net.LocalNetworkGamer)AvatarWarfareGame.Instance.LocalPlayer.Gamer, _shooter.Gamer, GrenadeTypes.Flash);
                    }
                }
            }
            base.Explode();
        }

        /// <summary>
        /// Acts only while the grenade has a parent: it stores the plane, reflects the velocity
        /// with a factor of 0.5 and moves back to the last position. Below a squared speed of 0.5
        /// it stops and drops both gravities so it stays put.
        /// </summary>
        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {
            if (Parent != null)
            {
                explodingPlane = collsionPlane;
                GrenadePhysics.Reflect(collsionPlane.Normal, .5f);
                LocalPosition = _lastPosition;
                _noCollideFrame = true;
                if (GrenadePhysics.LocalVelocity.LengthSquared() > .5f)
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
