/*
 * Defines pickups that spin in place and, when a player comes within three widths, drift toward
 * that player. On contact the pickup runs its PickedUp effect and removes itself from the engine.
 * Drop centres a pickup at a point, gives it a random launch heading and adds it to the engine.
 * HPUp uses its own texture, does not seek, and restores health.
 */
using Indigo.Framework;
using Indigo.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PixelCrash.Graphics;
using System;

namespace PixelCrash.Entities
{
	public class PowerUp : Entity
	{
		static protected SourceTexture texture;
		static protected Sound sound;
		protected float amount;
		protected bool seeking = true;
		protected bool rotating = true;

		public static SourceTexture Texture
		{
			get { return texture; }
			set { texture = value; }
		}

		public static Sound Sound
		{
			get { return sound; }
			set { sound = value; }
		}

		public PowerUp(long? id, BasicSprite sprite, Vector2 pos, float amount = 0) : 
			base(id, sprite == null ? new BasicSprite(texture) : sprite, pos, Vector2.Zero, 500, 1000)
		{
			this.amount = amount;
		}

		public override void Step(TimeSpan stepTime)
		{
			base.Step(stepTime);
			if (rotating)
			{
				// One full turn every five seconds.
				Rotation += (float)(stepTime.TotalSeconds/5*(Math.PI)*2);
				if (Rotation > Math.PI/2*4)
					Rotation -= (float)(Math.PI/2*4);
			}
			Stop();
		}

		public override void Draw(SpriteBatch batch)
		{
			Sprite.Draw(batch, GetPosition(), Color, (int)Width, (int)Height, Rotation);
			Sprite.Draw(batch, GetPosition(), Color, (int)Width, (int)Height, -Rotation + 0.39435f);
		}

		public override bool CheckCollision(Entity entity)
		{
			bool collide = base.CheckCollision(entity);
			if (entity is Player)
			{
				if (seeking)
				{
					Vector2 diff = this.GetCenter() - entity.GetCenter();
					// Seeking starts once the player is within three sprite widths.
					if (diff.Length() <= Width * 3)
					{
						this.MoveTowards(entity.GetPosition(), false);
					}
				}
				if (collide)
				{
					PickedUp((Player)entity);
					Engine.DelEntity(this);
				}
			}
			return collide;
		}

		public virtual void Drop(Vector2 pos, System.Random random)
		{
			Vector2 center = RandomVector.Vector2(random);
			this.SetPosition(new Vector2(pos.X - Width/2, pos.Y - Height/2));
			// Speed is between half and full maxSpeed, since the random value is clamped to at
			// least 0.5.
			heading = (float)Math.Max(random.NextDouble(), .5f) * maxSpeed * RandomVector.Vector2(random);
			Engine.AddEntity(this);
		}

		protected virtual void PickedUp(Player player)
		{
			if (Sound != null) Sound.Play();
		}
	}

	public class HPUp : PowerUp
	{
		/// <summary>
		/// Hides the base texture so health pickups can use a separate image.
		/// </summary>
		static protected SourceTexture texture;

		public static SourceTexture Texture
		{
			get { return texture; }
			set { texture = value; }
		}

		public HPUp(Vector2 pos, long? id = null) : base(id, new BasicSprite(Texture), pos, 1)
		{
			seeking = false;
		}

		public override void Draw(SpriteBatch batch)
		{
			Sprite.Draw(batch, GetPosition(), Color, (int)Width, (int)Height, Rotation);
		}

		protected override void PickedUp(Player player)
		{
			base.PickedUp(player);
			// Restores the rounded amount, which is 1 for this pickup.
			player.IncreaseHP(Calc.Round(amount));
		}
	}
}
