// Stand-in for XNA 4.0's GamerServices AvatarExpression and its AvatarEye, AvatarEyebrow and AvatarMouth values, which MonoGame lacks.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// An avatar's facial expression.
    /// </summary>
    public struct AvatarExpression
    {
        public AvatarEye LeftEye { get; set; }

        public AvatarEyebrow LeftEyebrow { get; set; }

        public AvatarMouth Mouth { get; set; }

        public AvatarEye RightEye { get; set; }

        public AvatarEyebrow RightEyebrow { get; set; }
    }

    /// <summary>
    /// An eye shape (the game also casts other numbers to it).
    /// </summary>
    public enum AvatarEye
    {
        Neutral = 0,
        Angry = 2,
    }

    /// <summary>
    /// An eyebrow shape.
    /// </summary>
    public enum AvatarEyebrow
    {
        Angry = 2,
    }

    /// <summary>
    /// A mouth shape (the game also casts other numbers to it).
    /// </summary>
    public enum AvatarMouth
    {
        Neutral = 0,
        Angry = 2,
    }
}
