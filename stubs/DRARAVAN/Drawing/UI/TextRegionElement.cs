// Stand-in for the absent DRARAVAN engine's TextRegionElement: text word-wrapped into a rectangle.
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// Text drawn inside the rectangle Location/Size: wrapped at word boundaries to the width
    /// (line breaks in the text kept), lines that would pass the bottom left out.
    /// </summary>
    public class TextRegionElement
    {
        private readonly SpriteFont _font;
        private readonly List<string> _lines = new List<string>();
        private string _wrappedText;
        private float _wrappedWidth;

        public TextRegionElement(SpriteFont font)
        {
            _font = font;
            Color = Color.White;
        }

        public string Text { private get; set; }

        public Vector2 Location { get; set; }

        public Vector2 Size { get; set; }

        public Color Color { private get; set; }

        /// <summary>
        /// Width in pixels of a black outline around the letters; 0 draws none.
        /// </summary>
        public int OutlineWidth { private get; set; }

        /// <param name="beginBatch">true: begins and ends the sprite batch itself; false: the caller is between Begin and End.</param>
        public void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime, bool beginBatch)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            if (!ReferenceEquals(Text, _wrappedText) || Size.X != _wrappedWidth)
            {
                Wrap(Text, Size.X);
            }

            if (beginBatch)
            {
                spriteBatch.Begin();
            }

            Vector2 position = Location;
            foreach (string line in _lines)
            {
                if (position.Y + _font.LineSpacing > Location.Y + Size.Y)
                {
                    break;
                }
                DrawingTools.DrawOutlinedText(spriteBatch, _font, line, position, Color, Color.Black, OutlineWidth);
                position.Y += _font.LineSpacing;
            }

            if (beginBatch)
            {
                spriteBatch.End();
            }
        }

        private void Wrap(string text, float width)
        {
            _wrappedText = text;
            _wrappedWidth = width;
            _lines.Clear();

            StringBuilder line = new StringBuilder();
            foreach (string paragraph in text.Replace("\r", "").Split('\n'))
            {
                line.Length = 0;
                foreach (string word in paragraph.Split(' '))
                {
                    if (line.Length > 0 && _font.MeasureString(line + " " + word).X > width)
                    {
                        _lines.Add(line.ToString());
                        line.Length = 0;
                    }
                    if (line.Length > 0)
                    {
                        line.Append(' ');
                    }
                    line.Append(word);
                }
                _lines.Add(line.ToString());
            }
        }
    }
}
