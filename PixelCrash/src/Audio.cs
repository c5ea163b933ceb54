/*
 * Wraps sound playback so every sound effect and music instance is tracked along with the volume
 * it was requested at. Changing SfxVolume or MusicVolume rescales each tracked instance of that
 * kind, and CleanUp disposes of instances that have stopped. Play returns an instance that the
 * caller must still start.
 */
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;

namespace PixelCrash
{
	public static class Audio
	{
		static float sfxVolume = 1f;
		static float musicVolume = 1f;
		/// <summary>
		/// Each key is the per-sound volume; the global volume is applied on top of it.
		/// </summary>
		static List<KeyValuePair<float, SoundEffectInstance>> sfxInstances = new List<KeyValuePair<float, SoundEffectInstance>>();
		static List<KeyValuePair<float, SoundEffectInstance>> musicInstances = new List<KeyValuePair<float, SoundEffectInstance>>();

		public static SoundEffectInstance Play(SoundEffect sound, SoundType soundType = SoundType.Sfx, float volume = 1, float pitch = 0, float pan = 0)
		{
			SoundEffectInstance instance = sound.CreateInstance();
			instance.Pan = pan;
			instance.Pitch = pitch;
			// Any other SoundType gets no volume scaling and is never tracked.
			if (soundType == SoundType.Sfx)
			{
				// With SfxVolume 0.5 and volume 0.8 the instance plays at 0.4.
				instance.Volume = SfxVolume * volume;
				sfxInstances.Add(new KeyValuePair<float, SoundEffectInstance>(volume, instance));
			}
			else if (soundType == SoundType.Music)
			{
				instance.Volume = MusicVolume * volume;
				musicInstances.Add(new KeyValuePair<float, SoundEffectInstance>(volume, instance));
			}
			return instance;
		}

		public static void CleanUp()
		{
			// Walking backwards lets RemoveAt run without skipping the next entry.
			for (int i = sfxInstances.Count - 1; i >= 0; i--)
			{
				KeyValuePair<float, SoundEffectInstance> kvp = sfxInstances[i];
				SoundEffectInstance instance = kvp.Value;
				if (instance.IsDisposed || instance.State == SoundState.Stopped)
				{
					sfxInstances.RemoveAt(i);
					instance.Dispose();
				}
			}
			for (int i = musicInstances.Count - 1; i >= 0; i--)
			{
				KeyValuePair<float, SoundEffectInstance> kvp = musicInstances[i];
				SoundEffectInstance instance = kvp.Value;
				if (instance.IsDisposed || instance.State == SoundState.Stopped)
				{
					musicInstances.RemoveAt(i);
					instance.Dispose();
				}
			}
		}

		public static void Stop()
		{
			StopSfx();
			StopMusic();
		}

		public static void StopSfx()
		{
			foreach (KeyValuePair<float, SoundEffectInstance> kvp in sfxInstances)
			{
				kvp.Value.Stop();
				kvp.Value.Dispose();
			}
			sfxInstances.Clear();
		}

		public static void StopMusic()
		{
			foreach (KeyValuePair<float, SoundEffectInstance> kvp in musicInstances)
			{
				kvp.Value.Stop();
				kvp.Value.Dispose();
			}
			musicInstances.Clear();
		}

		public static float SfxVolume
		{
			get { return sfxVolume; }
			set
			{
				sfxVolume = value;
				// Continuing the example, setting SfxVolume to 1 lifts that instance to 0.8.
				foreach (KeyValuePair<float, SoundEffectInstance> kvp in sfxInstances)
					kvp.Value.Volume = sfxVolume * kvp.Key;
			}
		}

		public static float MusicVolume
		{
			get { return musicVolume; }
			set
			{
				musicVolume = value;
				foreach (KeyValuePair<float, SoundEffectInstance> kvp in musicInstances)
					kvp.Value.Volume = musicVolume * kvp.Key;
			}
		}
	}
}
