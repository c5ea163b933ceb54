using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Input;

namespace Indigo.Framework.Xna.Input
{
    public struct KeyCombination
    {
        public Keys Key;
        public int CursorType;
        public bool Shift;
        public bool Control;
        public KeyboardEvent Event;

        public KeyCombination(Keys key, int cursorType, KeyboardEvent kbEvent, bool shift, bool control)
        {
            Key = key;
            CursorType = cursorType;
            Shift = shift;
            Control = control;
            Event = kbEvent;
        }
    }

    /// <summary>
    /// Compares the keyboard with its state at the previous call and raises the bound events.
    /// </summary>
    public class KeyboardHandler
    {
        private Dictionary<KeyCombination, KeyboardCallback> binds = new Dictionary<KeyCombination, KeyboardCallback>();
        private AnyKeyCallback anyKey;
        private KeyboardState lastState;

        /// <returns>The stored combination, or null for Keys.None.</returns>
        public KeyCombination? Bind(Keys key, int cursorType, KeyboardEvent kbEvent, bool shift, bool control, KeyboardCallback callback)
        {
            if (key == Keys.None)
                return null;
            KeyCombination combi = new KeyCombination(key, cursorType, kbEvent, shift, control);
            binds[combi] = callback;
            return combi;
        }

        /// <returns>The removed combination, or null if it was not bound.</returns>
        public KeyCombination? Unbind(Keys key, int cursorType, KeyboardEvent kbEvent, bool shift, bool control)
        {
            KeyCombination combi = new KeyCombination(key, cursorType, kbEvent, shift, control);
            if (!binds.Remove(combi))
                return null;
            return combi;
        }

        /// <summary>The next key to go down, bound or not, calls the callback once.</summary>
        public void AnyKey(AnyKeyCallback callback)
        {
            anyKey = callback;
        }

        public void DisableAnyKey()
        {
            anyKey = null;
        }

        /// <summary>Drops the binds; an armed AnyKey stays armed.</summary>
        public void ClearBinds()
        {
            binds.Clear();
        }

        public void HandleEvents(TimeSpan totalGameTime, int cursorType, bool isActive)
        {
            HandleEvents(totalGameTime, cursorType, isActive, Keyboard.GetState());
        }

        /// <summary>
        /// Raises, for the binds of this cursor type whose required modifiers are down, Pressed on
        /// the call a key goes down, Held on every call it is down, Released on the call it comes
        /// up. A key taken by AnyKey raises nothing else that call. While inactive nothing is read,
        /// so a key released meanwhile is released on the first active call.
        /// </summary>
        public void HandleEvents(TimeSpan totalGameTime, int cursorType, bool isActive, KeyboardState state)
        {
            if (!isActive)
                return;
            KeyboardState last = lastState;
            lastState = state;

            if (anyKey != null)
            {
                foreach (Keys key in state.GetPressedKeys())
                {
                    if (last.IsKeyUp(key))
                    {
                        AnyKeyCallback callback = anyKey;
                        anyKey = null;
                        callback(totalGameTime, new ButtonOrKey(key));
                        return;
                    }
                }
            }

            bool shift = state.IsKeyDown(Keys.LeftShift) || state.IsKeyDown(Keys.RightShift);
            bool control = state.IsKeyDown(Keys.LeftControl) || state.IsKeyDown(Keys.RightControl);
            // A copy sorted by event, so Pressed comes before Held and callbacks may rebind.
            foreach (var bind in binds.OrderBy(b => b.Key.Event).ToList())
            {
                KeyCombination c = bind.Key;
                if (c.CursorType != cursorType || (c.Shift && !shift) || (c.Control && !control))
                    continue;
                bool down = state.IsKeyDown(c.Key);
                bool wasDown = last.IsKeyDown(c.Key);
                if (c.Event == KeyboardEvent.Pressed ? down && !wasDown :
                    c.Event == KeyboardEvent.Held ? down : !down && wasDown)
                    bind.Value(totalGameTime, c);
            }
        }
    }
}
