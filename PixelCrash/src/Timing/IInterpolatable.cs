/*
 * Sets the implementer's state by blending two values of T by an alpha factor.
 */
namespace PixelCrash.Timing
{
	public interface IInterpolatable<T>
	{
		void Interpolate(T from, T to, float alpha);
	}
}
