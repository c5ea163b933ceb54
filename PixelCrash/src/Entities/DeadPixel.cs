/*
 * A mobile enemy whose incoming damage is multiplied by a scalar and whose movement target bends
 * with its rotation. MoveTowards stores the resolved target as baseTarget, and each Move call
 * replaces the live target with a blend of baseTarget and its rotated copy before the base class
 * moves.
 */
using Indigo.Framework.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PixelCrash.AI;
using PixelCrash.Graphics;
using System;

namespace PixelCrash.Entities
{
    public class DeadPixel : Mobile
    {
        private float width, height;
        protected float dmgScalar;
        private int level;

        private Vector2 baseTarget;

        public static Indigo.Framework.Xna.SourceTexture[] Textures { get; set; }

        public DeadPixel(long? id, Vector2 pos, float maxSpeed = 250, int level = 0, int size = 32, Vector2? target = null, int hitPoints = 4, float dmgScalar = 1) : 
            base(id, new MobileSprite(DeadPixel.Textures), pos, maxSpeed, target.HasValue ? target.Value : Vector2.Zero, hitPoints)
        {
            this.width = size;
            this.height = size;
            this.dmgScalar = dmgScalar;

            this.level = level;

            // Width and Height come from the square size, so size 32 gives a 32 by 32 box at the
            // origin.
            this.BoundingBox = new Rectangle(0, 0, (int)Math.Round(this.Width), (int)Math.Round(this.Height));
        }

        protected override Bullet CreateBullet(Vector2 target, BulletPattern pattern, Vector2 pos)
        {
            return new EvilBullet(this, pattern, null, pos, target, 500, 10000, 1);            
        }

        public override void MoveTowards(Vector2 position, bool relative = false)
        {
            base.MoveTowards(position, relative);
            // Read after the base call, so baseTarget holds the target exactly as the base class
            // set it.
            baseTarget = this.target;
        }

        protected override void Move(TimeSpan elapsed)
        {
            // The midpoint of baseTarget and its rotated copy; skipped while target is zero.
            if(target != Vector2.Zero) this.target = (Vector2Extensions.Rotate(this.baseTarget, this.Rotation) + this.baseTarget)/2;
            base.Move(elapsed);
        }

        public override void TakeDamage(float dmg)
        {
            // A dmgScalar of 0.5 turns 4 damage into 2.
            base.TakeDamage(dmg * dmgScalar);
        }

        public override float Width
        {
            get { return width; }
            set { width = value; }
        }

        public override float Height
        {
            get { return height; }
            set { height = value; }
        }

        public int Level
        {
            get { return level; }
            set { level = value; }
        }
    }
}
