// Stand-in for the absent DRARAVAN engine's SpriteBatch extensions that draw a Sprite (a sprite-sheet rectangle).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// SpriteBatch.Draw overloads taking a Sprite; each draws the sprite's source rectangle of its
    /// sheet texture.
    /// </summary>
    public static class SpriteBatchSpriteExtensions
    {
        public static void Draw(this SpriteBatch spriteBatch, Sprite sprite, Vector2 position, Color color,
            Angle rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            spriteBatch.Draw(sprite.Texture, position, sprite.Source, color, rotation.Radians, origin, scale, effects, layerDepth);
        }

        public static void Draw(this SpriteBatch spriteBatch, Sprite sprite, Rectangle destination, Color color)
        {
            spriteBatch.Draw(sprite.Texture, destination, sprite.Source, color);
        }

        public static void Draw(this SpriteBatch spriteBatch, Sprite sprite, Vector2 position, Color color)
        {
            spriteBatch.Draw(sprite.Texture, position, sprite.Source, color);
        }

        public static void Draw(this SpriteBatch spriteBatch, Sprite sprite, Vector2 position, float scale, Color color)
        {
            spriteBatch.Draw(sprite.Texture, position, sprite.Source, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
        }
    }
}
