// Stand-in for the absent DRARAVAN engine's SpriteManager: a sprite sheet (one texture) with its sprites by name.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// A sprite sheet: one texture and the named rectangles cut from it.
    /// </summary>
    public class SpriteManager
    {
        private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public SpriteManager(Texture2D texture, IDictionary<string, Rectangle> sprites)
        {
            foreach (KeyValuePair<string, Rectangle> pair in sprites)
            {
                _sprites.Add(pair.Key, new Sprite(texture, pair.Value));
            }
        }

        /// <summary>
        /// The sprite of that name; an unknown name throws KeyNotFoundException.
        /// </summary>
        public Sprite this[string name]
        {
            get { return _sprites[name]; }
        }
    }
}
