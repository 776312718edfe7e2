// Stand-in for XNA 4.0's GamerServices AvatarBone, which MonoGame lacks: the bones of the 71-bone avatar skeleton the game names.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A bone of the 71-bone avatar skeleton (the root is 0, parents before children).
    /// Only the bones the game uses are named. SpecialLeft and SpecialRight are the left- and right-hand
    /// attach bones.
    /// </summary>
    public enum AvatarBone
    {
        BackLower = 1,
        BackUpper = 4,
        Neck = 7,
        CollarLeft = 8,
        CollarRight = 9,
        HandRight = 34,
        SpecialLeft = 41,
        RightIndexFinger1 = 43,
        SpecialRight = 48,
    }
}
