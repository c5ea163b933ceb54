using System;

using Indigo;

using Microsoft.Xna.Framework;

namespace Indigo.Framework.Xna
{
	/// <summary>
	/// Has methods for generating random unit vectors.
	/// </summary>
	public static class RandomVector
	{

		/// <summary>
		/// Generates a random 2 dimensional unit vector.
		/// </summary>
		/// <param name="random">The RNG to use. If null, the framework's Mersenne Twister will be used.</param>
		/// <returns>The random vector.</returns>
		public static Vector2 Vector2(System.Random random = null)
		{
			// A new generator is made on every call without a given RNG.
			if (random == null)
			{
				random = new Framework.Random.MersenneTwister();
			}

			// The angle is uniform in [0, 2π) and wrapped to [-π, π]. Cos and sin of one angle
			// always give unit length.
			var angle = MathHelper.WrapAngle((float)(random.NextDouble() * Math.PI * 2));

			return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
		}
	}
}
