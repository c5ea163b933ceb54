using System;
using Microsoft.Xna.Framework;
using Indigo.Framework.Random;

namespace Indigo.Framework.Xna
{
    public class Shake
    {
        private float amount;
        private float time;
        private int shake;
        private float duration;
        private float frequency;
        private System.Random random;

        private Vector2 vector;
        private Vector2 direction;

        /// <summary>Used to produce random shaking.</summary>
        /// <param name="amount">Number of pixels to travel</param>
        /// <param name="frequency">Time in seconds between shake directions</param>
        /// <param name="duration">Time in seconds for shaking to last</param>
        public Shake(float amount, TimeSpan frequency, TimeSpan duration, System.Random random = null)
        {
            this.time = 0.0f;
            this.duration = (float)duration.TotalSeconds;
            this.amount = amount;
            this.frequency = (float)frequency.TotalSeconds;

            if (random == null)
            {
                // When no generator is given, each Shake gets its own MersenneTwister.
                random = new MersenneTwister();
            }

            this.random = random;

            this.direction = GetDirection();
            this.vector = this.direction * amount;
        }

        /// <summary>Updates and calculates new shake values.</summary>
        /// <param name="elapsed">Amount of time passsed since last update</param>
        public Vector2 Update(TimeSpan elapsed)
        {
            this.time += (float)elapsed.TotalSeconds;

            //we are done shaking
            if (this.time > this.duration)
            {
                // Time is clamped so later updates keep returning zero.
                this.time = this.duration;
                this.vector = Vector2.Zero;

                return this.vector;
            }

            // Strength falls linearly to zero. With amount 10 and 0.25 s of a 1 s shake, the
            // strength is 7.5.
            float currentAmount = (this.amount * (1.0f - (this.time / this.duration)));

            //calculate new shake direction
            int newShake = (int)(this.time / this.frequency);
            if (newShake > this.shake)
            {
                this.shake = newShake;
                this.direction = GetDirection();
            }

            this.vector = this.direction * currentAmount;

            return this.vector;
        }

        private Vector2 GetDirection()
        {
            return RandomVector.Vector2(this.random);
        }

        /// <summary>Vector produced by the shake effect.</summary>
        public Vector2 Vector
        {
            get { return vector; }
        }
    }
}
