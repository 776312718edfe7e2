using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing;

namespace DRARAVAN.AvatarWarfare.Environment
{
    /// <summary>
    /// The arena's alpha layer: drawn like the ground, blended over it, reading but not writing
    /// depth so what lies behind it still shows.
    /// </summary>
    public class GroundAlpha : ModelEntity
    {
        public GroundAlpha(Model model)
            : base(model)
        {
            BlendState = BlendState.AlphaBlend;
            DepthStencilState = DepthStencilState.DepthRead;
        }
    }
}
