/*
 * A PowerEase with 3.0 passed to its base, together with the mode as given.
 */
namespace Indigo.Framework.Easing
{
    public class CubicEase : PowerEase
    {
        public CubicEase(EaseMode? mode = null)
            : base(3.0d, mode)
        {

        }
    }
}
