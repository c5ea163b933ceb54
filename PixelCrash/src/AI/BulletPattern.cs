/*
 * Bullet patterns choose where a shooter aims and pass the resulting unit heading to Mobile.Fire,
 * adding any bullet it returns to the game through Engine.AddEntity. The base pattern fires one
 * shot per call. SpiralPattern and SinePattern keep a shot counter across calls and emit one
 * bullet of a burst per call. Fire(Mobile, Mobile) returns true when a burst has ended, which for
 * the base pattern is after every shot.
 */
using System;
using Microsoft.Xna.Framework;
using Indigo.Framework.Xna;

using PixelCrash.Entities;

namespace PixelCrash.AI
{
    public class BulletPattern
    {
        protected Random random;
        protected int maxCount;

        public int Multiplier { get; set; }

        public TimeSpan FireTime { get; set; }

        public BulletPattern(Random random)
        {
            this.random = random;
            this.Multiplier = 1;
            this.FireTime = TimeSpan.Zero;
        }

        public virtual bool Fire(Mobile from, Mobile to)
        {
            // fire at target
            Vector2 dir = to.GetCenter();

            // randomize a bit
            Vector2 rand = RandomVector.Vector2(random) * to.Width;
            // The aim point is absolute: the target's center plus a random offset scaled by its
            // width. The offset doubles while the target has a thrust direction set.
            if (to.Moving)
                rand *= 2;
            dir = dir + rand;

            return Fire(from, dir);
        }

        public virtual bool Fire(Mobile from, Vector2 heading, bool relative = false)
        {
            // An absolute point is turned into a direction from the shooter's center, while a
            // relative heading is used as given. A zero heading makes Mobile.Fire return null, so
            // no bullet is added, but true is still returned.
            if (!relative)
            {
                heading = heading - from.GetCenter();
                if (heading.Length() > 0)
                    heading.Normalize();
            }
            
            if (heading.Length() > 0)
                heading.Normalize();

            Bullet bullet = from.Fire(heading, this);
            if (bullet != null)
                Engine.AddEntity(bullet);

            return true;
        }
        
        public virtual void UpdateTrajectory(Bullet bullet)
        {
        }
   
        public int MaxCount
        {
            get
            {
                return maxCount;
            }
            set
            {
                maxCount = value;
            }

        }

    }
    public class SpiralPattern : BulletPattern
    {
        int count = 0;
        bool firing = false;
        Vector2 target;

        public SpiralPattern(Random random, int maxCount = 30)
            : base(random)
        {
            this.maxCount = maxCount;
            this.target = Vector2.Zero;
            this.Multiplier = 20;
        }
        public override bool Fire(Mobile from, Mobile to)
        {
            if(this.target == Vector2.Zero)
                target = RandomVector.Vector2(random);

            count++;

            // The call that brings count to maxCount - 1 ends the burst and resets the counter.
            // With the default 30, calls 1 to 28 return false and call 29 returns true.
            if (count >= maxCount - 1)
            {
                count = 0;
                firing = false;
            }
            else
                firing = true;

            // Each shot turns the aim vector a further .5 around the shooter's center, which
            // produces the spiral.
            target = Vector2Extensions.Rotate(target, .5f);
            Fire(from, from.GetCenter() + target);
            // After the last shot the next call starts a new burst.
            if (!firing)
                target = Vector2.Zero;
            return !firing;
        }
        public override void UpdateTrajectory(Bullet bullet)
        {

        }

    }
    public class SinePattern : BulletPattern
    {
        int count = 0;
        bool firing = false;
        Vector2 target;

        public SinePattern(Random random, int maxCount = 30)
            : base(random)
        {
            this.maxCount = maxCount;
            this.Multiplier = 15;
        }

        public override bool Fire(Mobile from, Mobile to)
        {
            // A zero target marks a burst not yet started, so the direction from shooter center to
            // target center is fixed at its first shot.
            if (this.target == Vector2.Zero)
                target = to.GetCenter() - from.GetCenter();
            
            count++;

            if (count >= maxCount - 1)
            {
                count = 0;
                firing = false;
            }
            else
                firing = true;


            // Rotation is sin(FireTime seconds * pi * 25) / 4, which stays within -0.25 to 0.25;
            // at 0.01 s it is sin(0.25 pi) / 4, about 0.177. FireTime is only read here, so the
            // caller must advance it.
            Fire(from, Vector2Extensions.Rotate(target, (float)Math.Sin(FireTime.TotalSeconds * MathHelper.Pi * 25) / 4), true);
            if (!firing)
                target = Vector2.Zero;
            return !firing;
        }
        public override void UpdateTrajectory(Bullet bullet)
        {
        }

    }
}
