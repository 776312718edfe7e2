// Stand-in for the absent DRARAVAN engine's entity physics (Physics, BasicPhysics): velocity and acceleration integrated into the owner's position.
using System;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// Moves an entity each update (see Entity.Physics).
    /// </summary>
    public abstract class Physics
    {
        protected Physics(Entity owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// The entity this physics moves.
        /// </summary>
        public Entity Owner { get; private set; }

        /// <summary>
        /// Advances the owner by the elapsed time.
        /// </summary>
        public abstract void Move(TimeSpan elapsed);
    }

    /// <summary>
    /// Constant-acceleration motion. The velocity is kept in world space; LocalVelocity reads and
    /// writes it in the owner's orientation.
    /// </summary>
    public class BasicPhysics : Physics
    {
        /// <summary>
        /// Earth gravity, in world units (metres) per second squared.
        /// </summary>
        public static readonly Vector3 Gravity = new Vector3(0f, -9.8f, 0f);

        public BasicPhysics(Entity owner)
            : base(owner)
        {
        }

        public Vector3 WorldVelocity { get; set; }

        public Vector3 WorldAcceleration { get; set; }

        /// <summary>
        /// The velocity along the owner's own axes (Forward is -Z).
        /// </summary>
        public Vector3 LocalVelocity
        {
            get { return Vector3.Transform(WorldVelocity, Quaternion.Inverse(Owner.WorldRotation)); }
            set { WorldVelocity = Vector3.Transform(value, Owner.WorldRotation); }
        }

        /// <summary>
        /// Moves the owner by the velocity, then adds the acceleration to the velocity.
        /// </summary>
        public override void Move(TimeSpan elapsed)
        {
            float dt = (float)elapsed.TotalSeconds;
            Vector3 displacement = WorldVelocity * dt;
            if (Owner.Parent != null)
            {
                displacement = Vector3.TransformNormal(displacement, Owner.Parent.WorldToLocal);
            }
            Owner.LocalPosition += displacement;
            WorldVelocity += WorldAcceleration * dt;
        }

        /// <summary>
        /// Bounces the velocity off a surface: the part along the normal is reversed and scaled by
        /// elasticity (1 = perfect bounce, 0 = slide along the surface). The normal is a unit
        /// vector (a plane normal).
        /// </summary>
        public void Reflect(Vector3 normal, float elasticity)
        {
            Vector3 v = WorldVelocity;
            WorldVelocity = v - (1f + elasticity) * Vector3.Dot(v, normal) * normal;
        }
    }
}
