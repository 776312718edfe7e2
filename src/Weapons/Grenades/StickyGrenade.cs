/*
 * A grenade that almost stops on its first hard contact, blinks a red light and beeps while
 * counting down a five-second life. When time runs out, the shooter's machine triggers the
 * explosion. Explode applies damage only to the local player, then spawns splash, spark and smoke
 * particles oriented by the plane stored in OnCollisionWith. Beep cues are stopped both on
 * explosion and whenever the grenade leaves the scene.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

using DRARAVAN.Timers;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Drawing.Animation;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.Audio;
using DRARAVAN.AvatarWarfare.Net;

namespace DRARAVAN.AvatarWarfare.Weapons.Grenades
{
    public class StickyGrenade : Grenade
    {
        SoundCue3D _slowBeepSoundCue, _fastBeepSoundCue;
        protected override TimeSpan TotalLifeTime { get { return TimeSpan.FromSeconds(5); } }
        /// <summary>
        /// Length of one flash cycle; it restarts automatically, and the light is lit only at the
        /// start of each cycle.
        /// </summary>
        OneShotTimer _flashTimer = new OneShotTimer(TimeSpan.FromSeconds(0.416));

        public StickyGrenade(Player shooter)
            : base(shooter)
        {
            GrenadeType = GrenadeTypes.Sticky;

            _light.LightColor = Color.Red;
            _light.InnerRadius = 0.1f;
            _light.OuterRadius = 2;
            _light.FallOff = FallOffType.Silly;
            Children.Add(_light);           

            // Gravity pulls only until the first collision, which zeroes both values.
            Gravity = new Vector3(0, -10.0f, 0);
            MicroGravity = new Vector3(0, -2.0f, 0);

            _flashTimer.AutoReset = true;
        }

        protected override void OnParentChanged(Entity oldParent, Entity newParent)
        {
            // A null parent means the grenade has left the scene, so any beeps still playing are
            // stopped here rather than left running.
            if (newParent == null)
            {
                if (_slowBeepSoundCue != null && _slowBeepSoundCue.IsPlaying)
                    _slowBeepSoundCue.Stop(AudioStopOptions.AsAuthored);
                if (_fastBeepSoundCue != null && _fastBeepSoundCue.IsPlaying)
                    _fastBeepSoundCue.Stop(AudioStopOptions.AsAuthored);
            }

            base.OnParentChanged(oldParent, newParent);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (!InHand)
            {

                _light.OuterRadius = 1;

                // While more than 2 s remain, the light is on for 0.1 s of every 0.416 s. Once 2 s
                // or less remain, it is on for 0.075 s of every 0.156 s.
                float lightOnTime = (_lifeTime <= TimeSpan.FromSeconds(2) ? 0.075f : 0.1f);
                _flashTimer.Update(gameTime.ElapsedGameTime);
                if (_flashTimer.ElaspedTime.TotalSeconds < lightOnTime)
                {
                    _light.Visible = true;
                    _light.LightColor = Color.Red;
                }
                else
                    _light.Visible = false;


                // The slow beep restarts whenever neither cue is playing, which keeps it repeating
                // until the fast beep takes over.
                if ((_slowBeepSoundCue == null || !_slowBeepSoundCue.IsPlaying) && (_fastBeepSoundCue == null || !_fastBeepSoundCue.IsPlaying))
                    _slowBeepSoundCue = SoundManager.Instance.PlayInstance("BeepSlow", SoundEmitter);

                if (_lifeTime <= TimeSpan.FromSeconds(2))
                {
                    // Starts the fast beep only when it isn't already playing. While it plays, the
                    // slow beep is not restarted by the check above.
                    if (_fastBeepSoundCue == null || !_fastBeepSoundCue.IsPlaying)
                    {
                        _slowBeepSoundCue.Stop(AudioStopOptions.AsAuthored);
                        _fastBeepSoundCue = SoundManager.Instance.PlayInstance("BeepFast", SoundEmitter);
                    }

                    _flashTimer.MaxTime = TimeSpan.FromSeconds(0.156);
                }

                // Only the shooter's machine sends the explode message, and only while not yet
                // detonated, so it goes out once. The grenade removes itself when _lifeTime
                // reaches -5 s, five seconds after zero.
                if (_lifeTime <= TimeSpan.Zero && _shooter == AvatarWarfareGame.Instance.LocalPlayer && !detonated)
                {
                    SendExplodeMessage();
                }
                else if (_lifeTime <= -TotalLifeTime)
                    RemoveFromParent();
            }

            base.OnUpdate(gameTime);
        }

        public override void Explode()
        {
            // No parent means the grenade was already removed, so nothing is damaged or spawned.
            if (Parent == null)
                return;

            if (!_game.LocalPlayer.Dead)
            {
                // Each machine works out damage only for its own local player. The player's own
                // grenades and enemy grenades hurt; teammates' grenades do not.
                if (_shooter == _game.LocalPlayer || _shooter.Team != _game.LocalPlayer.Team)
                {
                    // The line is aimed one unit above the player's position.
                    LineF3D lineToPlayer = new LineF3D(LocalPosition, AvatarWarfareGame.Instance.LocalPlayer.LocalPosition + Vector3.UnitY);

                    if (lineToPlayer.Length < MaxDamageRadius)
                    {
                        // Any arena hit along the line blocks the blast entirely.
                        float? hit = AvatarWarfareGame.Instance.GameScreen._environment.arenaCollsion.CollidesWith(lineToPlayer);

                        if (!hit.HasValue)
                        {
                            AvatarWarfareGame.Instance.GameScreen.HUD.HitByGrenade();

                            float amount = DamageAmount;
                            if (AvatarWarfareGame.Instance.LocalPlayer.Perk == Perks.BlastShield)
                                amount /= 2;
                                
                            // Damage falls off linearly with distance. With a MaxDamageRadius of 4
                            // and DamageAmount 1, a player 1 unit away takes (1 − 1/4) × 1 = 0.75,
                            // or 0.375 with BlastShield.
                            float explosionDamage = (1 - lineToPlayer.Length / MaxDamageRadius) * amount;

                            // When ApplyDamage returns true, it is counted as a grenade death in
                            // the local stats. The shooter is told of the hit either way.
                            if (AvatarWarfareGame.Instance.GameScreen.HUD.ApplyDamage(explosionDamage, _shooter.Gamer.Id, this.LocalPosition))
                            {
                                AvatarWarfareGame.Instance.PlayerStats.GrenadeDeaths++;
                            }
                            GrenadeHitPlayerMessage.Send((LocalNetworkGamer)AvatarWarfareGame.Instance.LocalPlayer.Gamer, _shooter.Gamer, GrenadeTypes.Sticky);
                        }
                    }
                }
            }
            // Fresh emitters are reset, started, and then attached to the grenade's parent rather
            // than to the grenade.
            ParticleEmitter spashParticles = _spashEffect.CreateEmitter(_game);
            spashParticles.Reset();
            spashParticles.Emitting = true;
            ParticleEmitter sparkParticles = _sparkEffect.CreateEmitter(_game);
            sparkParticles.Reset();
            sparkParticles.Emitting = true;
            ParticleEmitter smokeParticles = _smokeEffect.CreateEmitter(_game);
            smokeParticles.Reset();
            smokeParticles.Emitting = true;

            // The particle effects face away along the normal of the surface the grenade stuck to;
            // on a floor or ceiling the normal is parallel to up, so forward stands in for it.
            Matrix matrix = Matrix.CreateWorld(this.WorldPosition, explodingPlane.Normal,
                Math.Abs(explodingPlane.Normal.Y) > 0.99f ? Vector3.Forward : Vector3.Up);
            spashParticles.LocalToParent = matrix;
            sparkParticles.LocalToParent = matrix;
            smokeParticles.LocalToParent = matrix;

            Parent.Children.Add(spashParticles);
            Parent.Children.Add(sparkParticles);
            Parent.Children.Add(smokeParticles);

            // The beeps are stopped before base.Explode runs.
            if (_slowBeepSoundCue != null && _slowBeepSoundCue.IsPlaying)
                _slowBeepSoundCue.Stop(AudioStopOptions.AsAuthored);
            if (_fastBeepSoundCue != null && _fastBeepSoundCue.IsPlaying)
                _fastBeepSoundCue.Stop(AudioStopOptions.AsAuthored);

            base.Explode();
        }

        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {
            if (this.Parent != null)
            {
                // The grenade sticks only while moving faster than 0.1 units/s (squared speed
                // above 0.01). Afterwards it is so slow that later collisions skip this block: 10
                // units/s becomes 0.001, whose square is 0.000001.
                if (GrenadePhysics.LocalVelocity.LengthSquared() > 0.01f)
                {
                    explodingPlane = collsionPlane;
                    // Steps back to the position held before the move that collided.
                    this.LocalPosition = _lastPosition;
                    SoundManager.Instance.PlayInstance("Hit", SoundEmitter);
                    GrenadePhysics.Reflect(collsionPlane.Normal, 1);
                    GrenadePhysics.WorldAcceleration = Vector3.Zero;
                    // With acceleration and gravity zeroed and speed cut to a ten-thousandth, the
                    // grenade stays stuck where it hit.
                    Gravity = Vector3.Zero;
                    MicroGravity = Vector3.Zero;
                    GrenadePhysics.LocalVelocity *= 0.0001f;
                }
            }
        }
    }
}
