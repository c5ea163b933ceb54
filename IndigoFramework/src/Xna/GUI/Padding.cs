namespace Indigo.Framework.Xna.GUI
{
    /// <summary>
    /// Space kept free inside a widget's edges, in pixels.
    /// </summary>
    public struct Padding
    {
        public Padding(int all)
            : this(all, all, all, all) { }

        public Padding(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}
