/*
 * Grenade that becomes ready after 8 seconds out of the hand, which SpawnPointReady exposes. It
 * shows a red light until ready, beeps once, then blinks green. Explode only removes it, and it
 * has no trail.
 */
using System;
using Microsoft.Xna.Framework;
using DRARAVAN.Audio;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Timers;
using DRARAVAN.AvatarWarfare.Environment;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.Drawing.Collision;

namespace DRARAVAN.AvatarWarfare.Weapons.Grenades
{
    public class SpawnPointGrenade : Grenade
    {
        #region Fields

        private OneShotTimer _flashTimer = new OneShotTimer(TimeSpan.FromSeconds(1.0));
        /// <summary>
        /// Advanced only while the grenade is out of the hand and not yet ready; SpawnPointReady
        /// turns true once it expires.
        /// </summary>
        private OneShotTimer _readyToSpawnTimer = new OneShotTimer(TimeSpan.FromSeconds(8.0));
        public bool SpawnPointReady { get { return _readyToSpawnTimer.Expired; } }

        #endregion

        #region Initialization

        public SpawnPointGrenade(Player shooter)
            : base(shooter)
        {
            GrenadeType = GrenadeTypes.Spawn;


            _light.LightColor = Color.Red;
            _light.InnerRadius = 0.1f;
            _light.OuterRadius = 2;
            _light.FallOff = FallOffType.Exponential;
            Children.Add(_light);
            Gravity = new Vector3(0, -10.0f, 0);
            MicroGravity = new Vector3(0, -2, 0);
            this._flashTimer.AutoReset = true;

        }


        #endregion

        protected override TimeSpan TotalLifeTime
        {
            get { return TimeSpan.FromSeconds(2.0); }
        }

        /// <summary>
        /// Only removes the grenade and clears detonated; no particles, sound or damage.
        /// </summary>
        public override void Explode()
        {
            RemoveFromParent();
            this.detonated = false;
        }

        protected override ParticleEmitter CreateTrailEffect(Color color)
        {
            return null;
        }

        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            // Overrides the outer radius of 2 set in the constructor on every update.
            _light.OuterRadius = .25f;

            this._flashTimer.Update(gameTime.ElapsedGameTime);

            if (!InHand)
            {
                if (_readyToSpawnTimer.Expired)
                {
                    // The 1-second flash timer is set to AutoReset, so the green light shows for
                    // the first 0.1 seconds of each period.
                    if (this._flashTimer.ElaspedTime.TotalSeconds < 0.1f)
                    {
                        this._light.Visible = true;
                        this._light.LightColor = Color.Green;
                    }
                    else
                    {
                        this._light.Visible = false;
                    }
                }
                else
                {
                    _light.LightColor = Color.Red;
                    _readyToSpawnTimer.Update(gameTime.ElapsedGameTime);
                    // True only on the update where the timer runs out, so the beep plays once.
                    if (_readyToSpawnTimer.Expired)
                    {
                        SoundManager.Instance.PlayInstance("RadarBeep", SoundEmitter);
                    }
                }
            }
            else
            {
                this._light.LightColor = Color.Red;
            }
            base.Update(game, gameTime);
        }

        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {
            if (this.Parent != null)
            {
                explodingPlane = collsionPlane;
                LocalPosition = _lastPosition;

                // Same kind of bounce as the ECM grenade but with factor 0.0001 instead of 0.5;
                // unlike it, velocity and gravity are never cleared here.
                GrenadePhysics.Reflect(collsionPlane.Normal, 0.0001f);

                _noCollideFrame = true;

                if (GrenadePhysics.LocalVelocity.LengthSquared() > 0.5f)
                {
                    SoundManager.Instance.PlayInstance("Hit", SoundEmitter);
                }
            }
        }
    }
}
