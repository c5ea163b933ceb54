/*
 * Draws an enemy bullet as two copies of its sprite spinning in opposite directions, turning about
 * once a second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PixelCrash.AI;
using PixelCrash.Graphics;
using System;
using Indigo.Framework.Xna;

namespace PixelCrash.Entities
{
	public class EvilBullet : Bullet
	{
		static protected SourceTexture texture;
		
		public static SourceTexture Texture
		{
			get { return texture; }
			set { texture = value; }
		}
		public EvilBullet(Mobile owner, BulletPattern pattern, long? id, Vector2 pos, Vector2 target, float maxSpeed, float accel, float dmg = 1) :
			base(owner, pattern, id, new BasicSprite(texture), pos, target, maxSpeed, accel, dmg)
		{
		}

		public override void Step(TimeSpan stepTime)
		{
			base.Step(stepTime);
			// For steps shorter than a second this adds the step's fraction of a full turn; the
			// angle is then wrapped below two pi.
			this.Rotation += (float)((stepTime.TotalSeconds % 1) / 1 *(Math.PI)*2);
			if (this.Rotation > Math.PI / 2 * 4)
				this.Rotation -= (float)(Math.PI / 2 * 4);
		}

		public override void Draw(SpriteBatch batch)
		{
			Sprite.Draw(batch, GetPosition(), Color, (int)Width, (int)Height, Rotation);
			// The second copy counter-rotates with a fixed angular offset.
			Sprite.Draw(batch, GetPosition(), Color, (int)Width, (int)Height, -Rotation + 0.39435f);
		}
	}
}
