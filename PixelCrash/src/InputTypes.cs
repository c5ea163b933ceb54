/*
 * Named input actions: four move directions, mode up and down, attack, special, and direct mode
 * choices.
 */
namespace PixelCrash
{
	public enum InputTypes
	{
		MoveUp,
		MoveDown,
		MoveRight,
		MoveLeft,
		ModeUp,
		ModeDown,
		Attack,
		Special,
		RedMode,
		GreenMode,
		BlueMode
	}
}
