// Stand-in for the absent DRARAVAN engine's LookAtCamera and BoundedLookAtCamera: cameras that keep aiming at a target entity.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.Collision;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// A perspective camera that turns to face LookAtEntity every update and before it draws.
    /// </summary>
    public class LookAtCamera : PerspectiveCamera
    {
        /// <summary>
        /// The entity aimed at (null = keep the current orientation).
        /// </summary>
        public Entity LookAtEntity { get; set; }

        protected override void OnUpdate(GameTime gameTime)
        {
            Aim();
            base.OnUpdate(gameTime);
        }

        public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime, FilterCallback<Entity> entityFilter)
        {
            Aim();
            base.Draw(device, spriteBatch, gameTime, entityFilter);
        }

        /// <summary>
        /// Turns the camera (keeping its position) so its -Z axis points at the target.
        /// </summary>
        private void Aim()
        {
            if (LookAtEntity == null)
            {
                return;
            }

            Vector3 eye = WorldPosition;
            Vector3 direction = LookAtEntity.WorldPosition - eye;
            if (direction.LengthSquared() < 1e-8f)
            {
                return;
            }
            direction.Normalize();

            Vector3 up = Vector3.Up;
            if (System.Math.Abs(Vector3.Dot(direction, up)) > 0.9999f)
            {
                up = Vector3.Forward;
            }

            Matrix local = Matrix.CreateWorld(eye, direction, up);
            if (Parent != null)
            {
                local = local * Parent.WorldToLocal;
            }

            Vector3 scale, translation;
            Quaternion rotation;
            if (local.Decompose(out scale, out rotation, out translation))
            {
                LocalRotation = rotation;
            }
        }
    }

    /// <summary>
    /// A look-at camera that is kept on the near side of the collision geometry between it and its
    /// target, so walls never come between them. The geometry is tested every few frames.
    /// </summary>
    public class BoundedLookAtCamera : LookAtCamera
    {
        // Distance kept between the camera and the wall it is pulled in front of.
        private const float WallMargin = 0.2f;

        private readonly BSPTree _collision;
        private readonly int _framesBetweenUpdates;
        private int _framesToUpdate;
        private float _maxDistance = float.MaxValue;

        public BoundedLookAtCamera(BSPTree collision, int framesBetweenBspUpdates)
        {
            _collision = collision;
            _framesBetweenUpdates = framesBetweenBspUpdates;
        }

        /// <summary>
        /// Looks at the target from the camera's position, pulled towards the target when the
        /// collision geometry is in the way.
        /// </summary>
        public override Matrix View
        {
            get
            {
                if (LookAtEntity == null)
                {
                    return base.View;
                }

                Vector3 target = LookAtEntity.WorldPosition;
                Vector3 eye = WorldPosition;
                Vector3 offset = eye - target;
                float distance = offset.Length();
                if (distance > _maxDistance && distance > 0f)
                {
                    eye = target + offset * (_maxDistance / distance);
                }

                Vector3 up = Vector3.Up;
                if (distance > 0f && System.Math.Abs(Vector3.Dot(offset / distance, up)) > 0.9999f)
                {
                    up = Vector3.Forward;
                }
                return Matrix.CreateLookAt(eye, target, up);
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            if (LookAtEntity == null || _collision == null)
            {
                return;
            }

            if (_framesToUpdate > 0)
            {
                _framesToUpdate--;
                return;
            }
            _framesToUpdate = _framesBetweenUpdates;

            Vector3 target = LookAtEntity.WorldPosition;
            LineF3D line = new LineF3D(target, WorldPosition);
            float? hit = _collision.CollidesWith(line);
            if (hit.HasValue)
            {
                Vector3 wallPoint = line.GetValue(hit.Value);
                _maxDistance = System.Math.Max(0f, Vector3.Distance(target, wallPoint) - WallMargin);
            }
            else
            {
                _maxDistance = float.MaxValue;
            }
        }
    }
}
