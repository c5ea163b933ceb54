using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna
{
    /// <summary>
    /// A texture and the region of it that is drawn, through the SpriteBatch extensions.
    /// </summary>
    public class SourceTexture
    {
        private Texture2D texture;
        private Rectangle source;

        /// <summary>
        /// The region is the whole texture.
        /// </summary>
        public SourceTexture(Texture2D texture)
        {
            this.texture = texture;
            this.source = texture.Bounds;
        }

        public Texture2D Texture
        {
            get { return texture; }
        }

        public Rectangle Source
        {
            get { return source; }
        }

        public int Width
        {
            get { return source.Width; }
        }

        public int Height
        {
            get { return source.Height; }
        }
    }
}
