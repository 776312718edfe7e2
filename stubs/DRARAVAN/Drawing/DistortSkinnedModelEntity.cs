// Stand-in for the absent DRARAVAN engine's DistortSkinnedModelEntity (a skinned model drawn as a distortion of the screen behind it); draws nothing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// A skinned model shown only as a refraction of the screen image behind it (the cloak). The
    /// stand-in draws nothing of its own; its children still draw.
    /// </summary>
    public class DistortSkinnedModelEntity : ModelEntity, IScreenDistortion
    {
        public DistortSkinnedModelEntity(DRARAVANGame game, Model model, Texture2D screenBackground)
            : base(model)
        {
            ScreenBackground = screenBackground;
        }

        /// <summary>
        /// Whether the refracted image is blurred.
        /// </summary>
        public bool Blur { get; set; }

        public Texture2D ScreenBackground { get; set; }

        internal override void DrawModel(GraphicsDevice device, GameTime gameTime, Matrix view, Matrix projection)
        {
        }
    }
}
