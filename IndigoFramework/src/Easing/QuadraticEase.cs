/*
 * Power ease fixed at 2 (t squared). Its hiding Power property makes the setter protected, but a
 * PowerEase reference still reaches the public one.
 */
namespace Indigo.Framework.Easing
{
    public class QuadraticEase : PowerEase
    {
        public QuadraticEase(EaseMode? mode = null)
            : base(2.0d, mode)
        {

        }

        public new double Power
        {
            get { return this.p; }
            protected set { this.p = value; }
        }
    }
}
