/*
 * Models an explosion as a stationary bullet that grows and fades over a third of a second before
 * removing itself. Each mobile on the opposing side takes damage at most once, tracked by its ID,
 * while it overlaps the growing blast.
 */
using Indigo.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PixelCrash.AI;
using PixelCrash.Graphics;
using System;
using System.Collections.Generic;

namespace PixelCrash.Entities
{
	public class Explosion : Bullet
	{
		static protected SourceTexture texture;
		float scale;
		float opacity;
		TimeSpan explosionTime;
		TimeSpan explosionDuration;
		HashSet<long> damagedEntities;
		float sizeMultiplier = 1;

		public static SourceTexture Texture
		{
			get { return texture; }
			set { texture = value; }
		}
		public Explosion(Mobile owner, BulletPattern pattern, long? id, Vector2 pos, Vector2 target, float maxSpeed, float accel, float dmg = 3) :
			base(owner, pattern, id, new BasicSprite(texture), pos, target, maxSpeed, accel, dmg)
		{
			this.explosionDuration = TimeSpan.FromSeconds(.33f);
			this.damagedEntities = new HashSet<long>();
			this.Rotation = RandomVector.Vector2().GetRotation();
		}

		public override void Step(TimeSpan stepTime)
		{
			base.Step(stepTime);
			explosionTime += stepTime;
			// Progress v runs from 0 to 1; scale eases out, so at 0.165 s v is 0.5, scale 0.75 and
			// opacity 0.5.
			float v = (float)Math.Min(explosionTime.TotalSeconds / this.explosionDuration.TotalSeconds, 1);
			scale = (float)(1 - Math.Pow(1 - v, 2));
			// Checked before SizeMultiplier is applied, so removal timing does not depend on the
			// multiplier.
			if (scale == 1)
				Engine.DelEntity(this);
			opacity = 1 - v;

			// Spins half a turn per second.
			this.Rotation += (float)((stepTime.TotalSeconds / 2 % 1) / 1 * (Math.PI) * 2);
			if (this.Rotation > Math.PI / 2 * 4)
				this.Rotation -= (float)(Math.PI / 2 * 4);
			scale *= this.sizeMultiplier;
		}

		public override void Draw(SpriteBatch batch)
		{
			Sprite.Draw(batch, GetPosition(), Color.White * opacity * .5f,
				(int)Math.Round(scale * Width), (int)Math.Round(scale * Height), Rotation);
		}

		public override bool CheckCollision(Entity entity)
		{
			Mobile mobile;
			if ((mobile = entity as Mobile) != null)
			{
				if (!damagedEntities.Contains(mobile.ID))
				{
					// Blast radius grows with scale; the other entity's radius is taken as the
					// mean of its width and height, halved.
					if ((this.GetCenter() - entity.GetCenter()).Length() < (scale * Width / 2 + (entity.Height + entity.Width) / 4))
					{
						// Player-owned blasts hurt only non-players; any other blast hurts only
						// players.
						if ((this.Owner is Player && !(entity is Player)) ||
							(!(this.Owner is Player) && entity is Player))
						{
							mobile.TakeDamage(this.dmg);
							damagedEntities.Add(mobile.ID);
							return true;
						}
					}
				}
			}
			return false;
		}

		public float SizeMultiplier { get { return sizeMultiplier; } set { sizeMultiplier = value; } }
	}
}
