/*
 * Runs a pooled projectile that carries an additive tracer model as a child. Create reuses a
 * pooled bullet that has no Parent, or else makes a new one, and resets all per-shot state. Each
 * frame, ResolveCollsions casts a segment from the last position to the current one against arena
 * triangles, player capsules and a water plane, and moves the bullet to the hit it keeps. It then
 * hands that hit to OnCollisionWith. OnCollisionWith spawns impact effects, reports enemy hits
 * from a local shooter, and either ricochets while bounces remain or stops and detaches the
 * bullet. OnUpdate also detaches the bullet after three seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARAVAN.Audio;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Audio;
using DRARAVAN.Drawing.Collision;
using DRARAVAN.Drawing.Drawing2D;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.AvatarWarfare.Environment;

namespace DRARAVAN.AvatarWarfare.Weapons
{
    public class Bullet : Entity
    {
        /// <summary>
        /// This pool holds every bullet ever created and never shrinks; a bullet is free for reuse
        /// whenever its Parent is null.
        /// </summary>
        private static List<Bullet> _garbage = new List<Bullet>();
        /// <summary>
        /// While this is true, the first collision segment starts from the shooter's x/z instead of
        /// _lastPosition.
        /// </summary>
        private bool _firstUpdate = true;
        public AudioEmitter Emitter = new AudioEmitter();
        private bool _hitWater;

        private static ParticleEffect _spashEffect;
        private static ParticleEffect _sparkEffect;
        private static ParticleEffect _smokeEffect;
        private static ParticleEffect WaterSplashEffect;
        private static Model _tracerModel;

        public BasicPhysics BulletPhysics { get { return (BasicPhysics)Physics; } }

        private bool _headshot = false;
        private bool _noCollideFrame = false;
        /// <summary>
        /// This is the remaining time before OnUpdate detaches the bullet, reset to TotalLifeTime
        /// by Create.
        /// </summary>
        private TimeSpan _lifeTime = TotalLifeTime;
        private Vector3 _lastPosition = Vector3.Zero;
        private Player _shooter;
        private Color _color;
        public int Bounces;
        private bool ReflectedShot = false;

        private static readonly TimeSpan TotalLifeTime = TimeSpan.FromSeconds(3);
        private List<Polygon2D.IntersectionData> intersections = new List<Polygon2D.IntersectionData>();
        private List<Polygon2D> colPolys = new List<Polygon2D>();

        /// <summary>
        /// Content is loaded through AvatarWarfareGame.Instance on first use of the class, so
        /// Instance and its Content must already exist before any bullet is touched.
        /// </summary>
        static Bullet()
        {
            _tracerModel = (AvatarWarfareGame.Instance.Content.Load<Model>("Weapons\\Tracer_Bolt"));
            _smokeEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>("ParticleEffects\\ShotSmoke");
            _sparkEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>("ParticleEffects\\Spark");
            _spashEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>("ParticleEffects\\Flash");
            WaterSplashEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>("ParticleEffects\\WaterSplash");
        }

        private ModelEntity _tracer;

        private GunClass GunFiredFrom;

        public Bullet()
        {
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // The remaining life drops by each frame's elapsed time, and once it reaches zero the
            // bullet leaves its parent and becomes reusable.
            _lifeTime -= gameTime.ElapsedGameTime;

            if (_lifeTime <= TimeSpan.Zero)
            {
                RemoveFromParent();
            }
            base.OnUpdate(gameTime);
        }

        public static Bullet Create(Player shooter, int bounces, bool pointLightVisible)
        {
            // Bullets from the local player's team are green and all others are red, as seen from
            // this machine.
            Color color = shooter.Team == AvatarWarfareGame.Instance.LocalPlayer.Team ? Color.Green : Color.Red;
            Bullet bullet = null;
            // This is a linear scan for the first detached bullet.
            for (int i = 0; i < _garbage.Count; i++)
            {
                if (_garbage[i].Parent == null)
                {
                    bullet = _garbage[i];
                    break;
                }
            }
            if (bullet == null)
            {
                // A new bullet is pooled while still detached, so the caller must attach it before
                // the next Create; otherwise that call returns the same instance.
                bullet = new Bullet(shooter);
                _garbage.Add(bullet);
            }

            // A pooled instance keeps the previous shot's state, so every per-shot field is reset
            // here.
            bullet._hitWater = false;
            bullet._lifeTime = TotalLifeTime;
            bullet.Bounces = 0;
            bullet._color = color;
            bullet._shooter = shooter;
            bullet._tracer.EntityColor = color;
            bullet.Bounces = bounces;
            bullet.ReflectedShot = false;
            bullet._firstUpdate = true;
            bullet._noCollideFrame = false;
            // The gun is captured at fire time, so a later weapon switch does not change the gun
            // reported in a hit message.
            bullet.GunFiredFrom = shooter.CurrentGun;
            return bullet;
        }

        /// <summary>
        /// Seeding _lastPosition and clearing _firstUpdate makes the first collision segment start
        /// at this position instead of at the shooter.
        /// </summary>
        public void SetInitalPosition(Vector3 position)
        {
            LocalPosition = _lastPosition = position;
            _firstUpdate = false;
        }

        /// <summary>
        /// Builds the tracer child, stretched 4x along z and offset 12 units back, drawn additively
        /// with depth read only and no culling, and gives the bullet collision and BasicPhysics.
        /// </summary>
        private Bullet(Player shooter)
        {
            _tracer = new ModelEntity(_tracerModel);
            _tracer.DrawPriority = (int)DrawPriorities.Tracers;
            _tracer.BlendState = BlendState.Additive;
            _tracer.DepthStencilState = DepthStencilState.DepthRead;
            _tracer.RasterizerState = RasterizerState.CullNone;
            _tracer.LocalScale = new Vector3(1.5f, 1.5f, 4f);
            _tracer.LocalPosition = new Vector3(0, 0, -12);

            Children.Add(_tracer);
            _shooter = shooter;
            Collider = true;
            Physics = new BasicPhysics(this);
        }
        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {
            // A bullet that has already been detached ignores any further collision.
            if (Parent != null)
            {
                bool addDecals = false;
                if (e is Player && e != _shooter)
                {
                    Player p = (Player)e;
                    // The hit message is sent only when the shooter is local and the target is a
                    // living enemy, so the hit is reported by the machine that owns the shooter.
                    if (!p.Dead && _shooter.Gamer.IsLocal && p.Team != _shooter.Team)
                    {
                        AvatarWarfareGame.Instance.GameScreen.HUD.drawHitIndicator = true;
                        PlayerHitMessage.Send((LocalNetworkGamer)_shooter.Gamer, p.Gamer, GunFiredFrom, _headshot, ReflectedShot);

                    }
                }

              


                // If the segment crossed water this frame, the flash, spark and smoke are skipped
                // because ResolveCollsions already spawned a splash.
                if (!_hitWater)
                {
                    ParticleEmitter flash = _spashEffect.CreateEmitter(AvatarWarfareGame.Instance);
                    flash.Reset();
                    flash.Emitting = true;

                    ParticleEmitter spark = _sparkEffect.CreateEmitter(AvatarWarfareGame.Instance);
                    spark.Reset();
                    spark.Emitting = true;

                    ParticleEmitter smoke = _smokeEffect.CreateEmitter(AvatarWarfareGame.Instance);
                    smoke.Reset();
                    smoke.Emitting = true;
                    // The effects are oriented along the negated reflected direction through
                    // CreateWorld's forward argument.
                    Vector3 reflectedVector = Vector3.Reflect(BulletPhysics.WorldVelocity, collsionPlane.Normal);
                    reflectedVector.Normalize();
                    Matrix worldMat = Matrix.CreateWorld(WorldPosition, -reflectedVector, Vector3.Up);
                    flash.LocalToParent = worldMat;
                    spark.LocalToParent = worldMat;
                    smoke.LocalToParent = worldMat;
                    Parent.Children.Add(flash);
                    Parent.Children.Add(spark);
                    Parent.Children.Add(smoke);
                    Emitter.Velocity = new Vector3(0, 0, 0);
                    Emitter.Position = LocalPosition;
                    Emitter.Up = new Vector3(0, 1, 0);
                    Emitter.Forward = new Vector3(0, 0, 1);
                }
                // Each ricochet uses up one bounce, and ReflectedShot marks any later player hit
                // as reflected.
                if (Bounces > 0)
                {
                    Bounces--;
                    addDecals = true;
                    ReflectedShot = true;
                }

                if (addDecals)
                {
                    // The bullet steps back to the previous position before reflecting, so the
                    // next segment starts off the surface, and its rotation is turned to face the
                    // new velocity.
                    LocalPosition = _lastPosition;
                    BulletPhysics.Reflect(collsionPlane.Normal, 1);
                    LocalRotation = MathTools.RotationBetween(Vector3.Forward, BulletPhysics.WorldVelocity);
                    _noCollideFrame = true;
                    SoundManager.Instance.PlayInstance("Ricochet", Emitter);
                }
                else
                {
                    BulletPhysics.WorldVelocity = new Vector3(0, 0, 0);
                    // The squared distance of 100 means the splat plays only within 10 units of
                    // the local player, and only for other players' bullets.
                    if (Vector3.DistanceSquared(AvatarWarfareGame.Instance.LocalPlayer.LocalPosition, LocalPosition) < 100 && _shooter != AvatarWarfareGame.Instance.LocalPlayer)
                    {
                        SoundManager.Instance.PlayInstance("Splat", Emitter);
                    }
                    RemoveFromParent();
                }
            }
            base.OnCollisionWith(e, collsionPlane);
        }

        /// <summary>
        /// Builds a vertical plane from a 2D line by taking its X/Y as world x/z: two points at y 0
        /// and one directly above the end at y 1.
        /// </summary>
        public static Plane FromLine(LineF2D line)
        {
            return new Plane(new Vector3(line.Start.X, 0, line.Start.Y),new Vector3(line.End.X, 0, line.End.Y),new Vector3(line.End.X, 1, line.End.Y) );
        }

        public override void ResolveCollsions(List<Entity> collidees, GameTime dt)
        {
            if (_noCollideFrame)
            {
                _noCollideFrame = false;
            }

            LineF3D shootLine;
            if (_firstUpdate)
            {
                // On the first update the segment runs from the shooter's x/z, at the bullet's
                // height, to the current position, so it covers the gap up to the spawn point.
                shootLine = new LineF3D(new Vector3(_shooter.LocalPosition.X, LocalPosition.Y, _shooter.LocalPosition.Z), LocalPosition);
            }
            else
                shootLine = new LineF3D(_lastPosition, LocalPosition);


            // An XNA Plane satisfies Normal·p + D = 0, so an up normal with D 1.5 is the
            // horizontal plane y = -1.5.
            Plane waterPlane = new Plane(Vector3.Up,1.5f);
            float? waterCol = shootLine.Intersects(waterPlane);

            Entity e = null;
            Plane p = new Plane();
            for (int i = 0; i < collidees.Count; i++)
            {
                Entity c = collidees[i];
                if (CollidesAgainist(c))
                {
                    if (c is World)
                    {
                        World arena = (World)c;

                        Triangle3D triCol;
                        float? dist = arena.arenaCollsion.CollidesWith(shootLine, out triCol);
                        colPolys.Clear();
                        if (dist.HasValue)
                        {
                                // A water crossing beyond the solid hit is dropped, because the
                                // bullet stops before it reaches the water.
                                if (waterCol.HasValue && waterCol.Value >dist.Value)
                                {
                                    waterCol = null;
                                }

                                // The bullet moves to the hit and the segment is cut short there,
                                // so a later candidate counts only if it lies within the shortened
                                // segment.
                                LocalPosition = shootLine.GetValue(dist.Value);
                                shootLine = new LineF3D(shootLine.GetValue(0), LocalPosition);
                                p = triCol.GetPlane();
                                e = c;
                        }
                        
                    }
                    else if (c is Player && c != _shooter && !_firstUpdate)
                    {
                        Player player = (Player)c;

                        // The body capsule runs from 0.25 above the feet to 0.25 below the
                        // avatar's height with a radius of 0.25. The head sphere sits at the top
                        // end, so it reaches the avatar's full height.
                        LineF3D line = new LineF3D(c.LocalPosition + new Vector3(0, 0.25f, 0), c.LocalPosition + new Vector3(0, player.Avatar.AvatarHeight - 0.25f, 0));
                        Capsule cap = new Capsule(line, 0.25f);
                        BoundingSphere head = new BoundingSphere(cap.Segment.End, 0.25f);
                        float? col, col2;
                        // A segment that starts inside the capsule is ignored, and col is the
                        // first intersection along the segment.
                        if (!cap.Contains(_lastPosition) && shootLine.Intersects(cap,out col, out col2) > 0)
                        {
                            float dist = col.Value ;
                            // A hit at distance zero, right at the segment start, is treated as no
                            // hit, and the next collidee is checked.
                            if (dist == 0)
                            {
                                p = new Plane();
                                continue;
                            }
                            if (waterCol.HasValue && waterCol.Value > dist)
                            {
                                waterCol = null;
                            }

                            // The flag is set again on every player hit, so it reflects only the
                            // most recent player struck.
                            if (shootLine.Intersects(head))
                            {
                                _headshot = true;
                            }
                            else
                            {
                                _headshot = false;
                            }
                            e = c;
                            LocalPosition = shootLine.GetValue(dist);
                            shootLine = new LineF3D(shootLine.GetValue(0), LocalPosition);
                            Vector3 playerCenter = new Vector3(c.LocalPosition.X, 0, c.LocalPosition.Z);
                            Vector3 hitPoint = new Vector3(LocalPosition.X, 0, LocalPosition.Z);
                            Vector3 forward = playerCenter - hitPoint;
                            // (-z, 0, x) turns the hit-to-centre direction by 90 degrees in x/z.
                            // For a centre at the origin and a hit at x 1, it gives (0, 0, -1), so
                            // the plane is vertical with a radial normal, tangent to the capsule.
                            forward = new Vector3(-forward.Z, 0, forward.X);
                            p = new Plane(LocalPosition, new Vector3(LocalPosition.X, 1000, LocalPosition.Z), LocalPosition + forward);
                        }
                    }

                }
            }
           
            if (waterCol.HasValue)
            {
                Vector3 splashPosition = shootLine.GetValue(waterCol.Value);
                // Setting this makes OnCollisionWith skip its impact flash, spark and smoke for
                // this frame's hit.
                _hitWater = true;
                ParticleEmitter waterSplash = WaterSplashEffect.CreateEmitter(AvatarWarfareGame.Instance);
                waterSplash.Reset();
                waterSplash.Emitting = true;
                waterSplash.LocalPosition = splashPosition;
                waterSplash.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.UnitX, Angle.FromDegrees(-90).Radians);
                Scene.Children.Add(waterSplash);

                ParticleEmitter spark = _spashEffect.CreateEmitter(AvatarWarfareGame.Instance);
                spark.Reset();
                spark.Emitting = true;
                spark.LocalPosition = waterSplash.LocalPosition;
                spark.LocalRotation = waterSplash.LocalRotation;
                Scene.Children.Add(spark);
                SoundManager.Instance.PlayInstance("Splash", Emitter);
                waterSplash.DrawPriority = (int)DrawPriorities.Effects;
            }
                // The nearest hit, the last to set e, is reported with its plane.
                if (e != null)
                    OnCollisionWith(e, p);
                // After a ricochet, OnCollisionWith has already reset LocalPosition to
                // _lastPosition, so the next segment starts from that stepped-back point.
                _lastPosition = LocalPosition;
            _firstUpdate = false;
        }
    }
}
