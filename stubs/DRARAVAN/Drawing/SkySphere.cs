// Stand-in for the absent DRARAVAN engine's SkySphere (a cube-mapped sky dome); draws nothing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// The sky around the camera it is attached to. The stand-in draws nothing, so views show
    /// their background colour where the sky would be.
    /// </summary>
    public class SkySphere : Entity
    {
        public SkySphere(GraphicsDevice device, float radius, Vector3 center, int tessellation, Effect effect, TextureCube texture)
        {
        }
    }
}
