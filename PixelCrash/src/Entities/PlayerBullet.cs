/*
 * A player's shot that, when Special is set, detonates as soon as it comes near a DeadPixel
 * instead of waiting for box contact. It adds an Explosion carrying one more damage than itself
 * and then removes itself. IncreasedRadius widens that trigger distance and the explosion by half.
 * Other targets, and shots that are not special, go through Bullet's owner-aware collision.
 */
using System;
using Microsoft.Xna.Framework;
using Indigo.Framework.Xna;
using Indigo.Framework.Random;
using PixelCrash.AI;
using PixelCrash.Graphics;

namespace PixelCrash.Entities
{
    public class PlayerBullet : Bullet
    {
        private bool special;

        private float sensitivity = 32;

        private bool increasedRadius = false;

        /// <summary>
        /// A null sprite makes the base constructor use the shared Bullet.Texture.
        /// </summary>
        public PlayerBullet(Mobile owner, BulletPattern pattern, long? id, Vector2 pos, Vector2 target, float maxSpeed, float accel, float dmg = 1)
            : base(owner, pattern, id, null, pos, target, maxSpeed, accel, dmg)
        {

        }

        /// <summary>
        /// Check for collision for the player's bullet.
        /// </summary>
        /// <param name="entity">Entity to verify collision on.</param>
        /// <returns>True if a collision has occurred. False otherwise.</returns>
        public override bool CheckCollision(Entity entity)
        {
            float tempSensitivty = sensitivity;

            if (IncreasedRadius)
                tempSensitivty *= 1.5f;

            // The trigger distance is the sensitivity plus a quarter of the target's width plus
            // height. Against a 32x32 target that is 32 + 16 = 48 between centres, or 48 + 16 = 64
            // with IncreasedRadius.
            if (this.special && entity is DeadPixel && (this.GetCenter() - entity.GetCenter()).Length() < tempSensitivty + (entity.Height + entity.Width) / 4)
            {
                Explosion explosion = new Explosion(Owner, new BulletPattern(new MersenneTwister()), null, GetPosition(),
                this.target, 0, 0, dmg + 1);
                if (IncreasedRadius)
                    explosion.SizeMultiplier = 1.5f;

                Engine.AddEntity(explosion);
                Engine.DelEntity(this);

                return true;
            }

            else
            return base.CheckCollision(entity);
        }

        public override void Step(TimeSpan stepTime)
        {
            base.Step(stepTime);
        }

        public bool Special
        {
            get { return this.special; }
            set { this.special = value; }
        }

        public bool IncreasedRadius
        {
            get { return increasedRadius; }
            set { increasedRadius = value; }
        }
    }
}
