/*
 * Fires a three-way spread each call: a centre shot that wobbles along a sine, flanked by shots
 * turned a quarter of pi either side, until the volley's shot count is reached.
 */
using Indigo.Framework.Xna;
using Microsoft.Xna.Framework;
using PixelCrash.Entities;
using System;

namespace PixelCrash.AI
{
	public class SinePincerPattern : BulletPattern
	{
		int count = 0;
		bool firing;
		Vector2 target;

		public SinePincerPattern(Random random, int maxCount = 15) : base(random)
		{
			this.maxCount = maxCount;
			this.Multiplier = 8;
		}

		public override bool Fire(Mobile from, Mobile to)
		{
			// The aim is captured on a volley's first shot and kept, so all shots in the volley
			// share it.
			if (target == Vector2.Zero)
				target = to.GetCenter() - from.GetCenter();
			count++;
			// With maxCount 15 the fourteenth call ends the volley and resets the count.
			if (count >= (maxCount - 1))
			{
				count = 0;
				this.firing = false;
			}
			else this.firing = true;
			Vector2 dest = target;
			// Sways the centre shot by at most 0.25 radians as FireTime advances.
			dest = Vector2Extensions.Rotate(dest, ((float)Math.Sin(this.FireTime.TotalSeconds * (float)Math.PI * 25)) / 4);
			Vector2 left = Vector2Extensions.Rotate(dest, (float)Math.PI / 4);
			Vector2 right = Vector2Extensions.Rotate(dest, -(float)Math.PI / 4);
			Fire(from, dest, true);
			Fire(from, left, true);
			Fire(from, right, true);
			if (!firing)
				target = Vector2.Zero;
			return !firing;
		}
	}
}
