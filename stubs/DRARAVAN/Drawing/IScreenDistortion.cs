// Stand-in for the absent DRARAVAN engine's IScreenDistortion: an entity that distorts what is behind it on screen.
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// An entity drawn by distorting an image of the screen behind it (CameraView.FilterDistortions
    /// leaves these out).
    /// </summary>
    public interface IScreenDistortion
    {
        /// <summary>
        /// The image of the screen the distortion is drawn from.
        /// </summary>
        Texture2D ScreenBackground { get; set; }
    }
}
