/*
 * Horizontal and vertical placement choices, paired into an immutable TextAlign value with
 * ready-made top-left and centered presets.
 */
namespace Indigo.Framework.Xna.GUI.Widgets
{
    public enum HorizontalAlign
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAlign
    {
        Top,
        Center,
        Bottom
    }

    /// <summary>
    /// Where a Label places its text inside its padded area.
    /// </summary>
    public struct TextAlign
    {
        public static readonly TextAlign TopLeft = new TextAlign(HorizontalAlign.Left, VerticalAlign.Top);
        public static readonly TextAlign Center = new TextAlign(HorizontalAlign.Center, VerticalAlign.Center);

        public TextAlign(HorizontalAlign horizontal, VerticalAlign vertical)
        {
            Horizontal = horizontal;
            Vertical = vertical;
        }

        /// <summary>
        /// Get-only, so a TextAlign never changes after construction; default(TextAlign) is Left
        /// and Top, the zero-valued members.
        /// </summary>
        public HorizontalAlign Horizontal { get; }
        public VerticalAlign Vertical { get; }
    }
}
