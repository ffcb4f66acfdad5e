// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): SpriteFont with a fixed advance per character.
// Not part of the game.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        readonly float advance;

        // From the font description: a character is 0.6 of the size wide plus the spacing; a line is 1.5 sizes high.
        internal SpriteFont(float size, float spacing)
        {
            advance = size * 0.6f + spacing;
            LineSpacing = (int)Math.Ceiling(size * 1.5f);
        }

        public int LineSpacing { get; set; }

        // Widest line times the advance, by the number of lines times the line spacing.
        public Vector2 MeasureString(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            string[] lines = text.Replace("\r", "").Split('\n');
            int widest = 0;
            foreach (string line in lines)
            {
                widest = Math.Max(widest, line.Length);
            }
            return new Vector2(widest * advance, lines.Length * LineSpacing);
        }
    }
}
