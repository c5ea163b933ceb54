/*
 * Pairs decoded font metrics with the glyph texture, measures text, computes word-wrap break
 * positions and creates SpriteString objects to draw text. The metric properties at the end read
 * through FontInfo, so FontInfo must be set for any measuring or drawing to work. DrawString
 * creates a new SpriteString and draws it at once without game time. Dispose releases the texture
 * and clears both references.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TextureFontLib
{
	public class TextureFont
	{
		private TextureFontInfo _fontInfo;
		private Texture2D _texture;

        public TextureFontInfo FontInfo
        {
            get
            {
                return _fontInfo;
            }
            set
            {
                _fontInfo = value;
            }
        }

        public Texture2D Texture
        {
            get
            {
                return _texture;
            }
            set
            {
                _texture = value;
            }
        }

		public TextureFont(TextureFontInfo fontInfo, Texture2D texture)
		{
			FontInfo = fontInfo;
			Texture = texture;
		}

		public int CalcWidth(string text)
		{
			return CalcWidth(text, 0);
		}

		/// <summary>
		/// Adds up the advances of the characters the font contains and skips unknown ones, whereas
		/// drawing substitutes '?'. Once a positive maxWidth is reached, it returns maxWidth + 1 to
		/// signal overflow; for example, with maxWidth 50 and two advances of 30, the sum reaches
		/// 60 and 51 is returned. Reaching exactly maxWidth also counts as overflow.
		/// </summary>
		public int CalcWidth(string text, int maxWidth)
		{
			int width = 0;
			foreach (char c in text)
			{
				if (Glyphs.ContainsKey(c))
				{
					width += Glyphs[c].Advance;
					if (maxWidth > 0 && width >= maxWidth)
					{
						width = maxWidth + 1;
						break;
					}
				}
			}
			return width;
		}

        /// <summary>
        /// Returns the character indices where lines start, the widest line's width and the total
        /// height. The text is split on single spaces, and total tracks the index of each word's
        /// first character in the original string.
        /// </summary>
        public WordWrapInfo WordWrap(string text, int maxWidth)
        {
            // A limit of 0 means no limit.
            if (maxWidth == 0) maxWidth = int.MaxValue;
            List<int> newLines = new List<int>();
            // Height starts at one line and grows by LineSize for each break added.
            int height = LineSize;
            int lineWidth = 0, innerWidth = 0, total = 0;
            foreach (string word in text.Split(' '))
            {
                bool containsNewLine = false;
                if (word.Contains('\n')) containsNewLine = true;

                int wordSize = CalcWordSize(word);

                //The word needs a new line
                if (lineWidth + wordSize >= maxWidth || containsNewLine)
                {
                    // A word that fits on a line by itself moves whole to a new line; longer
                    // words, and words containing '\n', are broken character by character below.
                    if (wordSize < maxWidth && !containsNewLine)
                    {
                        height += LineSize;
                        lineWidth = wordSize;
                        newLines.Add(total);
                    }
                    else
                    {
                        int p = total;
                        foreach (char c in word)
                        {
                            if (c == '\n')
                            {
                                // The break index is the '\n' itself, which Draw skips while
                                // moving down a line.
                                newLines.Add(p);
                                height += LineSize;
                                lineWidth = 0;
                                p++;
                                continue;
                            }
                            else if (c == '\r') { p++; continue; } //Ignore Carriage return

                            // Unlike CalcWordSize, unknown characters here count with the '?'
                            // advance.
                            Glyph g = Glyphs.ContainsKey(c) ? Glyphs[c] : Glyphs['?'];
                            // A character that would reach maxWidth starts the new line at its own
                            // index.
                            if (lineWidth + g.Advance >= maxWidth)
                            {
                                newLines.Add(p);
                                height += LineSize;
                                lineWidth = 0;
                            }
                            else lineWidth += g.Advance;
                            p++;
                        }
                    }
                }
                else lineWidth += wordSize;

                // The +1 accounts for the space removed by Split; in "ab cd" the second word
                // starts at index 3.
                total += word.Length + 1;
                // The widest width is taken before the trailing space is added, so it excludes the
                // space.
                innerWidth = Math.Max(innerWidth, lineWidth);
                // Requires a ' ' glyph in the font.
                lineWidth += Glyphs[' '].Advance;
            }

            return new WordWrapInfo(newLines, innerWidth, height);
        }

        /// <summary>
        /// Sum of advances for the characters the font contains, with no cap; unknown characters
        /// add nothing.
        /// </summary>
        public int CalcWordSize(string word)
        {
            int size = 0;
            foreach (char c in word)
                if (Glyphs.ContainsKey(c))
                    size += Glyphs[c].Advance;

            return size;
        }

		public SpriteString CreateString(string text, float x, float y, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
		{
			// The float position is rounded to whole pixels before the string is created.
			return CreateString(text, (int)Math.Round(x), (int)Math.Round(y), color, maxWidth, speed, visible, scale);
		}

		public SpriteString CreateString(string text, Vector2 pos, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
		{
			return CreateString(text, pos.X, pos.Y, color, maxWidth, speed, visible, scale);
		}

		public SpriteString CreateString(string text, int x, int y, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
		{
			// Every string created here gets FontAlign.RIGHT.
			return new SpriteString(this, text, x, y, color, maxWidth, speed, FontAlign.RIGHT, visible, scale);
		}

		public void DrawString(SpriteBatch batch, string text, float x, float y, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
		{
			DrawString(batch, text, (int)Math.Round(x), (int)Math.Round(y), color, maxWidth, speed, visible, scale);
		}

		public void DrawString(SpriteBatch batch, string text, Vector2 pos, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
		{
			DrawString(batch, text, pos.X, pos.Y, color, maxWidth, speed, visible, scale);
		}

		public void DrawString(SpriteBatch batch, string text, int x, int y, Color color, int maxWidth = 0, int speed = 0, bool visible = true, float scale = 1f)
		{
			var str = CreateString(text, x, y, color, maxWidth, speed, visible, scale);
			// Drawn with zero game time, so the time-based reveal never starts.
			str.Draw(batch);
		}

        public void Dispose()
        {
            FontInfo = null;
            // Skips disposing a texture that is already disposed; after this, the metric
            // properties throw because FontInfo is null.
            if (Texture != null && !Texture.IsDisposed) Texture.Dispose();
            Texture = null;
        }

        #region Reader Properties

        //For access from other classes
        public int Version
        {
            get { return FontInfo.Version; }
        }

        public int LineSize
        {
            get { return FontInfo.LineSize; }
        }

        public int HSpace
        {
            get { return FontInfo.HSpace; }
        }

        public int VSpace
        {
            get { return FontInfo.VSpace; }
        }

        public int CharNum
        {
            get { return FontInfo.CharNum; }
        }

        public char[] Characters
        {
            get { return FontInfo.Characters; }
        }

        public Dictionary<char, Glyph> Glyphs
        {
            // Returns the dictionary held by FontInfo, so changes to it affect this font.
            get { return FontInfo.Glyphs; }
        }

        #endregion
    }
}
