#region Using

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using PixelCrash.Entities;
using PixelCrash.Maps;
using Indigo.Framework;
using Indigo.Framework.Xna;
using Indigo.Framework.Random;

#endregion

namespace PixelCrash.AI
{
	public class MediumAI : BaseAI
	{
		#region Variables

		// Track timers
		private TimeSpan curTime = TimeSpan.Zero;
		private bool idle = true;

		// This allows the mobile to move for a fixed time and idle for a fixed time
		private TimeSpan moveTime;
		private TimeSpan idleTime;
		private TimeSpan? nextTime;

		#endregion

		#region Constructor

		/// <summary>
		/// Medium AI capable of sweeping patterns with a Remote AI to direct it.
		/// </summary>
		public MediumAI(Mobile parent, Mobile target, TimeSpan moveTime, TimeSpan idleTime,
			Random random) : base(parent, target, random)
		{
			this.moveTime = moveTime;
			this.idleTime = idleTime;
			nextTime = null;

			// Patterns added here come after any added by the base constructor.
			Patterns.Add(new SpiralPattern(random));
		}

		#endregion

		#region AI

		public override void Update(TimeSpan elapsed)
		{
			base.Update(elapsed);

			// In case the first time wasn't initialized
			if (nextTime == null)
				nextTime = idle ? RandomTime(idleTime) : RandomTime(moveTime);

			// Rotate the mobile in just cool decoration
			parent.Rotation += (float)(elapsed.TotalSeconds % 1 * Math.PI * 2);
			
			// Keep the rotation angle within MathHelper.TwoPi
			if (parent.Rotation > MathHelper.TwoPi)
				parent.Rotation -= MathHelper.TwoPi;

			// Update time
			curTime += elapsed;

			// Should we switch modes?
			if (curTime >= nextTime && !isFiring)
			{
				// Carrying over the extra time keeps the switch timing from drifting across
				// frames.
				curTime -= (TimeSpan)nextTime;
				idle = !idle;

				// Reset time to be used for the new mode
				nextTime = idle ? RandomTime(idleTime) : RandomTime(moveTime);

				// Send to new, random location
				if (!idle)
				{
					// This makes the mobile always move away from the middle of the screen
					Vector2 offset = new Vector2((parent.X / Room.DefaultWidth - 0.5f) * 2, (parent.Y / Room.DefaultHeight - 0.5f) * 2);
					parent.MoveTowards(RandomVector.Vector2(random) - offset, true);
				}
				else // Idle mode
				{
					parent.Stop();
				}
			}
			
			// Stay still while firing
			if (isFiring)
				parent.Stop();
		}

		#endregion
	}
}
