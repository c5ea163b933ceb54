/*
 * Eases by raising progress t to a settable power, passing the optional EaseMode to EasingFormula.
 */
using System;

namespace Indigo.Framework.Easing
{
    public class PowerEase : EasingFormula
    {
        protected double p;

        public PowerEase(double power, EaseMode? mode = null)
            : base(mode)
        {
            this.p = power;
        }

        protected override double Formula(double t)
        {
            // For example t = 0.5 with power 2 gives 0.25, and power 3 gives 0.125.
            return Math.Pow(t, p);
        }

        public double Power
        {
            get { return this.p; }
            set { this.p = value; }
        }
    }
}
