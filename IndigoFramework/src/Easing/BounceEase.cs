/*
 * Bounce easing curve made of sine arches that widen and grow taller toward t=1. The constructor
 * fixes the first arch's width and height, and Formula walks the arches until it reaches the one
 * holding t.
 */
using System;

namespace Indigo.Framework.Easing
{
    public class BounceEase : EasingFormula
    {
        private int bounces;
        private double bounciness;

        private double baseAmp;
        private double baseLen;

        public BounceEase(int bounces = 3, double bounciness = 2.0, EaseMode? mode = null)
            : base(mode)
        {
            this.bounces = bounces;
            this.bounciness = bounciness;

            baseAmp = 1.0 / (Math.Pow(this.bounciness, this.bounces));

            if (this.bounces > 1)
                baseLen = 1.0 / (Math.Pow(2.0, this.bounces + 1.5) - 1);
            else if (this.bounces == 1)
                baseLen = 0.6;
            else
                baseLen = 1.0;
        }

        protected override double Formula(double t)
        {
            double b = baseLen;
            double curStartX = 0;
            double ampl = baseAmp;

            int i = 0;
            // Each arch is wider (1, 3, 7, 15 times baseLen) and bounciness times taller; 3
            // bounces at 2 end arches near 0.046, 0.185 and 0.509, with heights 1/8, 1/4, 1/2,
            // then 1.
            while (curStartX + b < t)
            {
                curStartX += b;
                ampl *= bounciness;
                i += 1;
                b += Math.Pow(2, i) * baseLen;
            }

            double a;
            // An arch running past 1 is stretched so that t=1 lands on its midpoint, where the
            // sine peaks.
            if (curStartX + b >= 1)
                a = (t - curStartX) / ((1 - curStartX) * 2);
            else
                a = (t - curStartX) / b;

            return Math.Sin(a * Math.PI) * ampl;
        }
    }
}
