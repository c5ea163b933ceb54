using System;
using Microsoft.Xna.Framework;
using Indigo.Framework.Xna;
using PixelCrash.AI;
using PixelCrash.Graphics;

namespace PixelCrash.Entities
{
    /// <summary>
    /// Represents an Entity that was caused by, or is trying to seek upon an enemy.
    /// Provides AI pattern for the bullet to follow.
    /// </summary>
    public class Bullet : Entity
    {
        /// <summary>
        /// BulletPattern that descripts the behavior of the bullet.
        /// </summary>
        protected BulletPattern pattern;

        /// <summary>
        /// Dictates the bullets source to avoid colliding.
        /// </summary>
        private Mobile owner;

        /// <summary>
        /// DmgP
        /// </summary>
        protected float dmg;

        private static SourceTexture texture;

        public static SourceTexture Texture 
        {
            get { return texture; }
            set { texture = value; }
        }

        /// <summary>
        /// Constructor of bullet entity
        /// </summary>
        public Bullet(Mobile owner, BulletPattern pattern, long? id, ISprite sprite, Vector2 pos, Vector2 target, float maxSpeed, float accel, float dmg = 1)
            : base(id, sprite == null ? new BasicSprite(Bullet.Texture) : sprite, pos, target, maxSpeed, accel)
        {
            this.pattern = pattern;
            this.owner = owner;
            this.dmg = dmg;
            // The hit box is a 2x2 square at the sprite centre.
            this.BoundingBox = new Rectangle((int)Width / 2 - 1, (int)Height / 2 - 1, 2, 2);
            // Shifts by half the size so pos is the bullet's centre rather than its corner.
            this.SetPosition(pos - new Vector2(Width/2, Height/2));
        }

        /// <summary>
        /// Move method for the bullet that manipulates movement
        /// </summary>
        /// <param name="elapsed">Time passed since this method was called.</param>
        protected override void Move(TimeSpan elapsed)
        {

            // The pattern adjusts the trajectory before the base movement applies it.
            this.pattern.UpdateTrajectory(this);
            base.Move(elapsed);
        }

        /// <summary>
        /// OutOfBounds implementation that allows the bullet
        /// to finish its Entity cycle when it goes out of bounds.
        /// </summary>
        /// <param name="elapsed">Time passed since this method was called.</param>
        protected override void OutOfBounds(TimeSpan elapsed)
        {
            Engine.DelEntity(this);
        }

        /// <summary>
        /// Check for collision for the bullet entity.
        /// </summary>
        /// <param name="entity">Entity in which to verify whether it collided or not.</param>
        /// <returns>True in the event of a collision. False otherwise.</returns>
        public override bool CheckCollision(Entity entity)
        {
            bool collision = base.CheckCollision(entity);
            if (collision)
            {
                Mobile mobile = entity as Mobile;
                if (mobile != null)
                {
                    // Player bullets only damage non-players and the rest only damage players, so
                    // friendly hits pass through.
                    if ((!(owner is Player) && entity is Player) || (owner is Player && !(entity is Player)))
                    {
                        mobile.TakeDamage(dmg);
                        // The return value still reports the raw overlap, even for targets it does
                        // not hit.
                        Engine.DelEntity(this);
                    }
                }
            }
            return collision;
        }

        public Mobile Owner
        {
            get { return this.owner; }
        }
    }
}
