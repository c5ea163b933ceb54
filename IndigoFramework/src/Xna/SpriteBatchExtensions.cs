/*
 * Lets a SourceTexture, a texture plus the region of it that is drawn, go through SpriteBatch's
 * own Draw overloads. Overloads without a source rectangle draw the whole region; those with one
 * pass it through Region, which places it relative to the region. DrawCentered works out a
 * top-left position and draws through the simplest overload.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna
{
    /// <summary>
    /// Draws a SourceTexture as SpriteBatch draws a Texture2D. A source rectangle is taken within
    /// the texture's region; null means the whole region.
    /// </summary>
    public static class SpriteBatchExtensions
    {
        /// <summary>
        /// Moves source by the region's top-left and keeps its size, without clipping to the
        /// region: region at (64, 32) and source (8, 0, 16, 16) give (72, 32, 16, 16).
        /// </summary>
        private static Rectangle Region(SourceTexture texture, Rectangle? source)
        {
            if (!source.HasValue)
                return texture.Source;
            Rectangle r = source.Value;
            r.Offset(texture.Source.X, texture.Source.Y);
            return r;
        }

        public static void Begin(this SpriteBatch batch, SpriteSortMode sortMode, Effect effect)
        {
            // Null blend, sampler, depth-stencil and rasterizer states make SpriteBatch use its
            // defaults.
            batch.Begin(sortMode, null, null, null, null, effect);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position)
        {
            // A white tint leaves the texture's colours unchanged.
            batch.Draw(texture.Texture, position, texture.Source, Color.White);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Color color)
        {
            batch.Draw(texture.Texture, position, texture.Source, color);
        }

        /// <summary>
        /// The whole region is stretched to fill destination.
        /// </summary>
        public static void Draw(this SpriteBatch batch, SourceTexture texture, Rectangle destination, Color color)
        {
            batch.Draw(texture.Texture, destination, texture.Source, color);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Rectangle? source, Color color)
        {
            batch.Draw(texture.Texture, position, Region(texture, source), color);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Rectangle destination, Rectangle? source, Color color)
        {
            batch.Draw(texture.Texture, destination, Region(texture, source), color);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Vector2 position, Rectangle? source, Color color,
            float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            batch.Draw(texture.Texture, position, Region(texture, source), color, rotation, origin, scale, effects, layerDepth);
        }

        public static void Draw(this SpriteBatch batch, SourceTexture texture, Rectangle destination, Rectangle? source, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            batch.Draw(texture.Texture, destination, Region(texture, source), color, rotation, origin, effects, layerDepth);
        }

        /// <summary>
        /// Draws at natural size, centred in area along the axes the options name and at its left
        /// or top edge along the others. A null color draws in white.
        /// </summary>
        public static void DrawCentered(this SpriteBatch batch, CenterOptions options, SourceTexture texture, Rectangle area,
            Color? color = null)
        {
            int x = area.X;
            int y = area.Y;
            // Any option but Vertical centres x and any but Horizontal centres y, so other values
            // centre both. Area width 100 and texture width 31 give (100 - 31) / 2 = 34, so the
            // odd pixel falls on the right; a wider texture gets a negative offset and overhangs
            // both sides.
            if (options != CenterOptions.Vertical)
                x += (area.Width - texture.Width) / 2;
            if (options != CenterOptions.Horizontal)
                y += (area.Height - texture.Height) / 2;
            batch.Draw(texture, new Vector2(x, y), color ?? Color.White);
        }
    }
}
