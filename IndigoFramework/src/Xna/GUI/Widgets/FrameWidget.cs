using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// A panel filled with one colour that clips its children to its area.
    /// </summary>
    public class FrameWidget : Widget
    {
        /// <summary>Shared 1x1 white texture, created on first draw.</summary>
        private static Texture2D pixel;

        private Color color;

        public FrameWidget(Color color, int x, int y, int width, int height)
            : this("", color, x, y, width, height) { }

        public FrameWidget(string name, Color color, int x, int y, int width, int height)
            : base(name, x, y, width, height)
        {
            this.color = color;
            EnforceClipping = true;
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            if (pixel == null || pixel.IsDisposed)
            {
                pixel = new Texture2D(GuiManager.GraphicsDevice, 1, 1);
                pixel.SetData(new[] { Color.White });
            }
            batch.Draw(pixel, new Rectangle(x, y, Width, Height), color * Opacity);
        }
    }
}
