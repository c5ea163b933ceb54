using System;

using Indigo;

using Microsoft.Xna.Framework;

namespace Indigo.Framework.Easing
{
	/// <summary>
	/// Easer for an exponential curve.
	/// </summary>
	public class ExponentialEase : EasingFormula
	{

		/// <summary>
		/// Creates an exponential easer.
		/// Needs a nonzero exponent. 2 is a good default.
		/// </summary>
		/// <param name="exponent">The exponent to use for easing. Larger numbers provide more extreme ease at the start or end.</param>
		/// <param name="mode">The ease mode to use. Ease In/Out or Out/In.</param>
		public ExponentialEase(double exponent = 2, EaseMode? mode = null)
			: base(mode)
		{
			this.exponent = exponent;
		}

		private double exponent;

		protected override double Formula(double t)
		{
			// Scales e^(k*t) - 1 by e^k - 1 so that t=0 maps to 0 and t=1 maps to 1. With k=2 and
			// t=0.5, (e - 1)/(e^2 - 1) is about 0.27. A zero exponent makes this 0/0.
			return (Math.Exp(exponent * t) - 1) / (Math.Exp(exponent) - 1);
		}

		/// <summary>
		/// Gets or sets the exponent for this easer. 2 is a good default.
		/// </summary>
		public double Exponent
		{
			get
			{
				return exponent;
			}
			set
			{
				exponent = value;
			}
		}
	}
}
