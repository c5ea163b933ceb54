using System;

namespace Indigo.Framework.Xna.Input
{
    /// <summary>
    /// Device-independent event kinds: Start fires on every HandleEvents call while the input is
    /// held, Pressed once as it goes down, Release once as it comes up.
    /// </summary>
    public enum InputEvents
    {
        Start,
        Pressed,
        Release
    }

    /// <summary>Declared in the order a handler raises them within one call.</summary>
    public enum KeyboardEvent
    {
        Pressed,
        Held,
        Released
    }

    /// <summary>Declared in the order a handler raises them within one call.</summary>
    public enum MouseEvent
    {
        Pressed,
        DoubleClick,
        Held,
        Released
    }

    /// <summary>
    /// A keyboard or mouse event. Compared by value (default struct equality), as it is part of
    /// InputHandler's dictionary key.
    /// </summary>
    public struct InputEvent
    {
        public KeyboardEvent? Key;
        public MouseEvent? Mouse;

        public InputEvent(KeyboardEvent e)
        {
            Key = e;
            Mouse = null;
        }

        public InputEvent(MouseEvent e)
        {
            Key = null;
            Mouse = e;
        }

        /// <summary>Fills both parts, so a binding list may mix keys and buttons.</summary>
        public static explicit operator InputEvent(InputEvents e)
        {
            InputEvent result = new InputEvent();
            switch (e)
            {
                case InputEvents.Start:
                    result.Key = KeyboardEvent.Held;
                    result.Mouse = MouseEvent.Held;
                    break;
                case InputEvents.Pressed:
                    result.Key = KeyboardEvent.Pressed;
                    result.Mouse = MouseEvent.Pressed;
                    break;
                case InputEvents.Release:
                    result.Key = KeyboardEvent.Released;
                    result.Mouse = MouseEvent.Released;
                    break;
            }
            return result;
        }

        public override string ToString()
        {
            return Key.HasValue ? Key.Value.ToString() : Mouse.ToString();
        }
    }

    public delegate void InputCallback(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType);
    public delegate void AnyKeyCallback(TimeSpan totalGameTime, ButtonOrKey input);
    public delegate void KeyboardCallback(TimeSpan totalGameTime, KeyCombination combination);
    public delegate void MouseCallback(TimeSpan totalGameTime, MouseCombination combination, MouseInfo info);
}
