#region Using

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Indigo.Framework;
using Indigo.Framework.Random;
using Indigo.Framework.Xna;
using PixelCrash.AI;
using XColor = Microsoft.Xna.Framework.Color;

#endregion

namespace PixelCrash.Entities
{
	public class EndBoss : DeadPixel
	{
		private List<int> stagePoints;
		private List<Mobile> spawnedMobs;

		private int stage = 0;

		public EndBoss(long? id, Vector2 pos, float maxSpeed = 250f,
			int level = 0, int size = 32, Vector2? target = null, int hitPoints = 4,
			float dmgScalar = 1f) : base(id, pos, maxSpeed, level, size, target, hitPoints, dmgScalar)
		{
			// Each stage spans an eighth of the starting hit points; with 4 hit points that is
			// 0.5, giving thresholds 4, 3, 3, 2, 2, 1, 1 after rounding; the first equals the starting
			// hit points, so the first hit begins stage 1.
			double stageSize = hitPoints / 8d;
			double left = hitPoints;
			// Entry zero is the full hit points, so stage 0 is the starting stage and later
			// entries mark where each new stage begins.
			stagePoints = new List<int> { hitPoints };
			while (left > 0)
			{
				left -= stageSize;
				// The zero threshold is never added, so dying does not start a new stage.
				if (left > 0)
					stagePoints.Add(Calc.Round(left));
			}

			spawnedMobs = new List<Mobile>();
		}

		/// <summary>
		/// Override method to handle mini-boss interactions.
		/// </summary>
		/// <param name="dmg">Damage to deal.</param>
		public override void TakeDamage(float dmg)
		{
			// Killed earlier this step: the death below must not run twice.
			if (hitPoints <= 0)
				return;

			// One large hit may cross several thresholds, so every stage passed is begun in order
			// before the damage is applied.
			while (stage + 1 < stagePoints.Count && hitPoints - dmg * dmgScalar <= stagePoints[stage + 1] && hitPoints >= stagePoints[stage + 1])
				BeginStage(stage + 1);

			// Stages are checked against hit points before this call, since afterwards the
			// crossing can no longer be detected.
			base.TakeDamage(dmg);

			if (hitPoints > 0)
				return;

			// Kill all minions.
			for (int i = spawnedMobs.Count - 1; i >= 0; i--)
				spawnedMobs[i].TakeDamage(spawnedMobs[i].MaxHitPoints * 100);

			// Spawn power ups.
			MersenneTwister random = new MersenneTwister();
			// On death the boss scatters 100 pickups at random points in the room; case 0 falls to
			// the default red pickup.
			for (int i = 0; i < 100; i++)
			{
				PowerUp power;
				switch (random.Next(4))
				{
					default: power = new RedPowerUp(null, amount: 0.05f); break;
					case 1: power = new GreenPowerUp(null, amount: 0.05f); break;
					case 2: power = new BluePowerUp(null, amount: 0.05f); break;
					case 3: power = new HealthPowerUp(null); break;
				}

				power.Drop(new Vector2(Maps.Room.DefaultWidth * (float)random.NextDouble(),
					Maps.Room.DefaultHeight * (float)random.NextDouble()), random);
			}
		}

		public virtual void BeginStage(int index)
		{
			stage = index;

			// If this is an even stage, up the pincer and pinwheel counts by 50%.
			if (stage % 2 == 0)
			{
				// This assumes pattern 0 is a SinePincerPattern and pattern 1 a PinwheelPattern;
				// any other order throws an InvalidCastException here.
				SinePincerPattern pincer = (SinePincerPattern)AI.Patterns[0];
				pincer.Multiplier = Calc.Round(pincer.Multiplier * 1.5);
				pincer.MaxCount = Calc.Round(pincer.MaxCount * 1.5);

				PinwheelPattern wheel = (PinwheelPattern)AI.Patterns[1];
				// Doubling here, rather than the 50% the comment above names, turns 1 direction
				// into 2, then 4, on later even stages.
				wheel.Directions *= 2;
			}

			// Spawn four remote mobiles.
			Vector2 midPoint = new Vector2(Maps.Room.DefaultWidth / 2, Maps.Room.DefaultHeight / 2);
			// One random direction is rotated by a quarter turn for each minion, so the four
			// minions land on different edges.
			Vector2 spawn = RandomVector.Vector2();
			Random random = new MersenneTwister();
			for (int i = 0; i < 4; i++)
			{
				// Minion level grows with the stage; stage 2 gives Calc.Round(3.0) = 3.
				Mobile spawned = Spawner.SpawnEnemy(Calc.Round(1.5 * stage), random,
					Maps.Room.DefaultWidth, Maps.Room.DefaultHeight, XColor.Gray);
				// Minion events go through the boss's own handlers, so a minion's death reaches
				// InvokeOnDeath and is dropped from spawnedMobs.
				spawned.OnDamage += InvokeOnDamage;
				spawned.OnDeath += InvokeOnDeath;
				spawned.OnOutOfBounds += InvokeOnOutOfBounds;

				// Choose the closest x or y value to the mid point and place along the edge of the screen.
				if (Math.Abs(spawn.Y) > Math.Abs(spawn.X))
					spawned.SetPosition(new Vector2(midPoint.X + spawn.X * midPoint.X, spawn.Y > 0 ? Maps.Room.DefaultHeight : 0));
				else
					spawned.SetPosition(new Vector2(spawn.X > 0 ? Maps.Room.DefaultWidth : 0, midPoint.Y + spawn.Y * midPoint.Y));

				spawn = Vector2Extensions.Rotate(spawn, MathHelper.PiOver2);

				Engine.AddEntity(spawned);
				spawnedMobs.Add(spawned);
			}
		}

		/// <summary>
		/// This handler also gets minion deaths, which is how spawnedMobs stays current.
		/// </summary>
		protected override void InvokeOnDeath(Mobile mobile)
		{
			base.InvokeOnDeath(mobile);

			// Even if we failed to destroy the minion, still remove it.
			spawnedMobs.Remove(mobile);
		}
	}
}
