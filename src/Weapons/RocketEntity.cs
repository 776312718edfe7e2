using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Audio;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.AvatarWarfare.Environment;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.AvatarWarfare.UI;

namespace DRARAVAN.AvatarWarfare.Weapons
{
    /// <summary>
    /// A rocket of the RPG killstreak. Every machine flies its own copy from the FireRocketMessage;
    /// only the shooter's copy tests for hits, and on a hit (or at the end of its flight) it sends
    /// a DetonateRocketMessage. That message removes the rocket and blows it up on every machine,
    /// each one working out the blast damage to its own local player, as grenades do.
    /// </summary>
    public class RocketEntity : Entity
    {
        /// <summary>
        /// Flight speed in units per second.
        /// </summary>
        private const float Speed = 50f;

        /// <summary>
        /// Players closer than this to the blast take damage, falling off linearly to nothing here.
        /// </summary>
        private const float BlastRadius = 8f;

        /// <summary>
        /// Damage at the centre of the blast (a full health bar is 1).
        /// </summary>
        private const float BlastDamage = 2f;

        private static readonly TimeSpan FlightTime = TimeSpan.FromSeconds(5);

        private static Model _rocketModel;
        private static ParticleEffect _trailEffect;
        private static ParticleEffect _flashEffect;
        private static ParticleEffect _sparkEffect;
        private static ParticleEffect _smokeEffect;

        /// <summary>
        /// The rockets in flight on this machine.
        /// </summary>
        private static readonly List<RocketEntity> _rockets = new List<RocketEntity>();

        /// <summary>
        /// The id the next rocket of each shooter gets: its rockets are numbered in firing order.
        /// </summary>
        private static readonly Dictionary<Player, int> _nextIds = new Dictionary<Player, int>();

        private readonly int _id;
        private readonly Player _shooter;
        private readonly bool _isLocal;
        private readonly Vector3 _direction;
        private Vector3 _lastPosition;
        private TimeSpan _lifeTime = FlightTime;
        private bool _detonated;
        private readonly AudioEmitter _soundEmitter = new AudioEmitter();
        private readonly SoundCue3D _trailSound;

        static RocketEntity()
        {
            AvatarWarfareGame game = AvatarWarfareGame.Instance;
            _rocketModel = game.Content.Load<Model>(@"Weapons\RPG\RPGGrenade");
            _trailEffect = game.Content.Load<ParticleEffect>(@"ParticleEffects\GrenadeTrail");
            _flashEffect = game.Content.Load<ParticleEffect>(@"ParticleEffects\GrenadeFlash");
            _sparkEffect = game.Content.Load<ParticleEffect>(@"ParticleEffects\GrenadeSpark");
            _smokeEffect = game.Content.Load<ParticleEffect>(@"ParticleEffects\NormalGrenadeSmoke");
        }

        /// <param name="position">Where the rocket starts.</param>
        /// <param name="direction">Where it flies.</param>
        /// <param name="isLocal">True on the shooter's machine, the one that decides the hit.</param>
        /// <param name="shooter">Who fired it.</param>
        public RocketEntity(Vector3 position, Vector3 direction, bool isLocal, Player shooter)
        {
            _shooter = shooter;
            _isLocal = isLocal;

            int id;
            _nextIds.TryGetValue(shooter, out id);
            _id = id;
            _nextIds[shooter] = id + 1;

            if (direction.LengthSquared() < 0.0001f)
            {
                direction = Vector3.Forward;
            }
            _direction = Vector3.Normalize(direction);

            LocalPosition = position;
            LocalRotation = MathTools.RotationBetween(Vector3.Forward, _direction);
            _lastPosition = position;

            BasicPhysics physics = new BasicPhysics(this);
            physics.WorldAcceleration = Vector3.Zero;
            Physics = physics;
            physics.WorldVelocity = _direction * Speed;

            // Only the shooter's copy takes part in the collision pass.
            Collider = isLocal;

            ModelEntity model = new ModelEntity(_rocketModel);
            model.LocalScale = new Vector3(0.65f);
            Children.Add(model);

            ParticleEmitter trail = _trailEffect.CreateEmitter(AvatarWarfareGame.Instance);
            trail.DrawPriority = (int)DrawPriorities.Effects;
            trail.EntityColor = TeamColor(shooter);
            trail.Emitting = true;
            Children.Add(trail);

            _soundEmitter.Position = position;
            _soundEmitter.Velocity = physics.WorldVelocity;
            _trailSound = SoundManager.Instance.PlayInstance("RocketTrail", _soundEmitter);

            _rockets.Add(this);
        }

        private static Color TeamColor(Player shooter)
        {
            Player local = AvatarWarfareGame.Instance.LocalPlayer;
            return local != null && shooter.Team == local.Team ? Color.Green : Color.Red;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            _soundEmitter.Position = LocalPosition;
            _soundEmitter.Velocity = ((BasicPhysics)Physics).WorldVelocity;
            _lifeTime -= gameTime.ElapsedGameTime;

            if (_lifeTime <= TimeSpan.Zero)
            {
                if (_isLocal && !_detonated)
                {
                    // Out of fuel: it blows up where it is.
                    Detonate(LocalPosition);
                }
                else if (_lifeTime <= -FlightTime)
                {
                    // The detonation never came (the shooter left): drop the rocket.
                    RemoveFromParent();
                }
            }

            base.OnUpdate(gameTime);
        }

        protected override void OnParentChanged(Entity oldParent, Entity newParent)
        {
            if (newParent == null)
            {
                _rockets.Remove(this);
                if (_trailSound != null && _trailSound.IsPlaying)
                {
                    _trailSound.Stop(AudioStopOptions.Immediate);
                }
            }
            base.OnParentChanged(oldParent, newParent);
        }

        /// <summary>
        /// Sweeps this frame's flight, from the last position to the new one, against the arena
        /// and the living players other than the shooter; the nearest hit detonates the rocket.
        /// </summary>
        public override void ResolveCollsions(List<Entity> collidees, GameTime dt)
        {
            if (_detonated)
            {
                return;
            }

            LineF3D line = new LineF3D(_lastPosition, LocalPosition);
            float? nearest = null;

            for (int i = 0; i < collidees.Count; i++)
            {
                Entity e = collidees[i];
                if (!CollidesAgainist(e))
                {
                    continue;
                }

                float? hit = null;
                if (e is World)
                {
                    hit = ((World)e).arenaCollsion.CollidesWith(line);
                }
                else if (e is Player && e != _shooter)
                {
                    Player player = (Player)e;
                    if (player.Dead)
                    {
                        continue;
                    }
                    float? enter, leave;
                    if (player.PlayerCapsule.Contains(_lastPosition))
                    {
                        hit = 0f;
                    }
                    else if (line.Intersects(player.PlayerCapsule, out enter, out leave) > 0)
                    {
                        hit = enter;
                    }
                }

                if (hit.HasValue && (!nearest.HasValue || hit.Value < nearest.Value))
                {
                    nearest = hit;
                }
            }

            if (nearest.HasValue)
            {
                // Blows up a little short of the surface, so the blast is not inside the wall
                // when its line of sight to the players is tested.
                Detonate(line.GetValue(nearest.Value) - _direction * 0.1f);
            }

            _lastPosition = LocalPosition;
        }

        /// <summary>
        /// Shooter's machine only: stops the rocket and tells every machine where it blew up.
        /// </summary>
        private void Detonate(Vector3 position)
        {
            _detonated = true;
            LocalPosition = position;
            ((BasicPhysics)Physics).WorldVelocity = Vector3.Zero;

            DetonateRocketMessage.Send((LocalNetworkGamer)_shooter.Gamer, _id, position);
        }

        /// <summary>
        /// Removes the rocket the message names and shows its explosion there; the local player,
        /// if in range and in sight of the blast, takes its damage.
        /// </summary>
        public static void HandleDetonateRocketMessage(DetonateRocketMessage message)
        {
            if (message == null || message.Sender == null)
            {
                return;
            }
            Player shooter = message.Sender.Tag as Player;

            RocketEntity rocket = FindRocket(shooter, message.RocketID, message.Position);
            if (rocket != null)
            {
                rocket.RemoveFromParent();
            }

            Explode(shooter, message.Position);
        }

        /// <summary>
        /// The shooter's rocket with that id; failing that (a machine that joined after some
        /// rockets were fired numbers them differently), the shooter's rocket nearest the blast.
        /// </summary>
        private static RocketEntity FindRocket(Player shooter, int id, Vector3 position)
        {
            RocketEntity nearest = null;
            float nearestDistance = float.MaxValue;

            for (int i = 0; i < _rockets.Count; i++)
            {
                RocketEntity rocket = _rockets[i];
                if (rocket._shooter != shooter)
                {
                    continue;
                }
                if (rocket._id == id)
                {
                    return rocket;
                }
                float distance = Vector3.DistanceSquared(rocket.LocalPosition, position);
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = rocket;
                }
            }
            return nearest;
        }

        private static void Explode(Player shooter, Vector3 position)
        {
            AvatarWarfareGame game = AvatarWarfareGame.Instance;
            if (game.GameScreen == null || game.GameScreen.mainScene == null)
            {
                return;
            }
            Scene scene = game.GameScreen.mainScene;

            AudioEmitter emitter = new AudioEmitter();
            emitter.Position = position;
            SoundManager.Instance.PlayInstance("RocketExplode", emitter);

            QuickFlash flash = new QuickFlash(new Color(1f, .9f, .6f), TimeSpan.FromSeconds(.4));
            flash.InnerRadius = 6f;
            flash.OuterRadius = 14f;
            scene.Children.Add(flash);
            flash.LocalPosition = position;

            AddEmitter(scene, _flashEffect, position);
            AddEmitter(scene, _sparkEffect, position);
            AddEmitter(scene, _smokeEffect, position);

            if (shooter != null)
            {
                ApplyBlast(game, shooter, position);
            }
        }

        private static void AddEmitter(Scene scene, ParticleEffect effect, Vector3 position)
        {
            ParticleEmitter emitter = effect.CreateEmitter(AvatarWarfareGame.Instance);
            emitter.Reset();
            emitter.Emitting = true;
            emitter.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90).Radians);
            emitter.LocalPosition = position;
            scene.Children.Add(emitter);
        }

        /// <summary>
        /// The blast's damage to the local player: the shooter hurts itself and the other team,
        /// never its teammates; arena geometry between the blast and the player's chest blocks it.
        /// It goes the way of a shot: the hit and kill count against the RPG.
        /// </summary>
        private static void ApplyBlast(AvatarWarfareGame game, Player shooter, Vector3 position)
        {
            Player local = game.LocalPlayer;
            if (local == null || local.Dead || game.GameScreen.HUD == null)
            {
                return;
            }
            if (shooter != local && shooter.Team == local.Team)
            {
                return;
            }

            LineF3D line = new LineF3D(position, local.LocalPosition + Vector3.UnitY);
            if (line.Length >= BlastRadius)
            {
                return;
            }
            if (game.GameScreen._environment.arenaCollsion.CollidesWith(line).HasValue)
            {
                return;
            }

            InGameHUD hud = game.GameScreen.HUD;
            GunClass rpg = GunClass.GetGunType(GunID.RPG);

            float damage = (1f - line.Length / BlastRadius) * BlastDamage;
            if (local.Perk == Perks.BlastShield)
            {
                damage /= 2f;
            }

            hud.HitByGun(rpg);
            // As with a bullet, the shooter scores the hit unless the shield took it.
            if (shooter != local && !local.Shielded)
            {
                AddPlayerShotPointsMessage.Send((LocalNetworkGamer)local.Gamer, shooter.Gamer, rpg, false);
            }
            if (hud.ApplyDamage(damage, shooter.Gamer.Id, position))
            {
                rpg.CausedDeath();
            }
        }
    }
}
