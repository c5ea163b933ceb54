/*
 * Tests for the TextureFontLib font pipeline. FontBytes writes an in-memory font in the reader's
 * binary layout, TextureFontReader parses it, and TextureFont measures, word-wraps and, with
 * DeviceFixture's graphics device, draws text. The measuring tests use no texture. Only the
 * SpriteString test uploads a white texture so that drawn glyphs can be counted in a render
 * target's top row. Every glyph is 3 pixels wide and advances 4, spaces advance 2 unless given
 * explicit advances, so widths can be traced by hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TextureFontLib;
using Xunit;

namespace PixelCrash.Tests
{
	[Collection("Device")]
	public class TextureFontTests
	{
		readonly DeviceFixture device;

		public TextureFontTests(DeviceFixture device)
		{
			this.device = device;
		}

		/// <summary>Bytes laid out as TextureFontReader.ReadFont reads them; glyph i sits at (i*4, 0), 3x4, advancing 4 (a space advances 2).</summary>
		internal static byte[] FontBytes(string chars, params int[] advances)
		{
			var stream = new MemoryStream();
			var w = new BinaryWriter(stream);
			w.Write(1); w.Write(4); w.Write(new[] { (byte)'T', (byte)'e', (byte)'s', (byte)'t' });
			// Written in the order the first test reads them back: Bold true, Italic false, point
			// size 12, then LineSize 10, HSpace 1 and VSpace 2.
			w.Write(true); w.Write(false); w.Write(12f); w.Write(10); w.Write(1); w.Write(2);
			w.Write(chars.Length);
			// One byte per character, so only single-byte characters can be encoded.
			foreach (char c in chars) w.Write((byte)c);
			for (int i = 0; i < chars.Length; i++)
			{
				w.Write(i * 4); w.Write(0); w.Write(3); w.Write(4);
				// An explicit advance wins whenever one is given for that index.
				w.Write(advances.Length > i ? advances[i] : (chars[i] == ' ' ? 2 : 4));
			}
			return stream.ToArray();
		}

		static TextureFont Font(Texture2D texture = null)
		{
			return new TextureFont(new TextureFontReader().ReadFont(FontBytes(" ?abc\n")), texture);
		}

		[Fact]
		public void ReadFontReadsHeaderAndGlyphsAndKeepsLastDuplicate()
		{
			// The second 'a', at index 3, sits at x = 12 and advances 9.
			TextureFontInfo info = new TextureFontReader().ReadFont(FontBytes("ab a", 4, 5, 2, 9));
			Assert.Equal("Test", info.Name);
			Assert.True(info.Bold);
			Assert.False(info.Italic);
			Assert.Equal(12f, info.PointSize);
			// CharNum counts all four entries, duplicate included, while Glyphs keeps 3.
			Assert.Equal(new[] { 10, 1, 2, 4 }, new[] { info.LineSize, info.HSpace, info.VSpace, info.CharNum });
			Assert.Equal(3, info.Glyphs.Count);
			Assert.Equal(new Glyph(12, 0, 3, 4, 9), info.Glyphs['a']);
			Assert.Equal(5, info.Glyphs['b'].Advance);
		}

		[Fact]
		public void CalcWidthSumsAdvancesAndMarksOverflow()
		{
			TextureFont font = Font();
			// 4 + 4 + 2 + 4 = 14.
			Assert.Equal(14, font.CalcWidth("ab c"));
			// 4 + 0 + 4: the tab adds no width.
			Assert.Equal(8, font.CalcWidth("a\tb"));
			// 14 fits within 20, so the plain width comes back.
			Assert.Equal(14, font.CalcWidth("ab c", 20));
			// "abc" needs 12, which is over the limit of 8, and the result is 9, one past the
			// limit.
			Assert.Equal(9, font.CalcWidth("abc", 8));
		}

		[Fact]
		public void WordWrapMovesWordsBreaksLongWordsAndHonoursNewLines()
		{
			TextureFont font = Font();
			// "ab" (8) + space (2) + "cab" (12) passes 20: "cab" moves whole to a second line.
			WordWrapInfo moved = font.WordWrap("ab cab", 20);
			Assert.Equal(new List<int> { 3 }, moved.NewLines);
			// Two lines at LineSize 10 give a height of 20.
			Assert.Equal(20, moved.Height);
			// A word wider than the line is broken by characters: 4 + 4 + 4 < 14, the fourth overflows.
			WordWrapInfo broken = font.WordWrap("abcabc", 14);
			Assert.Equal(new List<int> { 3 }, broken.NewLines);
			// With a width of 0 only the explicit newline at index 2 is recorded, so no wrapping
			// is applied.
			WordWrapInfo newLine = font.WordWrap("ab\nc", 0);
			Assert.Equal(new List<int> { 2 }, newLine.NewLines);
			Assert.Equal(20, newLine.Height);
		}

		[Fact]
		public void SpriteStringRevealsCharactersBySpeedOverTime()
		{
			GraphicsDevice gd = device.GraphicsDevice;
			// Six glyphs, each 4 wide, span 24 pixels, so every glyph rectangle lies on white
			// texels.
			var white = new Texture2D(gd, 24, 4);
			var pixels = new Color[24 * 4];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.White;
			white.SetData(pixels);
			SpriteString text = Font(white).CreateString("aaaaa", 1, 2, Color.White, speed: 20);

			// The expected counts treat 1 s as the start of the reveal.
			Assert.Equal(0, DrawnColumns(gd, text, TimeSpan.FromSeconds(1)));
			// 120 ms at 20 characters a second reveals 2, and the next one is drawn as well.
			Assert.Equal(3, DrawnColumns(gd, text, TimeSpan.FromSeconds(1.12)));
			// At 2 s, 1 s x 20 characters is well past 5, so every glyph shows.
			Assert.Equal(5, DrawnColumns(gd, text, TimeSpan.FromSeconds(2)));
		}

		/// <summary>Draws the string into a render target and counts the glyphs drawn (each is 3 lit columns).</summary>
		static int DrawnColumns(GraphicsDevice gd, SpriteString text, TimeSpan time)
		{
			using (var target = new RenderTarget2D(gd, 32, 8))
			using (var batch = new SpriteBatch(gd))
			{
				gd.SetRenderTarget(target);
				// Cleared to transparent so that only glyph pixels carry alpha.
				gd.Clear(Color.Transparent);
				batch.Begin();
				text.Draw(batch, time);
				batch.End();
				gd.SetRenderTarget(null);
				var data = new Color[32 * 8];
				target.GetData(data);
				int lit = 0;
				// Only the first 32 entries, the top row, are scanned; each glyph lights 3
				// columns, so lit / 3 counts glyphs.
				for (int x = 0; x < 32; x++)
					if (data[x].A > 0) lit++;
				return lit / 3;
			}
		}
	}
}
