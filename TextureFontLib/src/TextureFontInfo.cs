/*
 * Plain container for a font decoded by TextureFontReader.ReadFont. Glyphs maps each character in
 * Characters to its texture rectangle and advance; CharNum is the number of characters, and
 * NameLength is the length of Name.
 */
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace TextureFontLib
{
    public class TextureFontInfo
    {
        public int Version { get; set; }
        public int NameLength { get; set; }
        public string Name { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public float PointSize { get; set; }
        public int LineSize { get; set; }
        public int HSpace { get; set; }
        public int VSpace { get; set; }
        public int CharNum { get; set; }
        public char[] Characters { get; set; }
        public Dictionary<char, Glyph> Glyphs { get; set; }
    }
}
