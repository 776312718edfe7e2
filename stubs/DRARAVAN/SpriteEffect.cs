// Stand-in for the absent DRARAVAN engine's SpriteEffect: a copy of a loaded effect, made for use with SpriteBatch.Begin.
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN
{
    /// <summary>
    /// An effect cloned from a loaded one (same shaders, its own parameter values), passed to
    /// SpriteBatch.Begin. Declared in DRARAVAN itself because MonoGame has a SpriteEffect too.
    /// </summary>
    public class SpriteEffect : Effect
    {
        public SpriteEffect(Effect cloneSource)
            : base(cloneSource)
        {
        }
    }
}
