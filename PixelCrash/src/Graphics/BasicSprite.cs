/*
 * Draws one whole texture stretched to a requested width and height, rotated about the texture's
 * center, and always reports frame index 0.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Indigo.Framework.Xna;

namespace PixelCrash.Graphics
{
	public class BasicSprite : ISprite
	{
		private SourceTexture texture;

		public BasicSprite(SourceTexture texture)
		{
			this.texture = texture;
		}

		public void Draw(SpriteBatch batch, Vector2 pos, Color? color, int width, int height,
            float rotation = 0)
        {
            Vector2 center = new Vector2(texture.Width / 2f, texture.Height / 2f);
            // Draw puts the origin, given in texture pixels, at the destination location, so
            // shifting pos by the same center keeps pos as the top-left when sizes match; a 32x32
            // texture at (100,100) centers at (116,116).
            pos += center;

            Rectangle destination = new Rectangle(0, 0, width, height);
            destination.Location = new Point((int)pos.X, (int)pos.Y);

            // A null color falls back to white, which draws the texture untinted.
            batch.Draw(texture, destination, null, color.HasValue ? color.Value : Color.White,
                rotation, center, SpriteEffects.None, 0);
        }

		public float Width
		{
			get { return texture.Width; }
		}

		public float Height
		{
			get { return texture.Height; }
		}

		public int TextureIndex
		{
			get { return 0; }
		}
	}
}
