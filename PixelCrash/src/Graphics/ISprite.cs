/*
 * Contract for something drawable at a position with optional tint, target width and height, and
 * rotation (zero by default), that also exposes its size and texture index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PixelCrash.Graphics
{
	public interface ISprite
	{
		void Draw(SpriteBatch batch, Vector2 pos, Color? color, int width, int height, float rotation = 0.0f);

		float Width { get; }
		float Height { get; }
		int TextureIndex { get; }
	}
}
