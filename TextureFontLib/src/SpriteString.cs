/*
 * Holds one piece of text with its font, position, colour and scale, and draws it glyph by glyph
 * through a SpriteBatch. Setting MaxWidth computes the word-wrap break indices once, and Draw
 * starts a new line whenever it reaches one of them. With a positive Speed, successive Draw calls
 * reveal more characters based on the game time passed in; the first such call only records the
 * time and draws nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;

namespace TextureFontLib
{
	public class SpriteString
	{
		public float X {get; set;}
		public float Y {get; set;}
		public Color Color {get; set;}
		public bool Visible {get; set;}
		public TextureFont Font {get; set;}
		public Texture2D Texture {get; set;}
		public int Speed {get; set;}
		public float Scale {get; set;}
		public string Text {get; private set;}
		public FontAlign Align {get; set;}
		public WordWrapInfo WordWrap {get; private set;}

		/// <summary>
		/// Game time seen by the previous Draw; Zero means the reveal has not started.
		/// </summary>
		private TimeSpan gameTime = TimeSpan.Zero;
		/// <summary>
		/// Index of the last character revealed so far.
		/// </summary>
		private int textPos = 0;
		/// <summary>
		/// Time not yet turned into a whole character, carried to the next Draw.
		/// </summary>
		private TimeSpan elapsed = TimeSpan.Zero;

		public SpriteString(TextureFont font, string text, float x, float y, Color color, int maxWidth, int speed, FontAlign align, bool visible, float scale)
		{
			Align = align;
			X = x;
			Y = y;
			Color = color;
			Visible = visible;
			Font = font;
			Speed = speed;
			Text = text;
			Scale = scale;
            // Set last because the MaxWidth setter reads Font, Text and Scale to compute WordWrap.
            MaxWidth = maxWidth;
		}

		public void Draw(SpriteBatch batch)
		{
			Draw(batch, TimeSpan.Zero);
		}

		public void Draw(SpriteBatch batch, TimeSpan totalGameTime)
		{
			if (!Visible) return;
			if (Speed > 0 && gameTime == TimeSpan.Zero) {
				gameTime = totalGameTime;
			} else {
				if (Speed > 0 && textPos < Text.Length) {
					elapsed += totalGameTime - gameTime;
					// Milliseconds per character: with Speed 20 this is 50, so 130 ms elapsed
					// reveals 2 more characters and carries 30 ms forward.
					float time = 1000f / Speed;
					
					textPos += (int)((float)elapsed.TotalMilliseconds / time);
					elapsed = TimeSpan.FromMilliseconds(elapsed.TotalMilliseconds % time);
				} else textPos = Text.Length;
				
				int j = 0;
				// The pen starts shifted left by HSpace and up by VSpace, both scaled.
				float x = X - Font.HSpace * Scale;
				float tmpX = x;
				float y = Y - Font.VSpace * Scale;
				// j indexes the next pending break in WordWrap.NewLines, which holds ascending
				// character indices.
				bool hasWordWrap = WordWrap.Width > 0 && WordWrap.NewLines.Count > 0;
				
				// The character at textPos is included; the Length bound stops the loop once
				// everything is revealed.
				for (int k = 0; k <= textPos && k < Text.Length; ++k)
				{
					char c = Text[k];
					Glyph? glyph;
					// Line-break characters draw nothing, since line changes come only from the
					// break list; other characters missing from the font draw as '?', which must
					// exist in Glyphs.
					if (c == '\n' || c == '\r') glyph = null;
					else glyph = Font.Glyphs.ContainsKey(c) ? Font.Glyphs[c] : Font.Glyphs['?'];

					if (hasWordWrap)
					{
						// The break is applied before the character at that index is drawn, so
						// that character starts the new line.
						if (WordWrap.NewLines[j] == k)
						{
							y += Font.LineSize * Scale;
							tmpX = x;
							j++;
							// Stops checking once every break is used, so NewLines[j] is never
							// read past its end.
							if (j >= WordWrap.NewLines.Count) hasWordWrap = false;
						}
					}

					if (glyph != null)
					{
						Glyph g = glyph.Value;
						batch.Draw(Font.Texture, new Vector2(tmpX, y), new Rectangle(g.X, g.Y, g.Width, g.Height), Color, 0f, Vector2.Zero, Scale, SpriteEffects.None, 0f);
						tmpX += g.Advance * Scale;
					}
				}

				gameTime = totalGameTime;
			}
		}

        private int maxWidth;
        public int MaxWidth
        {
            get { return maxWidth; }
            set {
                maxWidth = value;
                // The width limit is divided by Scale because wrapping is measured in unscaled
                // advances; for example, 200 at scale 2 wraps at 100. A limit of 0 stays 0, which
                // WordWrap treats as no limit.
                WordWrap = Font.WordWrap(Text, (int)Math.Round(maxWidth * (1f/Scale)));
            }
        }
	}
}
