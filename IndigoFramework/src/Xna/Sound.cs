using Microsoft.Xna.Framework.Audio;

using Indigo.Framework.Random;

namespace Indigo.Framework.Xna
{
    /// <summary>
    /// A sound effect played at a random pitch within ±PitchShift (XNA pitch units, 1 is an
    /// octave), in whole semitones when Stepped.
    /// </summary>
    public class Sound
    {
        private static MersenneTwister random = new MersenneTwister();

        private SoundEffect soundEffect;
        private float pitchShift;
        private bool stepped;

        public Sound(SoundEffect soundEffect, float pitchShift = 0, bool stepped = false)
        {
            this.soundEffect = soundEffect;
            this.pitchShift = pitchShift;
            this.stepped = stepped;
        }

        /// <summary>
        /// Plays at full volume through the virtual Play, so that overrides apply.
        /// </summary>
        public void Play()
        {
            Play(1f);
        }

        /// <summary>
        /// A null pitch picks a random one.
        /// </summary>
        public virtual void Play(float volume, float pan = 0, float? pitch = null)
        {
            if (pitch == null)
            {
                float p = ((float)random.NextDouble() - .5f) * 2 * pitchShift;
                if (stepped)
                    p = 12 / 144f * (int)(p / (12 / 144f));
                pitch = p;
            }
            soundEffect.Play(volume, pitch.Value, pan);
        }

        public SoundEffect SoundEffect
        {
            get { return soundEffect; }
        }

        public float PitchShift
        {
            get { return pitchShift; }
        }

        public bool Stepped
        {
            get { return stepped; }
        }
    }
}
