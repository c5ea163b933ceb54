/*
 * Result of TextureFont.WordWrap: the character indices where new lines begin, the widest line's
 * width and the total height, in unscaled pixels.
 */
using System.Collections.Generic;

namespace TextureFontLib
{
    public struct WordWrapInfo
    {
        public List<int> NewLines;
        public int Width, Height;

        public WordWrapInfo(List<int> newLines, int width, int height)
        {
            NewLines = newLines;
            Width = width;
            Height = height;
        }
    }
}
