// Stand-in for XNA 4.0's GamerServices AvatarAnimation and AvatarAnimationPreset, which MonoGame lacks (the game only names them in using-aliases).
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A built-in avatar animation. The game only names this type; its animations come from its own clips.
    /// </summary>
    public sealed class AvatarAnimation
    {
    }

    /// <summary>
    /// The built-in avatar animations. The game only names this type.
    /// </summary>
    public enum AvatarAnimationPreset
    {
    }
}
