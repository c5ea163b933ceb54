/*
 * Extension methods that forward Vector2 rotation queries and rotations to VectorMath, so they can
 * be called on the vector itself.
 */
using Microsoft.Xna.Framework;

namespace Indigo.Framework.Xna
{
    public static class Vector2Extensions
    {
        public static float GetRotation(this Vector2 vector)
        {
            return VectorMath.GetRotation(vector);
        }

        public static Vector2 Rotate(this Vector2 vector, float angle)
        {
            return VectorMath.RotateVector(vector, angle);
        }
    }
}
