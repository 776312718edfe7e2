// Stand-in for XNA 4.0's GamerServices AvatarRenderer and AvatarRendererState, which MonoGame lacks: a renderer that is ready at once and draws nothing.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Where an avatar renderer is. XNA 4.0 has Loading, Ready and Unavailable (2); the game also uses Visible.
    /// </summary>
    public enum AvatarRendererState
    {
        Loading = 0,
        Ready = 1,
        Visible = 3,
    }

    /// <summary>
    /// Draws an avatar. The stand-in is Ready as soon as it is made and draws nothing.
    /// </summary>
    public class AvatarRenderer
    {
        public AvatarRenderer(AvatarDescription avatarDescription)
        {
        }

        /// <summary>
        /// Ready: the stand-in has nothing to load.
        /// </summary>
        public AvatarRendererState State
        {
            get { return AvatarRendererState.Ready; }
        }
    }
}
