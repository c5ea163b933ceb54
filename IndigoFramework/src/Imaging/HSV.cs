/*
 * Converts hue, saturation and value to red, green and blue; hue is in degrees and is wrapped into
 * 0 up to 360, and the outputs share the scale of v, since nothing is clamped.
 */
using System;

namespace Indigo.Framework.Imaging
{
    public static class HSV
    {
        public static void ToRGB(float h, float s, float v, out float r, out float g, out float b)
        {
            var rFactor = 0.0f;
            var gFactor = 0.0f;
            var bFactor = 0.0f;

            // Repeated steps of 360 bring any finite hue into range, such as -30 to 330.
            while (h < 0)
            {
                h += 360;
            }
            while (h >= 360)
            {
                h -= 360;
            }

            // A value of zero gives black, and zero saturation gives grey at level v, before hue
            // is used at all.
            if (v <= 0)
            {
                rFactor = gFactor = bFactor = 0;
            }
            else if (s <= 0)
            {
                rFactor = gFactor = bFactor = v;
            }
            else
            {
                // Hue is split into six 60-degree sectors: i picks the sector and f is the
                // position inside it.
                float hf = h / 60.0f;
                int i = (int)Math.Floor(hf);
                float f = hf - i;
                // pv, qv and tv are the lowest, falling and rising channel levels; for h=90, s=1,
                // v=1 this gives i=1, f=0.5, pv=0, qv=0.5, tv=0.5, so case 1 yields r=0.5, g=1,
                // b=0.
                float pv = v * (1 - s);
                float qv = v * (1 - s * f);
                float tv = v * (1 - s * (1 - f));
                switch (i)
                {
                    case 0: //rojo dominante
                        rFactor = v;
                        gFactor = tv;
                        bFactor = pv;
                        break;
                    case 1: //verde
                        rFactor = qv;
                        gFactor = v;
                        bFactor = pv;
                        break;
                    case 2:
                        rFactor = pv;
                        gFactor = v;
                        bFactor = tv;
                        break;
                    case 3: //azul
                        rFactor = pv;
                        gFactor = qv;
                        bFactor = v;
                        break;
                    case 4:
                        rFactor = tv;
                        gFactor = pv;
                        bFactor = v;
                        break;
                    case 5: //rojo
                        rFactor = v;
                        gFactor = pv;
                        bFactor = qv;
                        break;
                    case 6: 
                        rFactor = v;
                        gFactor = tv;
                        bFactor = pv;
                        break;
                    case -1:
                        rFactor = v;
                        gFactor = pv;
                        bFactor = qv;
                        break;
                    default:
                        rFactor = gFactor = bFactor = v;
                        break;
                }
            }

            r = rFactor;
            g = gFactor;
            b = bFactor;
        }
    }
}
