/*
 * Plays a sound through Audio so the global volume settings apply, adding a random pitch when
 * pitch shifting is enabled and no pitch is given.
 */
using Indigo.Framework.Random;
using Indigo.Framework.Xna;
using Microsoft.Xna.Framework.Audio;

namespace PixelCrash
{
	public class PCSound : Sound
	{
		SoundType soundType;
		public PCSound(Sound sound, SoundType soundType = SoundType.Sfx) : base(sound.SoundEffect, sound.PitchShift, sound.Stepped)
		{
			this.soundType = soundType;
		}

		public override void Play(float volume, float pan = 0, float? pitch = null)
		{
			if (pitch == null && this.PitchShift > 0)
			{
				var rand = new MersenneTwister();
				// Pitch falls evenly within plus or minus PitchShift.
				pitch = (((float)rand.NextDouble() - .5f) * 2) * this.PitchShift;
				if (this.Stepped)
					pitch = 12 / 144f * (int)(pitch / (12 / 144f));
			}
			else if (pitch == null)
				pitch = 0;

			SoundEffectInstance instance = Audio.Play(this.SoundEffect, Type, volume, pitch.Value, pan);
			instance.Play();
		}

		public SoundType Type
		{
			get { return soundType; }
			set { soundType = value; }
		}
	}
}
