/*
 * Turns an XNA Viewport's position and size into a Rectangle, used for comparing and passing
 * viewport bounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna
{
    public static class ViewportExtensions
    {
        public static Rectangle ToRectangle(this Viewport viewport)
        {
            return new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);
        }
    }
}
