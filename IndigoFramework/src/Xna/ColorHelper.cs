using Microsoft.Xna.Framework;

using Indigo.Framework.Imaging;

namespace Indigo.Framework.Xna
{
    public static class ColorHelper
    {
        public static Color FromHSV(float h, float s, float v)
        {
            float red = 0f;
            float blue = 0f;
            float green = 0f;

            // Arguments are passed in red, blue, green order and then forwarded to Color in the
            // same order.
            HSV.ToRGB(h, s, v, out red, out blue, out green);

            return new Color(red, blue, green);
        }
    }
}
