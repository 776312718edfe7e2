/*
 * A pooled, short-lived projectile for the attract-mode scene. It is an entity with BasicPhysics
 * and an additive tracer model as its child, and it detaches itself after half a second or when it
 * strikes the arena. Create hands out any pooled bullet that has no parent, or builds and pools a
 * new one, then resets its per-shot state. Each frame, OnUpdate counts down the lifetime while
 * ResolveCollsions sweeps the segment travelled against the World's arena mesh. A hit snaps the
 * bullet to the contact point, and OnCollisionWith spawns flash, spark and smoke emitters in the
 * parent. The model and effects are static and shared by every bullet.
 */
using System;
using System.Collections.Generic;
using DRARAVAN.Drawing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.AvatarWarfare.Lighting;
using DRARAVAN.AvatarWarfare.Environment;
using Microsoft.Xna.Framework.Content;
using DRARAVAN.Drawing.Drawing2D;

namespace DRARAVAN.AvatarWarfare.AttractMode
{
    public class AttractBullet : Entity
    {
        /// <summary>
        /// Every bullet ever built; one counts as free once it has no parent, and the list never
        /// shrinks.
        /// </summary>
        static List<AttractBullet> _garbage = new List<AttractBullet>();
        static ParticleEffect _spashEffect;
        static ParticleEffect _sparkEffect;
        static ParticleEffect _smokeEffect;
        static Model _tracerModel;
        bool _noCollideFrame = false;

        Vector3 _lastPosition;
        Color _color;

        static readonly TimeSpan TotalLifeTime = TimeSpan.FromSeconds(0.5);

        public BasicPhysics BulletPhysics
        {
            get { return (BasicPhysics)this.Physics; }
        }

        public static void Flush()
        {
            _smokeEffect.Flush();
            _sparkEffect.Flush();
        }

        /// <summary>
        /// Runs on first use of the type, so AvatarWarfareGame.Instance and its Content must be
        /// ready before any bullet is created.
        /// </summary>
        static AttractBullet()
        {
            _tracerModel = AvatarWarfareGame.Instance.Content.Load<Model>(@"Weapons\Tracer_Bolt");
            _smokeEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>(@"ParticleEffects\AttractShotSmoke");
            _sparkEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>(@"ParticleEffects\AttractSpark");
            _spashEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>(@"ParticleEffects\Flash");
        }

        /// <summary>
        /// While true, the collision sweep starts at _startLocation because _lastPosition holds
        /// nothing for this shot yet.
        /// </summary>
        bool _firstUpdate = true;

        TimeSpan _lifeTime = TotalLifeTime;

        /// <summary>
        /// Lifetime falls by elapsed game time; at 60 updates a second the 0.5 s budget lasts about
        /// 30 frames before the bullet detaches.
        /// </summary>
        protected override void OnUpdate(GameTime gameTime)
        {
            _lifeTime -= gameTime.ElapsedGameTime;
            if (_lifeTime <= TimeSpan.Zero)
            {
                this.RemoveFromParent();
            }
            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// The linear scan takes the first detached bullet. Only lifetime, color, flags and start
        /// location are reset here; position and parent are left to the caller.
        /// </summary>
        public static AttractBullet Create(Vector3 startLoc, Color color)
        {
            AttractBullet bullet = null;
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
                bullet = new AttractBullet(startLoc);
                _garbage.Add(bullet);
            }

            bullet._lifeTime = TotalLifeTime;
            bullet._color = color;
            bullet._tracer.EntityColor = color;

            bullet._firstUpdate = true;
            bullet._noCollideFrame = false;

            bullet._startLocation = startLoc;
            return bullet;

        }

        /// <summary>
        /// Seeding _lastPosition and clearing _firstUpdate makes the first sweep start here instead
        /// of at the start location.
        /// </summary>
        public void SetInitalPosition(Vector3 position)
        {
            this.LocalPosition = _lastPosition = position;
            this._firstUpdate = false;
        }

        ModelEntity _tracer;
        Vector3 _startLocation;

        private AttractBullet(Vector3 startLoc)
        {
            _startLocation = startLoc;

            _tracer = new ModelEntity(_tracerModel);
            _tracer.DrawPriority = (int)DrawPriorities.Tracers;
            _tracer.BlendState = BlendState.Additive;
            // Read-only depth lets the additive tracer be hidden by geometry without hiding
            // anything itself; the scale and the -12 offset stretch and shift it along local Z.
            _tracer.DepthStencilState = DepthStencilState.DepthRead;
            _tracer.RasterizerState = RasterizerState.CullNone;
            _tracer.LocalScale = new Vector3(1.5f, 1.5f, 4f);
            _tracer.LocalPosition = new Vector3(0f, 0f, -12f);
            this.Children.Add(_tracer);

            this.Collider = true;
            this.Physics = new BasicPhysics(this);
        }

        public override void OnCollisionWith(Entity e, Plane collsionPlane)
        {
            // Acts only while attached, so a collision call after detaching just passes through to
            // the base.
            if (this.Parent != null)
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

                // Reflecting velocity about the plane normal gives the bounce direction, e.g.
                // (0,0,-10) against normal (0,0,1) gives (0,0,10), normalized to (0,0,1);
                // CreateWorld with forward -p makes the emitters' local +Z point along p.
                Vector3 p = Vector3.Reflect(this.BulletPhysics.WorldVelocity, collsionPlane.Normal);
                p.Normalize();

                Matrix l2p = Matrix.CreateWorld(this.WorldPosition, -p, Vector3.Up);

                spark.LocalToParent = l2p;
                flash.LocalToParent = l2p;
                smoke.LocalToParent = l2p;

                spark.DrawPriority = 7;
                flash.DrawPriority = 7;
                smoke.DrawPriority = (int)DrawPriorities.Effects;

                // Emitters go into the bullet's parent, so they outlive the bullet's own removal
                // just below.
                this.Parent.Children.Add(smoke);
                this.Parent.Children.Add(spark);
                this.Parent.Children.Add(flash);

                // Create does not reset velocity, so zeroing it here lets a pooled bullet start
                // from rest.
                this.BulletPhysics.WorldVelocity = new Vector3(0f, 0f, 0f);
                this.RemoveFromParent();
            }
            base.OnCollisionWith(e, collsionPlane);
        }

        List<Polygon2D.IntersectionData> intersections = new List<Polygon2D.IntersectionData>();

        List<Polygon2D> colPolys = new List<Polygon2D>();
        /// <summary>
        /// Builds a vertical plane through a 2D line, with 2D Y mapped to world Z; e.g. (0,0)-(1,0)
        /// gives points (0,0,0), (1,0,0), (1,1,0), the plane z = 0.
        /// </summary>
        public static Plane FromLine(LineF2D line)
	    {
            return new Plane(new Vector3(line.Start.X, 0, line.Start.Y), new Vector3(line.End.X, 0, line.End.Y), new Vector3(line.End.X, 1, line.End.Y));
	    }

        public override void ResolveCollsions(List<Entity> collidees, GameTime dt)
        {
            if (_noCollideFrame)
            {
                _noCollideFrame = false;
            }

            Entity directCollider = null;
            Plane p =  new Plane();
            for (int i = 0; i < collidees.Count; i++)
            {
                Entity e = collidees[i];
                if (this.CollidesAgainist(e))
                {
                    LineF3D path;
                    // The path runs from where the bullet was to where physics has moved it this
                    // frame.
                    if(_firstUpdate)
                    {
                        path = new LineF3D(_startLocation, this.LocalPosition);
                    }
                    else
                    {
                        path = new LineF3D(_lastPosition, this.LocalPosition);
                    }

                    if (e is World)
                    {
                        World w = (World)e;
                        Triangle3D t;
                        // CollidesWith gives a parameter along the path, or null, plus the struck
                        // triangle; GetValue turns the parameter back into a point.
                        float? collisionPoint = w.arenaCollsion.CollidesWith(path, out t);

                        colPolys.Clear();

                        if (collisionPoint != null)
                        {
                            // Each hit moves LocalPosition, so later collidees see a shorter path
                            // and the last hit decides the plane.
                            this.LocalPosition = path.GetValue(collisionPoint.Value);
                            p = t.GetPlane();
                            directCollider = e;
                        }
                      
                    }
                }
            }

            // Handled after the loop so the effects fire at most once per update.
            if (directCollider != null)
            {
                OnCollisionWith(directCollider, p);
            }

            _lastPosition = this.LocalPosition;
            _firstUpdate = false;
        }

    }
}
