using Microsoft.Xna.Framework;

namespace Indigo.Framework.Xna
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Blends from color (amount 0) to other (amount 1).
        /// </summary>
        public static Color Mix(this Color color, Color other, float amount)
        {
            return Color.Lerp(color, other, amount);
        }
    }
}
