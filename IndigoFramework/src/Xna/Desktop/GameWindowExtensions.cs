using Microsoft.Xna.Framework;

namespace Indigo.Framework.Xna.Desktop
{
    /// <summary>Window placement on the desktop.</summary>
    public static class GameWindowExtensions
    {
        public static void SetPosition(this GameWindow window, Point position)
        {
            window.Position = position;
        }

        /// <summary>The window's bounds on the desktop.</summary>
        public static Rectangle GetForm(this GameWindow window)
        {
            return window.ClientBounds;
        }
    }
}
