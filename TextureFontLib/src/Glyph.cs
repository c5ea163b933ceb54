/*
 * A glyph's source rectangle in the font texture plus the horizontal advance after it, in unscaled
 * pixels; ToString prints all five values.
 */
using System;

namespace TextureFontLib
{
    public struct Glyph
    {
        public int X, Y, Width, Height, Advance;

        public Glyph(int x, int y, int width, int height, int advance)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Advance = advance;
        }

        public override string ToString()
        {
            return String.Format("({0}, {1}, {2}, {3}, {4})", X, Y, Width, Height, Advance);
        }
    }
}
