// Stand-in for the absent DRARAVAN engine's cameras (Camera, PerspectiveCamera): entities that draw their scene from their world transform.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// An entity that draws the scene it belongs to, looking down its own -Z axis.
    /// </summary>
    public abstract class Camera : Entity
    {
        /// <summary>
        /// The view matrix: the inverse of the camera's world transform.
        /// </summary>
        public virtual Matrix View
        {
            get { return Matrix.Invert(LocalToWorld); }
        }

        /// <summary>
        /// The projection for the device's current viewport.
        /// </summary>
        public abstract Matrix GetProjection(GraphicsDevice device);

        /// <summary>
        /// Draws the camera's scene into the current render target; entities the filter rejects
        /// (null = none) are left out with their children.
        /// </summary>
        public virtual void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime, FilterCallback<Entity> entityFilter)
        {
            Scene scene = Scene;
            if (scene == null)
            {
                return;
            }

            Matrix view = View;
            Matrix projection = GetProjection(device);

            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = scene.RasterizerState;
            device.SamplerStates[0] = SamplerState.LinearWrap;

            FilterCallback<Entity> oldFilter = DrawFilter;
            RasterizerState oldRasterizerState = SceneRasterizerState;
            DrawFilter = entityFilter;
            SceneRasterizerState = scene.RasterizerState;

            scene.Draw(device, gameTime, view, projection);

            DrawFilter = oldFilter;
            SceneRasterizerState = oldRasterizerState;
        }
    }

    /// <summary>
    /// A camera with a perspective projection.
    /// </summary>
    public class PerspectiveCamera : Camera
    {
        public PerspectiveCamera()
        {
            FieldOfView = Angle.FromDegrees(45.0);
            NearPlane = 0.1f;
            FarPlane = 1000f;
        }

        /// <summary>
        /// The vertical field of view.
        /// </summary>
        public Angle FieldOfView { get; set; }

        public float NearPlane { get; set; }

        public float FarPlane { get; set; }

        public override Matrix GetProjection(GraphicsDevice device)
        {
            return Matrix.CreatePerspectiveFieldOfView(FieldOfView.Radians, device.Viewport.AspectRatio, NearPlane, FarPlane);
        }
    }
}
