/*
 * A damageable entity that tracks hit points and raises OnDamage and OnDeath. On death it removes
 * itself through Engine.DelEntity and drops its Loot at its center. A hit it survives swaps to a
 * damage texture and, if stunnable, stuns it: AI is skipped and thrust cleared until UpdateStatus,
 * run after each Step, has counted stunDuration. A Shake object offsets only the drawn position.
 * Fire turns a heading into a Bullet spawned at the center.
 */
using System;
using System.Collections.Generic;
using Indigo.Framework.Xna;
using Indigo.Framework.Random;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PixelCrash.Graphics;
using PixelCrash.AI;

namespace PixelCrash.Entities
{
    public class Mobile : Entity
    {
        protected float hitPoints;
        protected float maxHitPoints;


        protected bool stunned;
        

        public event DamageEventHandler OnDamage;
        public event DeathEventHandler OnDeath;
        private bool stunnable = true; // can this ship be stunned?
        /// <summary>
        /// Null means a stun has just begun; UpdateStatus starts the count from zero on the next
        /// step.
        /// </summary>
        private TimeSpan? stunTime = null;

        private TimeSpan _stunDuration = TimeSpan.FromSeconds(.33f); // how long will the ship be stunned?
        protected virtual TimeSpan stunDuration
        {
            get
            {
                return _stunDuration;
            }
            set
            {
                _stunDuration = value;
            }
        }

        protected Shake shake = null; // when this ship is stunned, it shakes violently

        public bool Stunned { get { return stunned; } }

        public Shake Shake { get { return shake; } }

        public List<PowerUp> Loot;

        public float HitPoints
        {
            get
            {
                return hitPoints;
            }
        }
        public float MaxHitPoints
        {
            get
            {
                return maxHitPoints;
            }
        }
        public bool Stunnable { get { return stunnable; } set { stunnable = value; } }

        public Mobile(long? id, ISprite sprite, Vector2 pos, float maxSpeed, Vector2 target, float hp) 
            : base(id, sprite, pos, target, maxSpeed, maxSpeed*10) // acceleration = 10x max speed 
        {
            hitPoints = hp;
            maxHitPoints = hitPoints;
            Loot = new List<PowerUp>();
        }

        public override void UpdateAI(TimeSpan totalGameTime)
        {
            if (!stunned)
                base.UpdateAI(totalGameTime);
        }

        public override void Step(TimeSpan stepTime)
        {
            // save current position as previous state
            base.Step(stepTime);

            UpdateStatus(stepTime);
        }

        public Bullet Fire(Vector2 target, BulletPattern pattern)
        {
            // A zero or NaN heading yields no bullet, so callers must handle the null.
            if (target == Vector2.Zero || float.IsNaN(target.X) || float.IsNaN(target.Y))
                return null;
                
            Vector2 pos = GetPosition();
            pos = pos + new Vector2(Width / 2, Height / 2);

            return CreateBullet(target, pattern, pos);
        }

        protected virtual Bullet CreateBullet(Vector2 target, BulletPattern pattern, Vector2 pos)
        {
            return new Bullet(this, pattern, null, null, pos, target, 500, 2500, 1);
        }

        public override bool CheckCollision(Entity entity)
        {
            return false;
        }

        /// <summary>
        /// Stun for specified amount of time (negative damage just shakes)
        /// </summary>
        public void Stun(float dmg)
        {
            // Positive damage stuns and restarts the stun timer even mid-stun, and every call
            // replaces the shake. For dmg 4, the shake gets sqrt 4 = 2, so CreateShake passes 6,
            // 0.07 s and about 0.99 s.
            if(dmg > 0)
            {
                stunned = true;
                stunTime = null;
                Stop();
            }
            // Shake for dmg^1/2 (?) amount of shake (and time)
            CreateShake((float)Math.Sqrt(dmg));
        }

        protected virtual void CreateShake(float perc)
        {
            shake = new Shake(3 * perc, TimeSpan.FromSeconds(.035 * perc), TimeSpan.FromSeconds(stunDuration.TotalSeconds * 1.5 * perc));
        }
        protected virtual void UpdateStatus(TimeSpan elapsed)
        {            
            // update shake/stun time
            if (shake != null)
            {
                // The shake is dropped once its Update returns a zero offset.
                if (shake.Update(elapsed) == Vector2.Zero)
                    shake = null;
            }
            // The first step that sees the stun only sets the timer to zero; later steps add
            // elapsed time. With the default .33 s and 1/60 s steps, the stun lifts on the 21st
            // step.
            if(stunned && !stunTime.HasValue)
            {
                stunTime = TimeSpan.Zero;
            }
            else if(stunned)
            {
                stunTime += elapsed;
                if (stunTime >= stunDuration)
                    stunned = false;
            }
        }

        public override void Draw(SpriteBatch batch)
        {
            // The shake offset moves only the drawn sprite; position, bounds and collisions are
            // unaffected.
            Sprite.Draw(batch, GetPosition() + GetShakeOffset(), this.Color, (int)Width, (int)Height, this.Rotation);
        }

        protected Vector2 GetShakeOffset()
        {
            Vector2 offset = Vector2.Zero;


            if(shake != null)
                offset = shake.Vector;
            
            return offset;
        }

        public virtual void TakeDamage(float dmg)
        {
            // Killed earlier this step, removal still queued: it must not die twice.
            if (hitPoints <= 0)
                return;
            hitPoints -= dmg;

            if (OnDamage != null)
                OnDamage(this, dmg);

            if (hitPoints <= 0)
            {
                // On death the order is OnDeath, then removal, then loot, with no sprite update or
                // stun.
                if (OnDeath != null)
                    OnDeath(this);

                // kill me here
                Engine.DelEntity(this);

                shake = null;

                DropLoot();
            }
            else
            {
                // Stun strength follows this hit's damage, not the hit points left.
                UpdateSprite();
                if (stunnable)
                    Stun(dmg);
            }
        }

        public void Heal(float amount)
        {
            MobileSprite sprite = Sprite as MobileSprite;
            // Healing is capped at maxHitPoints and refreshes the damage texture, but does not
            // clear a stun.
            hitPoints = Math.Min(hitPoints + amount, maxHitPoints);
            UpdateSprite();
        }

        protected virtual void UpdateSprite()
        {
            MobileSprite sprite = Sprite as MobileSprite;
            if(sprite != null)
            {
                // Textures step by quarters of maxHitPoints: with 100 max, 80 HP uses texture 0,
                // 60 uses 1, 30 uses 2, and 25 or less uses 3. A sprite that is not a MobileSprite
                // is left unchanged.
                if (hitPoints <= maxHitPoints / 4 * 1)
                    sprite.SetTexture(3);
                else if (hitPoints <= maxHitPoints / 4 * 2)
                    sprite.SetTexture(2);
                else if (hitPoints <= maxHitPoints / 4 * 3)
                    sprite.SetTexture(1);
                else
                    sprite.SetTexture(0);

            }
        }

        protected virtual void DropLoot()
        {
            // A new generator is created per call and shared by every loot item dropped.
            MersenneTwister random = new MersenneTwister();
            Vector2 center = GetCenter();
            foreach (PowerUp power in Loot)
            {
                power.Drop(center, random);
            }
        }
        /// <summary>
        /// These let subclasses raise OnDamage and OnDeath, which as field-like events can only be
        /// invoked inside Mobile.
        /// </summary>
        protected virtual void InvokeOnDamage(Mobile mobile, float damage)
        {
            if (OnDamage != null)
                OnDamage(mobile, damage);
        }
        protected virtual void InvokeOnDeath(Mobile mobile)
        {
            if (OnDeath != null)
                OnDeath(mobile);
        }

    }
}
