/*
 * Alignment values; BOTTOM shares LEFT's number and TOP shares RIGHT's.
 */
namespace TextureFontLib
{
    public enum FontAlign
    {
        LEFT = 0,
        CENTER = 1,
        RIGHT = 2,

        BOTTOM = 0,
        TOP = 2,
    }
}
