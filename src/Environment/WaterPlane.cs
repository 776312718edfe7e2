using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing;

namespace DRARAVAN.AvatarWarfare.Environment
{
    /// <summary>
    /// The water surface at the arena's water level. The reflection view renders the mirrored
    /// scene into _reflectionTexture; drawing the surface itself is a renderer stand-in that draws
    /// nothing, since the water shader is missing art.
    /// </summary>
    public class WaterPlane : Entity
    {
        /// <summary>
        /// Direction toward the sun, fed to the ground and water shaders.
        /// </summary>
        public Vector3 VectorToSun { get; set; }

        /// <summary>
        /// Target of the reflection view, at half the back buffer's size.
        /// </summary>
        public RenderTarget2D _reflectionTexture { get; private set; }

        public WaterPlane(AvatarWarfareGame game)
        {
            PresentationParameters pp = game.GraphicsDevice.PresentationParameters;
            _reflectionTexture = new RenderTarget2D(game.GraphicsDevice, pp.BackBufferWidth / 2, pp.BackBufferHeight / 2,
                false, pp.BackBufferFormat, pp.DepthStencilFormat);
            DrawPriority = (int)DrawPriorities.Water;
        }
    }
}
