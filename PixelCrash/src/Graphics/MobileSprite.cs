using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Indigo.Framework.Xna;

namespace PixelCrash.Graphics
{
    public class MobileSprite : ISprite
    {
		// Each texture is essentially a frame of a very short-lived animation
		// This can be changed to make cool animations for Mobile objects to utilize
        private SourceTexture[] textures;
        private int textureIndex = 0;

        public MobileSprite(SourceTexture[] textures)
        {
            this.textures = textures;
        }

        public void Draw(SpriteBatch batch, Vector2 pos, Color? color, int width, int height,
            float rotation = 0)
        {
            SourceTexture texture = textures[textureIndex];
            
            // The rotation origin is measured in texture pixels, while the shift below uses the
            // size drawn, so the two match only when width and height equal the texture size.
            Vector2 center = new Vector2(Width / 2, Height / 2);
            // Integer division drops the half pixel for odd sizes, so 33 shifts by 16.
            pos += new Vector2(width / 2, height / 2);
            Rectangle destination = new Rectangle((int)pos.X, (int)pos.Y, width, height);

            batch.Draw(texture, destination, null, color.HasValue ? color.Value : Color.White,
                rotation, center, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Set the active texture using an index.
        /// </summary>
        /// <param name="index">Index of the texture.</param>
        public void SetTexture(int index)
        {
            // An index outside the array or naming no texture is ignored and the current frame is kept.
            if (index >= 0 && index < textures.Length && textures[index] != null)
                textureIndex = index;
        }

        public float Width
        {
            get { return textures[textureIndex].Width; }
        }

        public float Height
        {
            get { return textures[textureIndex].Height; }
        }

        public int TextureIndex
        {
            get { return textureIndex; }
        }
    }
}
