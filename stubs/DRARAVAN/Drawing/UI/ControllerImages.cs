// Stand-in for the absent DRARAVAN engine's ControllerImages: the pad button pictures the engine's dialogs draw.
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// Pictures of the pad buttons, loaded once from the game's content.
    /// </summary>
    public static class ControllerImages
    {
        /// <summary>
        /// The A button, drawn beside a dialog's button caption; null until Load.
        /// </summary>
        internal static Texture2D ButtonA { get; private set; }

        public static void Load(ContentManager content)
        {
            ButtonA = content.Load<Texture2D>(@"ControllerImages\ButtonA");
        }
    }
}
