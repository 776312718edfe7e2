// Stand-in for the absent DRARAVAN engine's CameraView: a view that draws its camera's scene.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// Draws the scene its camera belongs to, from that camera, through an optional filter.
    /// </summary>
    public class CameraView : View
    {
        private readonly FilterCallback<Entity> _filter;

        public CameraView(RenderTarget2D target, Camera camera)
            : this(target, camera, null)
        {
        }

        public CameraView(RenderTarget2D target, Camera camera, FilterCallback<Entity> filter)
            : base(target)
        {
            Camera = camera;
            _filter = filter;
        }

        public Camera Camera { get; set; }

        /// <summary>
        /// The standard filter: leaves out the screen distortions, which are drawn from what the
        /// other views render and so cannot take part in those renders.
        /// </summary>
        public static bool FilterDistortions(Entity e)
        {
            return !(e is IScreenDistortion);
        }

        internal override void DrawContent(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (Camera != null)
            {
                Camera.Draw(device, spriteBatch, gameTime, _filter);
            }
        }
    }
}
