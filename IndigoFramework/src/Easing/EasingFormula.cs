namespace Indigo.Framework.Easing
{
    /// <summary>
    /// Base of the easers. Formula is the ease-in curve from 0 to 1; Ease applies it as the mode
    /// says, the way WPF's easing functions do. Without a mode the easer eases out.
    /// </summary>
    public abstract class EasingFormula
    {
        private EaseMode mode;

        protected EasingFormula(EaseMode? mode)
        {
            this.mode = mode ?? EaseMode.Out;
        }

        protected abstract double Formula(double t);

        public double Ease(double t)
        {
            switch (mode)
            {
                case EaseMode.In:
                    return Formula(t);
                case EaseMode.Out:
                    return 1 - Formula(1 - t);
                default:
                    return t < .5 ? Formula(t * 2) / 2 : (1 - Formula(2 - t * 2)) / 2 + .5;
            }
        }
    }
}
