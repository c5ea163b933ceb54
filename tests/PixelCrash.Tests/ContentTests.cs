/*
 * Loads the game's shipped font and shader content through the shared device fixture and checks
 * what it produces: each font face's style flags, glyph table and measured widths, and that the
 * post effect reacts to its Time parameter while the tint effect colours what it draws. Draw
 * renders a white square into a small render target and reads the pixels back, so effects are
 * compared by their output and not by their settings.
 */
using System.Linq;
using Indigo.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TextureFontLib;
using Xunit;

namespace PixelCrash.Tests
{
	[Collection("Device")]
	public class ContentTests
	{
		readonly DeviceFixture fixture;

		public ContentTests(DeviceFixture fixture)
		{
			this.fixture = fixture;
		}

		[Theory]
		[InlineData("Bitstream Vera Sans", false, false)]
		[InlineData("Bitstream Vera Sans Bold", true, false)]
		[InlineData("Bitstream Vera Sans Italic", false, true)]
		[InlineData("Bitstream Vera Sans BoldItalic", true, true)]
		public void FontFacesLoadAndMeasureByTheirGlyphs(string face, bool bold, bool italic)
		{
			// The font is built from two assets: an info asset named after the face plus " Info",
			// and a texture named after the face alone.
			var font = new TextureFont(fixture.Game.Content.Load<TextureFontInfo>(face + " Info"), fixture.Game.Content.Load<Texture2D>(face));
			Assert.Equal(new[] { bold, italic }, new[] { font.FontInfo.Bold, font.FontInfo.Italic });
			Assert.Equal(font.CharNum, font.Glyphs.Count);
			// Every glyph rectangle must lie wholly inside the texture, so drawing a glyph never
			// samples past the texture's edges.
			Assert.All(font.Glyphs.Values, g => Assert.True(g.X >= 0 && g.Y >= 0 && g.X + g.Width <= font.Texture.Width && g.Y + g.Height <= font.Texture.Height));
			const string text = "Pixel Crash?";
			// The measured width must equal the plain sum of the advances, so CalcWidth adds
			// nothing between characters for this text.
			Assert.Equal(text.Sum(c => font.Glyphs[c].Advance), font.CalcWidth(text));
			Assert.True(font.Glyphs[' '].Advance > 0 && font.Glyphs['?'].Advance > 0);
		}

		[Fact]
		public void PostTakesItsTimeAndTintDrawsTheSpritesColour()
		{
			Effect post = fixture.Game.Content.LoadEffect("post");
			post.Parameters["Time"].SetValue(2.5f);
			Assert.Equal(2.5f, post.Parameters["Time"].GetValueSingle());
			// Time 0 and Time 0.05 must give different pixels; drawing in white keeps the sprite
			// colour from hiding the effect's change.
			Color[] still = Draw(post, 0f, Color.White), moved = Draw(post, .05f, Color.White);
			Assert.NotEqual(still, moved);
			Assert.All(Draw(fixture.Game.Content.LoadEffect2D("tint"), 0f, Color.Red), c => Assert.Equal(Color.Red, c));
		}

		/// <summary>A white square drawn in the colour through the effect, as MainGame draws its screen.</summary>
		Color[] Draw(Effect effect, float time, Color color)
		{
			GraphicsDevice gd = fixture.GraphicsDevice;
			// Only effects that expose a Time parameter get it set; any other effect is drawn as
			// loaded.
			if (effect.Parameters["Time"] != null)
				effect.Parameters["Time"].SetValue(time);
			using (var white = new Texture2D(gd, 1, 1))
			using (var target = new RenderTarget2D(gd, 4, 8))
			using (var batch = new SpriteBatch(gd))
			{
				white.SetData(new[] { Color.White });
				// The square covers the whole 4×8 target, so every one of the 32 pixels read back
				// comes from the effect.
				gd.SetRenderTarget(target);
				gd.Clear(Color.Black);
				batch.Begin(SpriteSortMode.Immediate, effect: effect);
				batch.Draw(white, new Rectangle(0, 0, 4, 8), color);
				batch.End();
				// Switching back to the back buffer before GetData lets the target's contents be
				// read, and leaves the device drawing to the screen once the target is disposed.
				gd.SetRenderTarget(null);
				var data = new Color[32];
				target.GetData(data);
				return data;
			}
		}
	}
}
