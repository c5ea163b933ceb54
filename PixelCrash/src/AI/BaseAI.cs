/*
 * Drives an enemy mobile's shooting and, in the hard variant, its movement; Update is called once
 * per frame. BaseAI waits a randomized cooldown, picks one of its bullet patterns at random, then
 * calls that pattern's Fire at a faster rate until it reports the volley finished. HardAI runs the
 * base firing first, then alternates idle and move phases of random length, holding the mobile
 * still during a volley.
 */
using Indigo.Framework.Xna;
using Microsoft.Xna.Framework;
using PixelCrash.Entities;
using System;
using System.Collections.Generic;

namespace PixelCrash.AI
{
	public class BaseAI
	{
		protected Mobile parent;
		protected Mobile target;
		protected Random random;
		private List<BulletPattern> patterns;

		private BulletPattern curPattern = null;
		protected bool isFiring = false;

		private TimeSpan baseFireCD = TimeSpan.FromSeconds(1.5f);
		private TimeSpan fireCD = TimeSpan.Zero;
		private TimeSpan fireCDTime = TimeSpan.Zero;

		public BaseAI(Mobile parent, Mobile target, Random random)
		{
			this.parent = parent;
			this.target = target;
			this.random = random;
			this.patterns = new List<BulletPattern>();
		}

		/// <summary>
		/// Patterns must hold at least one entry by the time the first cooldown elapses. With
		/// baseFireCD 1.5 s and a Multiplier of 8, shots in a volley come every 0.1875 s.
		/// </summary>
		public virtual void Update(TimeSpan elapsed)
		{
			TimeSpan comp;
			if (fireCD == TimeSpan.Zero)
				fireCD = RandomTime(baseFireCD);
			comp = fireCD;
			if (isFiring)
				comp = TimeSpan.FromSeconds(this.baseFireCD.TotalSeconds / this.curPattern.Multiplier);
			fireCDTime += elapsed;
			if (curPattern == null)
			{
				if (fireCDTime >= comp)
				{
					curPattern = patterns[random.Next(patterns.Count)];
				}
			}
			if (curPattern != null && fireCDTime >= comp)
			{
				// Subtracting rather than zeroing keeps the overshoot, so timing stays even across
				// uneven frames.
				fireCDTime -= comp;
				isFiring = true;
				if (curPattern.Fire(parent, target))
				{
					curPattern.FireTime = TimeSpan.Zero;
					isFiring = false;
					curPattern = null;
					// Zero makes the next call draw a fresh random cooldown.
					fireCD = TimeSpan.Zero;
				}
				else
					curPattern.FireTime += elapsed;
			}
		}

		protected TimeSpan RandomTime(TimeSpan time)
		{
			// The factor runs from 0.5 to 1.5, so 1.5 s becomes 0.75 to 2.25 s.
			return TimeSpan.FromSeconds((random.NextDouble() + .5f) * time.TotalSeconds);
		}

		public List<BulletPattern> Patterns { get { return patterns; } set { patterns = value; } }
	}

	public class HardAI : BaseAI
	{
		TimeSpan moveTime; 
		TimeSpan idleTime;
		TimeSpan? nextTime;
		TimeSpan curTime = TimeSpan.Zero;
		bool idle = true;
		public HardAI(Mobile parent, Mobile target, TimeSpan moveTime, TimeSpan idleTime, Random random) : base(parent, target, random)
		{
			this.moveTime = moveTime;
			this.idleTime = idleTime;
			this.nextTime = null;
			this.Patterns.Add(new SinePattern(this.random, 30));
		}
		
		public override void Update(TimeSpan elapsed)
		{
			base.Update(elapsed);
			if (!nextTime.HasValue)
				nextTime = idle ? RandomTime(idleTime) : RandomTime(moveTime);
			curTime += elapsed;
			// Phases only switch between volleys, so a volley is never cut short by a move.
			if (curTime >= nextTime.Value && !isFiring)
			{
				curTime -= nextTime.Value;
				idle = !idle;
				nextTime = idle ? RandomTime(idleTime) : RandomTime(moveTime);
				if (!idle)
				{
					// Gives about 0.5 on X for a mobile three quarters across the room;
					// subtracting it biases the move back toward the centre.
					var pos = new Vector2(parent.X / Maps.Room.DefaultWidth - 0.5f, parent.Y / Maps.Room.DefaultHeight - 0.5f) * 2;
					parent.MoveTowards(RandomVector.Vector2(random) - pos, true);
				}
				else
				{
					parent.Stop();
				}
			}
			if (isFiring) parent.Stop();
		}
	}
}
