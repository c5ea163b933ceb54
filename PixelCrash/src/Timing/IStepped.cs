/*
 * Contract for advancing by a given step time and for interpolating by an alpha factor.
 */
using System;

namespace PixelCrash.Timing
{
	public interface IStepped
	{
		void Step(TimeSpan stepTime);
		void Interpolate(float alpha);
	}
}
