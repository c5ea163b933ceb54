/*
 * Back easing curve: t cubed minus a sine dip scaled by the amplitude, so the output drops below
 * zero before it climbs to one.
 */
using System;

namespace Indigo.Framework.Easing
{
    public class BackEase : EasingFormula
    {
        private double a;

        public BackEase(double amplitude = 1.0, EaseMode? mode = null)
            : base(mode)
        {
            this.a = amplitude;
        }

        protected override double Formula(double t)
        {
            // At t=0 this gives 0, and at t=1 the sine term is about zero, so the result is 1.
            return Math.Pow(t, 3.0) - t * a * Math.Sin(t * Math.PI);
        }

        public double Amplitude
        {
            get { return a; }
            set { a = value; }
        }
    }
}
