/*
 * Defines the thrown grenade entity and a subclass whose gravity vectors are zero. A static
 * constructor loads shared effects, models, icons and unlock ranks; Create picks a subclass by
 * type, and the protected constructor attaches a trail emitter, a scaled model and basic physics.
 * Each frame OnUpdate sets the acceleration and ticks the lifetime down, while ResolveCollsions
 * sweeps the grenade's movement against the arena and players and reports one hit to
 * OnCollisionWith. ZeroGravGrenade sends an explode message when the local shooter's fuse runs
 * out, and its Explode damages the local player, spawns effects and removes the grenade.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.Audio;
using DRARAVAN.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.AvatarWarfare.Net;
#endregion

namespace DRARAVAN.AvatarWarfare.Weapons.Grenades
{
    public class Grenade : Entity
    {
        public const string cGrenadeModelName = "Weapons\\Grenade";
        public const string cTactGrenadeModelName = "Weapons\\TactGrenade";

        private readonly BoundingBox cGrenadeAABB = new BoundingBox(new Vector3(-0.1f), new Vector3(0.1f));
        /// <summary>
        /// Explosion reach in world units; damage falls linearly from DamageAmount at the centre to
        /// zero at this distance.
        /// </summary>
        protected float MaxDamageRadius = 10f;
        protected float DamageAmount = 2f;

        /// <summary>
        /// OnUpdate reads both vectors every frame, so changing them takes effect on the next
        /// update.
        /// </summary>
        public Vector3 Gravity = new Vector3(0f, -10f, 0f);
        public Vector3 MicroGravity = new Vector3(0f, -2f, 0f);

        private const float cMinSpeedSquared = 1f;

        private static List<Grenade> _garbage = new List<Grenade>();

        public GrenadeTypes GrenadeType;

        protected AvatarWarfareGame _game;
        protected bool _noCollideFrame;
        protected Vector3 _lastPosition;
        /// <summary>
        /// True until SetInitalPosition or the first ResolveCollsions pass; while set, the sweep
        /// starts beside the shooter and players cannot be hit.
        /// </summary>
        protected bool _firstUpdate = true;

        public AudioEmitter SoundEmitter = new AudioEmitter();

        protected static ParticleEffect _trailEffect;
        protected static ParticleEffect _spashEffect;
        protected static ParticleEffect _sparkEffect;
        protected static ParticleEffect _smokeEffect;
        protected static ParticleEffect _smokeGrenadeEffect;

        protected static Model _grenadeModel;
        protected static Model _tactGrenadeModel;
        public static Sprite[] Sprites = new Sprite[(int)GrenadeTypes.Count];
        public static RankLevels[] UnlockRanks = new RankLevels[(int)GrenadeTypes.Count];
        public Player _shooter;

        protected ParticleEmitter _trailEmmiter;
        protected PointLight _light = new PointLight();

        protected SoundCue3D _trailCue;

        protected ModelEntity _grenadeEntity;
        protected ModelEntity _tactGrenadeEntity;

        public bool InHand;
        /// <summary>
        /// Counts down from TotalLifeTime by elapsed game time and may go negative; ZeroGravGrenade
        /// compares it with zero to explode and with minus TotalLifeTime to remove the grenade.
        /// </summary>
        protected TimeSpan _lifeTime;
        protected virtual TimeSpan TotalLifeTime 
        { 
            get { return TimeSpan.FromSeconds(5); } 
        }

        public int ID;

        protected bool detonated = false;
        protected string explosionSound = "grenadeBlast";

        protected Plane explodingPlane;
        protected virtual string TrailSound
        {
            get { return null; }
        }

        /// <summary>
        /// Shortens the remaining fuse by the time the grenade was held, never below one second; a
        /// 5 s fuse cooked for 4.5 s is left at 1 s, not 0.5 s.
        /// </summary>
        public void UpdateCookTime(TimeSpan cookTime)
        {
            _lifeTime -= cookTime;

            if (_lifeTime < TimeSpan.FromSeconds(1))
                _lifeTime = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Casts Physics, so it relies on the shooter constructor having assigned a BasicPhysics.
        /// </summary>
        public BasicPhysics GrenadePhysics
        {
            get { return (BasicPhysics)Physics; }
        }

        /// <summary>
        /// Runs on first use of the type and reads AvatarWarfareGame.Instance, its content manager
        /// and its icon sprite table, so these must be ready before any grenade is touched.
        /// </summary>
        static Grenade()
        {
            // grenade particles
            _trailEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>("ParticleEffects\\GrenadeTrail");
            _spashEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>("ParticleEffects\\GrenadeFlash");
            _sparkEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>("ParticleEffects\\GrenadeSpark");
            _smokeEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>("ParticleEffects\\NormalGrenadeSmoke");
            _smokeGrenadeEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>("ParticleEffects\\SmokeGernade");

            _grenadeModel = AvatarWarfareGame.Instance.Content.Load<Model>(cGrenadeModelName);
            _tactGrenadeModel = AvatarWarfareGame.Instance.Content.Load<Model>(cTactGrenadeModelName);

            // grenade icons
            Sprites[(int)GrenadeTypes.Concussion] = AvatarWarfareGame.Instance._dxtIconSprites["ConcussionGrenades"];
            Sprites[(int)GrenadeTypes.Flash] = AvatarWarfareGame.Instance._dxtIconSprites["FlashGrenades"];
            Sprites[(int)GrenadeTypes.Normal] = AvatarWarfareGame.Instance._dxtIconSprites["NormalGrenades"];
            Sprites[(int)GrenadeTypes.Smoke] = AvatarWarfareGame.Instance._dxtIconSprites["SmokeGrenades"];
            Sprites[(int)GrenadeTypes.Spawn] = AvatarWarfareGame.Instance._dxtIconSprites["SpawnPointGrenades"];
            Sprites[(int)GrenadeTypes.Sticky] = AvatarWarfareGame.Instance._dxtIconSprites["StickyGrenades"];
            Sprites[(int)GrenadeTypes.ECM] = AvatarWarfareGame.Instance._dxtIconSprites["ECMGrenades"];

            UnlockRanks[(int)GrenadeTypes.Concussion] = RankLevels.SergeantMajor;
            UnlockRanks[(int)GrenadeTypes.ECM] = RankLevels.BrigadierGeneral;
            UnlockRanks[(int)GrenadeTypes.Flash] = RankLevels.Private;
            UnlockRanks[(int)GrenadeTypes.Normal] = RankLevels.Private;
            UnlockRanks[(int)GrenadeTypes.Smoke] = RankLevels.FirstLieutenant;
            UnlockRanks[(int)GrenadeTypes.Spawn] = RankLevels.Captain;
            UnlockRanks[(int)GrenadeTypes.Sticky] = RankLevels.MasterSergeant2;
        }

        public Grenade()
        {
        }

        protected override void OnParentChanged(Entity oldParent, Entity newParent)
        {
            if (newParent == null)
            {
                if (_trailCue != null && _trailCue.IsPlaying)
                    _trailCue.Stop(AudioStopOptions.AsAuthored);
            }

            base.OnParentChanged(oldParent, newParent);
        }

        /// <summary>
        /// Builds a two-line label: the unlock rank as its enum position plus one, so the first
        /// rank reads 1, then a dash and the rank's name.
        /// </summary>
        public static string GrenadeUnlockString(GrenadeTypes grenade)
        {
            var sb = new System.Text.StringBuilder();
            sb.Length = 0;
            sb.Append("Unlock At: \n");
            sb.Concat((int)UnlockRanks[(int)grenade] + 1);
            sb.Append(" - ");
            sb.Append(RankManager.RankString(UnlockRanks[(int)grenade]));

            return sb.ToString();
        }

        /// <summary>
        /// Returns an empty string for GrenadeTypes.Count or any value not listed.
        /// </summary>
        public static string GrenadeName(GrenadeTypes grenade)
        {
            switch (grenade)
            {
                case GrenadeTypes.Concussion: return "Concussion";
                case GrenadeTypes.ECM: return "ECM";
                case GrenadeTypes.Flash: return "Flash";
                case GrenadeTypes.Smoke: return "Smoke";
                case GrenadeTypes.Spawn: return "Spawn Point";
                case GrenadeTypes.Normal: return "Normal";
                case GrenadeTypes.Sticky: return "Sticky";
            }

            return "";
        }

        /// <summary>
        /// Acceleration is reassigned every frame, so physics follows the micro-gravity timer and
        /// the current Gravity fields.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            if (AvatarWarfareGame.Instance.GameScreen.MicroGravTimer.Expired)
            {
                GrenadePhysics.WorldAcceleration = Gravity;
            }
            else
            {
                GrenadePhysics.WorldAcceleration = MicroGravity;
            }

            SoundEmitter.Velocity = GrenadePhysics.WorldVelocity;
            SoundEmitter.Position = LocalPosition;

            _lifeTime -= gameTime.ElapsedGameTime;

            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// Marks the grenade detonated so the lifetime check sends only once, then broadcasts an
        /// explode state with position and velocity; the cast means the shooter's gamer must be
        /// local.
        /// </summary>
        public void SendExplodeMessage()
        {
            detonated = true;

            GrenadeStateMessage.Send((LocalNetworkGamer)_shooter.Gamer, ID, LocalPosition, GrenadePhysics.LocalVelocity, GrenadeState.Explode, GrenadeType, TimeSpan.Zero);
        }

        /// <summary>
        /// Does nothing when the grenade is not in a scene. The flash is added to the same parent
        /// at the same local position before the grenade removes itself, and detonated is cleared
        /// afterwards.
        /// </summary>
        public virtual void Explode()
        {
            if (Parent == null)
                return;

            if (_trailCue != null && _trailCue.IsPlaying)
                _trailCue.Stop(AudioStopOptions.Immediate);

            SoundManager.Instance.PlayInstance(explosionSound, SoundEmitter);

            var flash = new QuickFlash(new Color(1f, .95f, .7f), TimeSpan.FromSeconds(.3));
            flash.InnerRadius = 6f;
            flash.OuterRadius = 12f;
            Parent.Children.Add(flash);
            flash.LocalPosition = LocalPosition;
            
            RemoveFromParent();

            detonated = false;
        }

        /// <summary>
        /// Unknown values, including Count, fall back to a normal grenade.
        /// </summary>
        public static Grenade Create(Player shooter, GrenadeTypes grenadeType)
        {
            switch (grenadeType)
            {
                case GrenadeTypes.Concussion: return new ConcussionGrenade(shooter);
                case GrenadeTypes.ECM: return new ECMGrenade(shooter);
                case GrenadeTypes.Flash: return new FlashGrenade(shooter);
                case GrenadeTypes.Normal: return new NormalGrenade(shooter);
                case GrenadeTypes.Smoke: return new SmokeGrenade(shooter);
                case GrenadeTypes.Spawn: return new SpawnPointGrenade(shooter);
                case GrenadeTypes.Sticky: return new StickyGrenade(shooter);
                default: return new NormalGrenade(shooter);
            }
        }

        /// <summary>
        /// Seeds the previous position so the first sweep runs from here instead of from beside the
        /// shooter, and passes the same position to the trail emitter.
        /// </summary>
        public void SetInitalPosition(Vector3 position)
        {
            _lastPosition = position;
            _firstUpdate = false;

            if (_trailEmmiter != null)
            {
                _trailEmmiter.SetInitalPosition(position);
            }
        }

        /// <summary>
        /// TotalLifeTime and TrailSound are virtual and read here, before a subclass constructor
        /// body runs, so overrides must not depend on subclass state.
        /// </summary>
        protected Grenade(Player shooter)
        {
            _game = AvatarWarfareGame.Instance;
            _lifeTime = TotalLifeTime;

            // begin playing trail sound
            if (TrailSound != null && InHand == false)
            {
                _trailCue = SoundManager.Instance.PlayInstance(TrailSound, SoundEmitter);
            }

            // Trails are green for the local player's team and red for any other team.
            Color color = shooter.Team == _game.LocalPlayer.Team ? Color.Green : Color.Red;
            _shooter = shooter;

            // create trail effect
            _trailEmmiter = CreateTrailEffect(color);

            if (_trailEmmiter != null)
            {
                Children.Add(_trailEmmiter);
            }

            // Normal and sticky grenades use the round model scaled to a 0.05 bounding-sphere
            // radius; other types use the tactical model scaled to 0.1. A model whose sphere
            // radius is 2 gets scale 0.025, and its -0.02 offset becomes -0.0005.
            if (this is NormalGrenade || this is StickyGrenade)
            {
                _grenadeEntity = new ModelEntity(_grenadeModel);
                var bs = _grenadeEntity.GetLocalBoundingSphere();

                float scale = 0.05f / bs.Radius;

                _grenadeEntity.LocalPosition = new Vector3(0, -0.02f, 0) * scale;
                _grenadeEntity.LocalScale = new Vector3(scale);

                Children.Add(_grenadeEntity);
            }
            else
            {
                _tactGrenadeEntity = new ModelEntity(_tactGrenadeModel);
                var bs = _tactGrenadeEntity.GetLocalBoundingSphere();

                float scale = 0.1f / bs.Radius;

                _tactGrenadeEntity.LocalPosition = new Vector3(0, -0.02f, 0) * scale;
                _tactGrenadeEntity.LocalScale = new Vector3(scale);

                Children.Add(_tactGrenadeEntity);
            }

            Collider = true;
            BasicPhysics phys = new BasicPhysics(this);
            phys.WorldAcceleration = Gravity;
            Physics = phys;
        }

        protected virtual ParticleEmitter CreateTrailEffect(Color color)
        {
            var emitter = _trailEffect.CreateEmitter(AvatarWarfareGame.Instance);
            emitter.DrawPriority = (int)DrawPriorities.Effects;
            emitter.EntityColor = color;

            emitter.Emitting = true;

            return emitter;
        }

        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {
            base.OnCollisionWith(e, collsionPlane);
        }

        /// <summary>
        /// Turns a 2D line into a vertical plane: 2D X and Y map to world X and Z at height zero,
        /// and the third point lies one unit above the end.
        /// </summary>
        public static Plane FromLine(DRARAVAN.Drawing.Drawing2D.LineF2D line)
        {
            return new Plane(new Vector3(line.Start.X, 0, line.Start.Y),
                new Vector3(line.End.X, 0, line.End.Y),
                new Vector3(line.End.X, 1, line.End.Y));
        }

        private List<DRARAVAN.Drawing.Drawing2D.Polygon2D.IntersectionData> intersections = new List<DRARAVAN.Drawing.Drawing2D.Polygon2D.IntersectionData>();
        private List<DRARAVAN.Drawing.Drawing2D.Polygon2D> colPolys = new List<DRARAVAN.Drawing.Drawing2D.Polygon2D>();

        /// <summary>
        /// Sweeps the segment moved this frame against each collidee. For the arena the grenade
        /// snaps to the hit point and takes the triangle's plane; for a player other than the
        /// shooter a capsule is tested. Later hits overwrite earlier ones, and since LocalPosition
        /// moves to each hit, later segments end there.
        /// </summary>
        public override void ResolveCollsions(List<Entity> collidees, GameTime dt)
        {
            if (_noCollideFrame)
            {
                _noCollideFrame = false;
            }

            var velocity = GrenadePhysics.LocalVelocity;

            Entity hitEntity = null;
            Plane p = new Plane();

            for (int i = 0; i < collidees.Count; i++)
            {
                var e = collidees[i];

                if (CollidesAgainist(e))
                {
                    LineF3D line;

                    if (_firstUpdate)
                    {
                        // With no previous position, the segment starts at the shooter's
                        // horizontal position at the grenade's current height.
                        line = new LineF3D(new Vector3(_shooter.LocalPosition.X, LocalPosition.Y, _shooter.LocalPosition.Z), LocalPosition);
                    }
                    else
                        line = new LineF3D(_lastPosition, LocalPosition);

                    if (e is DRARAVAN.AvatarWarfare.Environment.World)
                    {
                        var w = (DRARAVAN.AvatarWarfare.Environment.World)e;

                        Triangle3D t;
                        var dist = w.arenaCollsion.CollidesWith(line, out t);

                        colPolys.Clear();

                        if (dist != null)
                        {
                            LocalPosition = line.GetValue(dist.Value);
                            p = t.GetPlane();
                            hitEntity = e;
                        }
                    }
                    else if (e is Player)
                    {
                        if (e != _shooter && _firstUpdate == false)
                        {
                            var player = (Player)e;

                            // The axis runs from 0.25 above the feet to 0.25 below the avatar's
                            // height; with radius 0.25 the caps reach the feet and the top of the
                            // head.
                            var capsule = new Capsule(new LineF3D(
                                e.LocalPosition + new Vector3(0f, .25f, 0),
                                e.LocalPosition + new Vector3(0, player.Avatar.AvatarHeight - .25f, 0)
                                ), .25f);

                            // A grenade whose previous position is already inside this player's
                            // capsule is not made to hit them.
                            if (!capsule.Contains(_lastPosition))
                            {
                                float? dist, dist2;

                                var count = line.Intersects(capsule, out dist, out dist2);
                                if (count > 0)
                                {
                                    var amount = dist.Value;

                                    // An intersection at the segment start is not counted as a hit
                                    // and resets the plane.
                                    if (amount == 0)
                                        p = new Plane();
                                    else
                                    {
                                        hitEntity = e;
                                        LocalPosition = line.GetValue(amount);

                                        var playerCenter = new Vector3(e.LocalPosition.X, 0, e.LocalPosition.Z);
                                        var hitPoint = new Vector3(LocalPosition.X, 0, LocalPosition.Z);

                                        // Rotating the horizontal offset 90 degrees gives a
                                        // tangent, so the plane through the hit point, a point
                                        // above it and the tangent is vertical with a radial
                                        // normal. For a player at the origin hit at (0.25, y, 0),
                                        // the tangent is (0, 0, -0.25) and the plane is x = 0.25.
                                        var dif = playerCenter - hitPoint;
                                        dif = new Vector3(-dif.Z, 0, dif.X);

                                        p = new Plane(
                                            LocalPosition,
                                            new Vector3(LocalPosition.X, 1000, LocalPosition.Z),
                                            LocalPosition + dif);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only one collision is reported per frame, for the last collidee hit.
            if (hitEntity != null)
                OnCollisionWith(hitEntity, p);

            _lastPosition = LocalPosition;
            _firstUpdate = false;

            var localVel = GrenadePhysics.LocalVelocity;

        }
    }

    /// <summary>
    /// Both gravity vectors are zeroed after the base constructor built physics, so OnUpdate
    /// applies zero acceleration every frame.
    /// </summary>
    public class ZeroGravGrenade : Grenade
    {
        public ZeroGravGrenade(Player shooter)
            : base(shooter)
        {
            Gravity = Vector3.Zero;
            MicroGravity = Vector3.Zero;
        }

        protected override TimeSpan TotalLifeTime
        {
            get { return TimeSpan.FromSeconds(5); }
        }

        /// <summary>
        /// Only thrown grenades tick. The local shooter's grenade sends one explode message once
        /// the fuse reaches zero; any grenade still present at minus TotalLifeTime, 5 s later by
        /// default, is removed without exploding.
        /// </summary>
        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            if (InHand == false)
            {
                if ((_lifeTime <= TimeSpan.Zero) && (_shooter == AvatarWarfareGame.Instance.LocalPlayer) && (detonated == false))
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

        public override void Explode()
        {
            if (Parent == null)
                return;

            LocalRotation = Quaternion.Identity;

            // Only the local player is damaged, when alive and either the thrower or on another
            // team, so teammates are spared but the thrower is not.
            if (!_game.LocalPlayer.Dead)
            {
                if (_shooter == _game.LocalPlayer || _shooter.Team != _game.LocalPlayer.Team)
                {
                    // Distance is measured to one unit above the local player's position, and any
                    // arena geometry on that segment blocks the damage.
                    var line = new LineF3D(LocalPosition, AvatarWarfareGame.Instance.LocalPlayer.LocalPosition + new Vector3(0, 1, 0));

                    if (line.Length < MaxDamageRadius)
                    {
                        var dist = AvatarWarfareGame.Instance.GameScreen._environment.arenaCollsion.CollidesWith(line);

                        if (dist == null)
                        {
                            AvatarWarfareGame.Instance.GameScreen.HUD.HitByGrenade();

                            float ourDamage = DamageAmount;

                            if (AvatarWarfareGame.Instance.LocalPlayer.Perk == Perks.BlastShield)
                                ourDamage *= 1 / 2f;

                            // At 4 units with the defaults, (1 - 4/10) * 2 = 1.2, halved to 0.6
                            // with BlastShield.
                            var damage = (1 - (line.Length / MaxDamageRadius)) * ourDamage;

                            if (AvatarWarfareGame.Instance.GameScreen.HUD.ApplyDamage(damage, _shooter.Gamer.Id, LocalPosition))
                                AvatarWarfareGame.Instance.PlayerStats.GrenadeDeaths++;
                        }
                    }
                }
            }

            // Each effect gets a new emitter, reset, turned a quarter turn about the left axis and
            // placed at the grenade's world position under its parent.
            var spashEmitter = _spashEffect.CreateEmitter(AvatarWarfareGame.Instance);
            spashEmitter.Reset();
            spashEmitter.Emitting = true;
            spashEmitter.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90).Radians);

            var sparkEmitter = _sparkEffect.CreateEmitter(AvatarWarfareGame.Instance);
            sparkEmitter.Reset();
            sparkEmitter.Emitting = true;
            sparkEmitter.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90).Radians);

            var smokeEmitter = _smokeEffect.CreateEmitter(AvatarWarfareGame.Instance);
            smokeEmitter.Reset();
            smokeEmitter.Emitting = true;
            smokeEmitter.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Left, Angle.FromDegrees(90).Radians);

            var spash_direction = Vector3.Reflect(GrenadePhysics.WorldVelocity, explodingPlane.Normal);
            spash_direction.Normalize();

            spashEmitter.LocalPosition = WorldPosition;
            sparkEmitter.LocalPosition = WorldPosition;
            smokeEmitter.LocalPosition = WorldPosition;

            Parent.Children.Add(spashEmitter);
            Parent.Children.Add(sparkEmitter);
            Parent.Children.Add(smokeEmitter);
            
            // Called last: the base sound, flash and removal run after the effects have been added
            // to the parent.
            base.Explode();
        }

        /// <summary>
        /// Stores the plane for Explode, bounces the velocity off its normal with a factor of 0.5
        /// and steps back to the last position so the grenade leaves the surface.
        /// </summary>
        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {
            if (Parent != null)
            {
                explodingPlane = collsionPlane;
                GrenadePhysics.Reflect(collsionPlane.Normal, 0.5f);

                LocalPosition = _lastPosition;

                _noCollideFrame = true;

                // Above a squared speed of 0.5 (about 0.71 units per second) a hit sound plays;
                // slower, it stops and zeroes both gravity vectors so OnUpdate keeps it at rest.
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
