using System;

using Indigo;

using Microsoft.Xna.Framework;

namespace Indigo.Framework.Easing
{
	/// <summary>
	/// Easer for a circular curve.
	/// </summary>
	public class CircleEase : EasingFormula
	{

		/// <summary>
		/// Creates a circular easer.
		/// </summary>
		/// <param name="mode">The ease mode to use. Ease In/Out or Out/In.</param>
		public CircleEase(EaseMode? mode = null)
			: base(mode)
		{
		}

		protected override double Formula(double t)
		{
			// Quarter circle: 0 at t=0 and 1 at t=1. With t=0.5, 1 - sqrt(0.75) is about 0.13. For
			// |t| > 1 the square root is NaN.
			return 1 - Math.Sqrt(1 - t * t);
		}
	}
}
