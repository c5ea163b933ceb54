using System;

using Microsoft.Xna.Framework;

namespace Indigo.Framework.Xna
{
    public static class VectorMath
    {
        /// <summary>
        /// The angle of the vector in radians from the positive X axis, in [-π, π].
        /// </summary>
        public static float GetRotation(Vector2 vector)
        {
            return (float)Math.Atan2(vector.Y, vector.X);
        }

        /// <summary>
        /// The vector turned by angle radians, from X toward Y.
        /// </summary>
        public static Vector2 RotateVector(Vector2 vector, float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            return new Vector2(vector.X * cos - vector.Y * sin, vector.X * sin + vector.Y * cos);
        }
    }
}
