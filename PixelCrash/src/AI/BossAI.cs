/*
 * Alternates the parent between idle and moving phases of random length and registers two firing
 * patterns. Update must run each frame with the elapsed time. A phase switch waits while the AI is
 * firing, so the timer keeps running and the switch fires as soon as firing ends.
 */
using System;

using PixelCrash.Maps;

using Microsoft.Xna.Framework;

using Indigo.Framework.Xna;

namespace PixelCrash.AI
{
	public class BossAI : BaseAI
	{
		private TimeSpan moveTime;
		private TimeSpan idleTime;

		private TimeSpan? nextTime;
		private TimeSpan curTime = TimeSpan.Zero;

		/// <summary>
		/// Starts idle, so the first interval comes from idleTime.
		/// </summary>
		private bool idle = true;

		public BossAI(Entities.Mobile parent, Entities.Mobile target, TimeSpan moveTime, TimeSpan idleTime, Random random)
			: base(parent, target, random)
		{
			this.moveTime = moveTime;
			this.idleTime = idleTime;

			nextTime = null;

			// available patterns
			Patterns.Add(new SinePincerPattern(random, 15));
			Patterns.Add(new PinwheelPattern(random, 30));
		}

		public override void Update(TimeSpan elapsed)
		{
			base.Update(elapsed);

			if (nextTime == null)
				nextTime = idle ? RandomTime(idleTime) : RandomTime(moveTime);

			curTime += elapsed;
			if (curTime >= nextTime && !isFiring)
			{
				// Subtracting instead of zeroing keeps the overshoot: with a 1s interval and
				// curTime at 1.008s, 0.008s carries into the next phase.
				curTime -= (TimeSpan)nextTime;

				idle = !idle;
				nextTime = idle ? RandomTime(idleTime) : RandomTime(moveTime);

				if (!idle)
				{
					// Maps position to about -1..1 per axis. For example, X at three quarters of
					// the room width gives 0.5, and subtracting it biases the random heading back
					// toward the room center.
					var mod = new Vector2((parent.X / Room.DefaultWidth - 0.5f) * 2, (parent.Y / Room.DefaultHeight - 0.5f) * 2);
					parent.MoveTowards(RandomVector.Vector2(random) - mod, true);
				}
				else
					parent.Stop();
			}

			if (isFiring)
				parent.Stop();
		}
	}
}
