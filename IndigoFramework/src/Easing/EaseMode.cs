/*
 * Picks how EasingFormula.Ease applies its curve: at the start, at the end, or both halves.
 */
namespace Indigo.Framework.Easing
{
    public enum EaseMode
    {
        In,
        Out,
        InOut
    }
}
