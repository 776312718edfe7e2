// Stand-in for the absent DRARAVAN engine's Sprite: a named sub-rectangle of a sprite-sheet texture.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// A rectangle of a sprite-sheet texture, drawn with the SpriteBatch extensions in
    /// SpriteBatchSpriteExtensions.
    /// </summary>
    public class Sprite
    {
        private readonly Texture2D _texture;
        private readonly Rectangle _source;

        public Sprite(Texture2D texture, Rectangle source)
        {
            _texture = texture;
            _source = source;
        }

        internal Texture2D Texture
        {
            get { return _texture; }
        }

        internal Rectangle Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Width of the sprite's rectangle in pixels.
        /// </summary>
        public int Width
        {
            get { return _source.Width; }
        }

        /// <summary>
        /// Height of the sprite's rectangle in pixels.
        /// </summary>
        public int Height
        {
            get { return _source.Height; }
        }
    }
}
