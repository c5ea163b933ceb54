using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// Draws a texture stretched over its area. The texture is read on every draw, so subclasses
    /// may swap it.
    /// </summary>
    public class ImageWidget : Widget
    {
        protected SourceTexture texture;

        public ImageWidget(SourceTexture texture, int x, int y)
            : this("", texture, x, y) { }

        public ImageWidget(string name, SourceTexture texture, int x, int y)
            : this(name, texture, x, y, texture.Width, texture.Height) { }

        public ImageWidget(string name, SourceTexture texture, int x, int y, int width, int height)
            : base(name, x, y, width, height)
        {
            this.texture = texture;
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            batch.Draw(texture, new Rectangle(x, y, Width, Height), null, Color.White * Opacity);
        }
    }
}
