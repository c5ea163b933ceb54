/*
 * Callback shapes for widget value changes and game option changes.
 */
namespace Indigo.Framework.Xna.GUI.Widgets
{
    public delegate void ValueChangedEventHandler(Widget source, double newValue);

    public delegate void OptionChangedHandler(GameOption option);
}
