/*
 * Draws an arrow button from one up-pointing texture, sized to that texture, flipping it
 * vertically when it faces down so one image serves both directions.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    public enum ScrollButtonFacing
    {
        Up,
        Down
    }

    /// <summary>
    /// An arrow button; the texture points up and is flipped for Down.
    /// </summary>
    public class ScrollButton : ImageWidget
    {
        private ScrollButtonFacing facing;

        public ScrollButton(SourceTexture texture, int x, int y, ScrollButtonFacing facing)
            : base(texture, x, y)
        {
            this.facing = facing;
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            // Down mirrors the texture top to bottom; Up draws it unchanged.
            SpriteEffects effects = facing == ScrollButtonFacing.Down ? SpriteEffects.FlipVertically : SpriteEffects.None;
            // Same stretched, opacity-tinted draw as ImageWidget, with zero rotation, origin and
            // depth, so only the flip differs.
            batch.Draw(texture, new Rectangle(x, y, Width, Height), null, Color.White * Opacity, 0f, Vector2.Zero, effects, 0f);
        }
    }
}
