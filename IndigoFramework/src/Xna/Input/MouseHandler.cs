/*
 * Turns per-frame mouse snapshots into calls to bound callbacks. Bind and Unbind keep one callback
 * per full combination of button, cursor type, event and modifiers, so binding the same
 * combination again replaces its callback. HandleEvents is meant to run once per frame: it
 * compares the given state with the one kept from its previous active call, works out press,
 * double-click, hold and release for each button, then tests every bind. One MouseInfo object is
 * updated in place, so anyone holding it sees the latest position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Indigo.Framework.Xna.Input
{
    public struct MouseCombination
    {
        public MouseButton Button;
        /// <summary>
        /// Must equal the cursorType given to HandleEvents exactly, or the bind is skipped.
        /// </summary>
        public int CursorType;
        /// <summary>
        /// True requires the modifier to be down; false does not require it to be up, so an
        /// unmodified bind still fires while Shift is held.
        /// </summary>
        public bool Shift;
        public bool Control;
        public MouseEvent Event;

        public MouseCombination(MouseButton button, int cursorType, MouseEvent mouseEvent, bool shift, bool control)
        {
            Button = button;
            CursorType = cursorType;
            Shift = shift;
            Control = control;
            Event = mouseEvent;
        }
    }

    /// <summary>Mouse position in game coordinates, relative to the handler's Viewport.</summary>
    public class MouseInfo
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Compares the mouse with its state at the previous call and raises the bound events.
    /// </summary>
    public class MouseHandler
    {
        /// <summary>
        /// Keyed by the struct's default equality over all five fields.
        /// </summary>
        private Dictionary<MouseCombination, MouseCallback> binds = new Dictionary<MouseCombination, MouseCallback>();
        private AnyKeyCallback anyKey;
        /// <summary>
        /// Starts as the default MouseState with every button released, so a button already down at
        /// the first call counts as just pressed.
        /// </summary>
        private MouseState lastState;
        private TimeSpan doubleClickTime;
        /// <summary>
        /// Time of each button's unpaired press, indexed by (int)button; null before any press and
        /// right after a double click.
        /// </summary>
        private TimeSpan?[] lastClick = new TimeSpan?[6];
        private MouseInfo mouseInfo = new MouseInfo();
        private Viewport viewport;

        public MouseHandler(TimeSpan doubleClickTime)
        {
            this.doubleClickTime = doubleClickTime;
        }

        /// <returns>The stored combination, or null for MouseButton.None.</returns>
        public MouseCombination? Bind(MouseButton button, int cursorType, MouseEvent mouseEvent, bool shift, bool control, MouseCallback callback)
        {
            if (button == MouseButton.None)
                return null;
            MouseCombination combi = new MouseCombination(button, cursorType, mouseEvent, shift, control);
            binds[combi] = callback;
            return combi;
        }

        /// <returns>The removed combination, or null if it was not bound.</returns>
        public MouseCombination? Unbind(MouseButton button, int cursorType, MouseEvent mouseEvent, bool shift, bool control)
        {
            MouseCombination combi = new MouseCombination(button, cursorType, mouseEvent, shift, control);
            if (!binds.Remove(combi))
                return null;
            return combi;
        }

        /// <summary>The next button to go down, bound or not, calls the callback once.</summary>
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

        /// <summary>
        /// Reads the live mouse and keyboard.
        /// </summary>
        public void HandleEvents(TimeSpan totalGameTime, int cursorType, bool isActive)
        {
            HandleEvents(totalGameTime, cursorType, isActive, Mouse.GetState(), Keyboard.GetState());
        }

        /// <summary>
        /// As KeyboardHandler.HandleEvents, for the five buttons; the keyboard gives the modifiers.
        /// A second press within the double-click time also raises DoubleClick, after Pressed.
        /// </summary>
        public void HandleEvents(TimeSpan totalGameTime, int cursorType, bool isActive, MouseState state, KeyboardState keyboard)
        {
            // Returns before lastState changes, so after inactivity the state from before it is
            // the comparison base, and a button let go meanwhile then counts as released.
            if (!isActive)
                return;
            MouseState last = lastState;
            lastState = state;
            // UpdateInfo reads lastState, so it must follow the assignment.
            UpdateInfo();

            bool[] down = new bool[6];
            bool[] wasDown = new bool[6];
            bool[] doubleClick = new bool[6];
            for (MouseButton b = MouseButton.Left; b <= MouseButton.XButton2; b++)
            {
                down[(int)b] = IsDown(state, b);
                wasDown[(int)b] = IsDown(last, b);
                if (down[(int)b] && !wasDown[(int)b])
                {
                    if (anyKey != null)
                    {
                        AnyKeyCallback callback = anyKey;
                        anyKey = null;
                        callback(totalGameTime, new ButtonOrKey(b));
                        // Ends the whole call: no bind fires this frame, and buttons later in the
                        // loop are neither examined nor given a click time.
                        return;
                    }
                    // A third click starts a new pair.
                    if (lastClick[(int)b].HasValue && totalGameTime - lastClick[(int)b].Value <= doubleClickTime)
                    {
                        doubleClick[(int)b] = true;
                        lastClick[(int)b] = null;
                    }
                    else
                        lastClick[(int)b] = totalGameTime;
                }
            }

            bool shift = keyboard.IsKeyDown(Keys.LeftShift) || keyboard.IsKeyDown(Keys.RightShift);
            bool control = keyboard.IsKeyDown(Keys.LeftControl) || keyboard.IsKeyDown(Keys.RightControl);
            // Sorting groups binds by event kind in the enum's order; ToList copies them so a
            // callback may Bind or Unbind without breaking the loop.
            foreach (var bind in binds.OrderBy(b => b.Key.Event).ToList())
            {
                MouseCombination c = bind.Key;
                if (c.CursorType != cursorType || (c.Shift && !shift) || (c.Control && !control))
                    continue;
                int i = (int)c.Button;
                bool fire;
                switch (c.Event)
                {
                    case MouseEvent.Pressed: fire = down[i] && !wasDown[i]; break;
                    case MouseEvent.DoubleClick: fire = doubleClick[i]; break;
                    case MouseEvent.Held: fire = down[i]; break;
                    // Every other event kind counts as a release: up now, down before.
                    default: fire = !down[i] && wasDown[i]; break;
                }
                if (fire)
                    bind.Value(totalGameTime, c, mouseInfo);
            }
        }

        private static bool IsDown(MouseState state, MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left: return state.LeftButton == ButtonState.Pressed;
                case MouseButton.Right: return state.RightButton == ButtonState.Pressed;
                case MouseButton.Middle: return state.MiddleButton == ButtonState.Pressed;
                case MouseButton.XButton1: return state.XButton1 == ButtonState.Pressed;
                // Also catches any value that is not one of the four named buttons.
                default: return state.XButton2 == ButtonState.Pressed;
            }
        }

        private void UpdateInfo()
        {
            // Screen to viewport coordinates: a cursor at (300, 200) over a viewport at (100, 50)
            // gives (200, 150).
            mouseInfo.X = lastState.X - viewport.X;
            mouseInfo.Y = lastState.Y - viewport.Y;
        }

        public MouseInfo MouseInfo
        {
            get { return mouseInfo; }
        }

        /// <summary>Setting it recomputes MouseInfo at once.</summary>
        public Viewport Viewport
        {
            get { return viewport; }
            set
            {
                viewport = value;
                UpdateInfo();
            }
        }
    }
}
