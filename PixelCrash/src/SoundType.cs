/*
 * Sound categories that keep sound effects apart from music.
 */
namespace PixelCrash
{
	public enum SoundType
	{
		Sfx,
		Music
	}
}
