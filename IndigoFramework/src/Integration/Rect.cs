/*
 * One rectangle type that can stand in wherever either library's rectangle is expected. Each
 * conversion copies the four integers field by field, so nothing is rounded or lost in either
 * direction.
 */
namespace Indigo.Framework.Integration
{
    /// <summary>
    /// A rectangle that converts implicitly to and from both the XNA and the System.Drawing one.
    /// </summary>
    public struct Rect
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rect(int x, int y, int width, int height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// C# applies at most one user-defined conversion, so going from an XNA rectangle to a
        /// System.Drawing one needs an explicit cast to Rect in between.
        /// </summary>
        public static implicit operator Rect(Microsoft.Xna.Framework.Rectangle r)
        {
            return new Rect(r.X, r.Y, r.Width, r.Height);
        }

        public static implicit operator Rect(System.Drawing.Rectangle r)
        {
            return new Rect(r.X, r.Y, r.Width, r.Height);
        }

        public static implicit operator Microsoft.Xna.Framework.Rectangle(Rect r)
        {
            return new Microsoft.Xna.Framework.Rectangle(r.X, r.Y, r.Width, r.Height);
        }

        public static implicit operator System.Drawing.Rectangle(Rect r)
        {
            return new System.Drawing.Rectangle(r.X, r.Y, r.Width, r.Height);
        }
    }
}
