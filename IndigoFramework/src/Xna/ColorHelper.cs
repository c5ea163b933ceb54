/*
 * Builds an XNA Color from hue, saturation and value through HSV.ToRGB's float channels, with
 * alpha left opaque.
 */
using Microsoft.Xna.Framework;

using Indigo.Framework.Imaging;

namespace Indigo.Framework.Xna
{
    public static class ColorHelper
    {
        public static Color FromHSV(float h, float s, float v)
        {
            float red = 0f;
            float green = 0f;
            float blue = 0f;

            HSV.ToRGB(h, s, v, out red, out green, out blue);

            return new Color(red, green, blue);
        }
    }
}
