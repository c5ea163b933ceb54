#region Using

using System;
using System.Linq;
using Indigo.Framework;
using Indigo.Framework.Xna;
using Indigo.Framework.Random;
using Microsoft.Xna.Framework;
using PixelCrash.Entities;

#endregion

namespace PixelCrash.AI
{
	public class PinwheelPattern : BulletPattern
	{
		#region Variables
		
		// We track this to mark when the pattern has ended and to stop even-firing after the second fire set
		private int count;
		private bool firing;

		// Where the projectiles will be launched towards
		private Vector2 target;

		// How many distinct directions we can fire in
		private int directions = 1;
		
		#endregion

		#region Constructor

		/// <summary>
		/// A volley is maxCount - 1 fire calls, and the last of them ends it.
		/// </summary>
		public PinwheelPattern(Random random, int maxCount = 30) : base(random)
		{
			this.maxCount = maxCount;
			target = Vector2.Zero;
			Multiplier = 20;
		}

		#endregion

		#region AI

		/// <summary>
        /// Not all BulletPatterns need information for both from and to but having it
        /// provides us more flexibility instead of being limited to the from-to Angle.
        /// </summary>
		/// <param name="from">Firing mobile.</param>
        /// <param name="to">Targeted mobile.</param>
        /// <returns>Status is the pattern complete?</returns>
        public override bool Fire(Mobile from, Mobile to)
		{
			// Pick an angle to rotate from
			if (target == Vector2.Zero)
				target = RandomVector.Vector2(random);

			// Count the fire
			count++;

			// Count the fire before, and if this is the last one, cancel the effects
			if (count >= maxCount - 1)
			{
				count = 0;
				firing = false;
			}
			else firing = true;

			// Rotate the target vector so we fire in a new direction
			target = Vector2Extensions.Rotate(target, 0.5f);

			// Fire in the target direction
			Fire(from, from.GetCenter() + target, false);

			// Since we count that as one direction, we skip it since it's already been fired
			for (int i = 0; i < directions - 1; i++)
			{
				// Extra shots are spaced evenly round the circle; 4 directions puts them at 90,
				// 180 and 270 degrees from the target.
				Vector2 circle = Vector2Extensions.Rotate(target, (float)((i + 1) * ((Math.PI * 2) / directions)));
				Fire(from, from.GetCenter() + circle, false);
			}

			// The volley is over: the next call picks a new angle
			if (!firing)
				target = Vector2.Zero;

			// Enough to indicate we're finished if we are
			return !firing;
		}

		#endregion

		#region Accessors

		public int Directions
		{
			get { return directions; }
			set { directions = value; }
		}

		#endregion
	}
}
