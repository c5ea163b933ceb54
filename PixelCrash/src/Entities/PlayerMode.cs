/*
 * The three modes a player can be in: red, green or blue.
 */
namespace PixelCrash.Entities
{
	public enum PlayerMode
	{
		Red,
		Green,
		Blue
	}
}
