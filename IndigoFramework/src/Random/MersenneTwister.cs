using System;
using System.Threading;

namespace Indigo.Framework.Random
{
    /// <summary>
    /// The MT19937 generator (Matsumoto and Nishimura) as a System.Random. Every seed, negative
    /// ones included, gives its own fixed sequence.
    /// </summary>
    public class MersenneTwister : System.Random
    {
        private const int N = 624;
        private const int M = 397;

        private static int instances;

        private uint[] mt = new uint[N];
        private int mti;

        /// <summary>
        /// Seeds from the clock mixed with a count of instances, so generators made in the same
        /// frame differ.
        /// </summary>
        public MersenneTwister()
            : this((int)DateTime.UtcNow.Ticks ^ Interlocked.Increment(ref instances) * -1640531535)
        {
        }

        /// <summary>
        /// init_genrand with the seed taken as unsigned.
        /// </summary>
        public MersenneTwister(int seed)
        {
            mt[0] = (uint)seed;
            for (mti = 1; mti < N; mti++)
                mt[mti] = 1812433253u * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
        }

        /// <summary>
        /// genrand_int32.
        /// </summary>
        private uint NextUInt()
        {
            if (mti >= N)
            {
                for (int k = 0; k < N; k++)
                {
                    uint x = (mt[k] & 0x80000000u) | (mt[(k + 1) % N] & 0x7fffffffu);
                    mt[k] = mt[(k + M) % N] ^ (x >> 1) ^ ((x & 1u) * 0x9908b0dfu);
                }
                mti = 0;
            }

            uint y = mt[mti++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680u;
            y ^= (y << 15) & 0xefc60000u;
            y ^= y >> 18;
            return y;
        }

        /// <summary>
        /// genrand_int31, skipping int.MaxValue, which Next() never returns.
        /// </summary>
        public override int Next()
        {
            int r;
            do
                r = (int)(NextUInt() >> 1);
            while (r == int.MaxValue);
            return r;
        }

        public override int Next(int maxValue)
        {
            return (int)(NextDouble() * maxValue);
        }

        public override int Next(int minValue, int maxValue)
        {
            return (int)(minValue + (long)(NextDouble() * ((long)maxValue - minValue)));
        }

        /// <summary>
        /// genrand_res53: 53 random bits in [0, 1).
        /// </summary>
        public override double NextDouble()
        {
            return ((NextUInt() >> 5) * 67108864.0 + (NextUInt() >> 6)) * (1.0 / 9007199254740992.0);
        }

        protected override double Sample()
        {
            return NextDouble();
        }

        public override void NextBytes(byte[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = (byte)NextUInt();
        }
    }
}
