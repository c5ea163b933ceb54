/*
 * Drives the parent through the same timed idle/move cycle with a single bullet pattern. Phase
 * changes are held back while isFiring is set, and the entity is kept still while it fires.
 */
using PixelCrash.Maps;

using System;

using Microsoft.Xna.Framework;

using Indigo.Framework.Xna;

namespace PixelCrash.AI
{
	public class EasyAI : BaseAI
	{
		private TimeSpan moveTime;
		private TimeSpan idleTime;

		/// <summary>
		/// Null until the first Update, which draws the opening idle interval there rather than in
		/// the constructor.
		/// </summary>
		private TimeSpan? nextTime;
		private TimeSpan curTime = TimeSpan.Zero;

		private bool idle = true;

		public EasyAI(Entities.Mobile parent, Entities.Mobile target, TimeSpan moveTime, TimeSpan idleTime, Random random)
			: base(parent, target, random)
		{
			this.moveTime = moveTime;
			this.idleTime = idleTime;

			nextTime = null;

			// available patterns
			Patterns.Add(new BulletPattern(random));
		}

		public override void Update(TimeSpan elapsed)
		{
			base.Update(elapsed);

			if (nextTime == null)
				nextTime = idle ? RandomTime(idleTime) : RandomTime(moveTime);

			curTime += elapsed;
			if (curTime >= nextTime && !isFiring)
			{
				// Keeps leftover time, so frame overshoot is not lost between phases.
				curTime -= (TimeSpan)nextTime;

				idle = !idle;
				nextTime = idle ? RandomTime(idleTime) : RandomTime(moveTime);

				if (!idle)
				{
					var mod = new Vector2((parent.X / Room.DefaultWidth - 0.5f) * 2, (parent.Y / Room.DefaultHeight - 0.5f) * 2);
					parent.MoveTowards(RandomVector.Vector2(random) - mod, true);
				}
				else
					parent.Stop();
			}

			// Runs after any phase switch, so firing always overrides a move started in the same
			// frame.
			if (isFiring)
				parent.Stop();
		}
	}
}
