// Stand-in for the absent DRARAVAN engine's DrawingTools: outlined text and a point along a ray.
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    public static class DrawingTools
    {
        /// <summary>
        /// The point at the given distance along the ray.
        /// </summary>
        public static Vector3 Compute(Ray ray, float distance)
        {
            return ray.Position + ray.Direction * distance;
        }

        /// <summary>
        /// Draws the text in textColor over copies of it in outlineColor shifted by up to
        /// outlineWidth pixels in every direction. Call between SpriteBatch.Begin and End.
        /// </summary>
        public static void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position,
            Color textColor, Color outlineColor, int outlineWidth)
        {
            for (int x = -outlineWidth; x <= outlineWidth; x++)
            {
                for (int y = -outlineWidth; y <= outlineWidth; y++)
                {
                    if (x != 0 || y != 0)
                    {
                        spriteBatch.DrawString(font, text, position + new Vector2(x, y), outlineColor);
                    }
                }
            }
            spriteBatch.DrawString(font, text, position, textColor);
        }

        /// <summary>
        /// StringBuilder form of DrawOutlinedText.
        /// </summary>
        public static void DrawOutlinedText(SpriteBatch spriteBatch, SpriteFont font, StringBuilder text, Vector2 position,
            Color textColor, Color outlineColor, int outlineWidth)
        {
            DrawOutlinedText(spriteBatch, font, text.ToString(), position, textColor, outlineColor, outlineWidth);
        }
    }
}
