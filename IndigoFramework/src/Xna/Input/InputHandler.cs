using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Indigo.Framework.IO;

namespace Indigo.Framework.Xna.Input
{
    /// <summary>
    /// Key for the handler's registration table, built from a mouse or keyboard combination so that
    /// both input kinds share one dictionary. Two values are equal only when input, cursor type,
    /// modifiers and event all match.
    /// </summary>
    public struct InputCombination
    {
        public ButtonOrKey Input;
        public int CursorType;
        public bool Shift;
        public bool Control;

        public InputEvent Event;

        public InputCombination(ButtonOrKey input, int cursorType, bool shift, bool control, InputEvent inputEvent)
        {
            Input = input;
            CursorType = cursorType;
            Shift = shift;
            Control = control;
            Event = inputEvent;
        }

        /// <summary>
        /// Must copy the same fields in the same way as the bind methods, or incoming input would
        /// not find its registration.
        /// </summary>
        public InputCombination(MouseCombination combi)
        {
            Input = new ButtonOrKey(combi.Button);
            CursorType = combi.CursorType;
            Shift = combi.Shift;
            Control = combi.Control;
            Event = new InputEvent(combi.Event);
        }

        public InputCombination(KeyCombination combi)
        {
            Input = new ButtonOrKey(combi.Key);
            CursorType = combi.CursorType;
            Shift = combi.Shift;
            Control = combi.Control;
            Event = new InputEvent(combi.Event);
        }

        public override string ToString()
        {
            return CursorType + " " + ((Shift) ? "SHIFT " : "") + ((Control) ? "CONTROL " : "") + Input.ToString() + " (" + Event.ToString() + ")";
        }
    }

    /// <summary>
    /// The callback and optional event type stored against one input combination.
    /// </summary>
    public struct InputRegistration
    {
        public InputEvent Event;
        public InputCallback Callback;
        public Enum EventType;

        public InputRegistration(InputEvent inputEvent, InputCallback callback, Enum eventType = null)
        {
            Event = inputEvent;
            Callback = callback;
            EventType = eventType;
        }
    }

    /// <summary>
    /// Handles all of the game input, and allows custom key and button binds.
    /// Includes a mouse and keyboard handler.
    /// </summary>
    public class InputHandler
    {
        // Data.
        #region Data

        private KeyboardHandler kbHandler;
        private MouseHandler mouseHandler;

        /// <summary>
        /// One entry per combination; binding the same combination again overwrites the earlier
        /// callback.
        /// </summary>
        private Dictionary<InputCombination, InputRegistration> registeredEvents;

        private AnyKeyCallback anyKeyFunc;

        #endregion

        // Constructor.
        #region InputHandler(TimeSpan)

        /// <summary>Creates a new InputHandler.</summary>
        /// <param name="doubleClickTime">Max gap between clicks for registering a double click</param>
        public InputHandler(TimeSpan doubleClickTime)
        {
            registeredEvents = new Dictionary<InputCombination, InputRegistration>();

            kbHandler = new KeyboardHandler();
            mouseHandler = new MouseHandler(doubleClickTime);
        }

        #endregion

        // Methods.
        #region Bind(IEnumerable<ButtonOrKey>, int, InputEvents, InputCallback, bool, bool)

        /// <summary>Bind an assortment of Buttons/Keys to a behavior.</summary>
        /// <param name="bindings">Buttons/Keys to bind</param>
        /// <param name="cursorType">Cursor type to bind to</param>
        /// <param name="inputEvent">InputEvents to bind to the behavior</param>
        /// <param name="callback">Callback to invoke when matching input is received</param>
        /// <param name="shift">Whether shift combination is required</param>
        /// <param name="control">Whether control combination is required</param>
        /// <param name="eventType">Optional event type</param>
        public void Bind(IEnumerable<ButtonOrKey> bindings, int cursorType, InputEvents inputEvent, InputCallback callback, bool shift = false, bool control = false, System.Enum eventType = null)
        {
            // A binding whose key and button are both None is skipped without a warning. Keys are
            // tested first, so a binding that carries both is bound only as a key.
            foreach (ButtonOrKey bind in bindings)
            {
                if (bind.Key != Keys.None)
                {
                    // Assumes the converted event has a Key value; if it has none, reading Value
                    // throws.
                    this.Bind(bind.Key, cursorType, ((InputEvent)inputEvent).Key.Value, callback, shift, control, eventType);
                }
                else if (bind.Button != MouseButton.None)
                {
                    // Assumes the converted event has a Mouse value; if it has none, reading Value
                    // throws.
                    this.Bind(bind.Button, cursorType, ((InputEvent)inputEvent).Mouse.Value, callback, shift, control, eventType);
                }
            }
        }

        #endregion
        #region Bind/Unbind(MouseButton, int, MouseEvent, bool, bool)

        /// <summary>Bind a mouse combination to a behavior.</summary>
/// <param name="button">Button to bind</param>
/// <param name="cursorType">Cursor type to bind to</param>
/// <param name="mouseEvent">MouseEvent to bind to the behavior</param>
/// <param name="callback">Callback to invoke when matching input is received</param>
/// <param name="shift">Whether shift combination is required</param>
/// <param name="control">Whether control combination is required</param>
/// <param name="eventType">Optional event type</param>
        public void Bind(MouseButton button, int cursorType, MouseEvent mouseEvent, InputCallback callback, bool shift = false, bool control = false, System.Enum eventType = null)
        {
            // The mouse handler always calls back into MouseInput, which then looks up the user's
            // callback here. A null result means the mouse handler did not accept the bind, so
            // nothing is recorded.
            MouseCombination? combi = mouseHandler.Bind(button, cursorType, mouseEvent, shift, control, new MouseCallback(this.MouseInput));
            if (combi != null)
            {
                MouseCombination mouseCombi = combi.Value;
                // The key is built from the combination the mouse handler returns, not from the
                // arguments, so that it matches what MouseInput later receives.
                InputCombination inputCombi = new InputCombination(new ButtonOrKey(mouseCombi.Button), mouseCombi.CursorType, mouseCombi.Shift, mouseCombi.Control, new InputEvent(mouseCombi.Event));

                if (registeredEvents.ContainsKey(inputCombi))
                {
                    Dev.WriteLine(LogType.Warning, "Input combination '{0}' rebound without being unbound first!", inputCombi);
                }

                // The indexer is used so a rebind replaces the old entry instead of throwing as
                // Add would.
                registeredEvents[inputCombi] = new InputRegistration(new InputEvent(mouseCombi.Event), callback, eventType);
            }
        }

        /// <summary>Unbind a mouse combination.</summary>
/// <param name="button">Button to unbind</param>
/// <param name="cursorType">Cursor type to unbind</param>
/// <param name="mouseEvent">MouseEvent to unbind from the behavior</param>
/// <param name="shift">Whether shift combination is required</param>
/// <param name="control">Whether control combination is required</param>
        public void Unbind(MouseButton button, int cursorType, MouseEvent mouseEvent, bool shift = false, bool control = false)
        {
            // Only the mouse handler's answer decides what to remove from the table. A null result
            // leaves the table unchanged.
            MouseCombination? combi = mouseHandler.Unbind(button, cursorType, mouseEvent, shift, control);
            if (combi != null)
            {
                MouseCombination mouseCombi = combi.Value;
                InputCombination inputCombi = new InputCombination(new ButtonOrKey(mouseCombi.Button), mouseCombi.CursorType, mouseCombi.Shift, mouseCombi.Control, new InputEvent(mouseCombi.Event));

                if (!registeredEvents.ContainsKey(inputCombi))
                {
                    Dev.WriteLine(LogType.Warning, "Input combination '{0}' unbound without being bound first!", inputCombi);
                }
                else
                {
                    registeredEvents.Remove(inputCombi);
                }
            }
        }

        #endregion
        #region Bind/Unbind(Keys, int, KeyboardEvent, bool, bool)

        /// <summary>Bind a keyboard combination to a behavior.</summary>
/// <param name="key">Key to bind</param>
/// <param name="cursorType">Cursor type to bind to</param>
/// <param name="kbEvent">KeyboardEvent to bind to the behavior</param>
/// <param name="callback">Callback to invoke when matching input is received</param>
/// <param name="shift">Whether shift combination is required</param>
/// <param name="control">Whether control combination is required</param>
/// <param name="eventType">Optional event type</param>
        public void Bind(Keys key, int cursorType, KeyboardEvent kbEvent, InputCallback callback, bool shift = false, bool control = false, System.Enum eventType = null)
        {
            // Same scheme as the mouse bind: the keyboard handler always routes to KeyboardInput,
            // and the dictionary holds the real callback.
            KeyCombination? combi = kbHandler.Bind(key, cursorType, kbEvent, shift, control, new KeyboardCallback(this.KeyboardInput));
            if (combi != null)
            {
                KeyCombination keyCombi = combi.Value;
                InputCombination inputCombi = new InputCombination(new ButtonOrKey(keyCombi.Key), keyCombi.CursorType, keyCombi.Shift, keyCombi.Control, new InputEvent(keyCombi.Event));

                if (registeredEvents.ContainsKey(inputCombi))
                {
                    Dev.WriteLine(LogType.Warning, "Input combination '{0}' rebound without being unbound first!", inputCombi);
                }

                registeredEvents[inputCombi] = new InputRegistration(new InputEvent(keyCombi.Event), callback, eventType);
            }
        }

        /// <summary>Unbind a keyboard combination.</summary>
/// <param name="key">Key to unbind</param>
/// <param name="cursorType">Cursor type to unbind</param>
/// <param name="kbEvent">KeyboardEvent to unbind from the behavior</param>
/// <param name="shift">Whether shift combination is required</param>
/// <param name="control">Whether control combination is required</param>
        public void Unbind(Keys key, int cursorType, KeyboardEvent kbEvent, bool shift = false, bool control = false)
        {
            // Only the keyboard handler's answer decides what to remove from the table. A null
            // result leaves the table unchanged.
            KeyCombination? combi = kbHandler.Unbind(key, cursorType, kbEvent, shift, control);
            if (combi != null)
            {
                KeyCombination keyCombi = combi.Value;
                InputCombination inputCombi = new InputCombination(new ButtonOrKey(keyCombi.Key), keyCombi.CursorType, keyCombi.Shift, keyCombi.Control, new InputEvent(keyCombi.Event));

                if (!registeredEvents.ContainsKey(inputCombi))
                {
                    Dev.WriteLine(LogType.Warning, "Input combination '{0}' unbound without being bound first!", inputCombi);
                }
                else
                {
                    registeredEvents.Remove(inputCombi);
                }
            }
        }
        #endregion
        #region AnyKey(AnyKeyCallback)

        /// <summary>
        /// Enables the "press any key" functionality, calling the passed function if
        /// any bound input is received.
        /// </summary>
        public void AnyKey(AnyKeyCallback callBack)
        {
            // Replaces any earlier any-key callback; only the latest one is called.
            anyKeyFunc = callBack;

            kbHandler.AnyKey(new AnyKeyCallback(AnyKeyInput));
            mouseHandler.AnyKey(new AnyKeyCallback(AnyKeyInput));
        }

        /// <summary>
        /// Whichever device fires first turns off any-key on both, so the callback runs once per
        /// AnyKey call.
        /// </summary>
        private void AnyKeyInput(TimeSpan totalGameTime, ButtonOrKey input)
        {
            kbHandler.DisableAnyKey();
            mouseHandler.DisableAnyKey();

            if (anyKeyFunc != null)
            {
                anyKeyFunc(totalGameTime, input);
            }
        }

        #endregion

        #region MouseInput(TimeSpan, MouseCombination, MouseInfo)

        /// <summary>
        /// Called by the mouse handler for each matched combination. Unregistered input is logged
        /// and not thrown.
        /// </summary>
        private void MouseInput(TimeSpan totalGameTime, MouseCombination mouse, MouseInfo info)
        {
            InputCombination inputCombi = new InputCombination(mouse);
            if (registeredEvents.ContainsKey(inputCombi))
            {
                InputRegistration reg = registeredEvents[inputCombi];
                reg.Callback(totalGameTime, inputCombi, info, reg.EventType);
            }
            else
            {
                Dev.WriteLine(LogType.Warning, "Received mouse input '" + inputCombi + "' but InputHandler has no corresponding registered event.");
            }
        }

        /// <summary>
        /// Keyboard input carries no mouse info, so the callback receives null for it.
        /// </summary>
        private void KeyboardInput(TimeSpan totalGameTime, KeyCombination keyboard)
        {
            InputCombination inputCombi = new InputCombination(keyboard);
            if (registeredEvents.ContainsKey(inputCombi))
            {
                InputRegistration reg = registeredEvents[inputCombi];
                reg.Callback(totalGameTime, inputCombi, null, reg.EventType);
            }
            else
            {
                Dev.WriteLine(LogType.Warning, "Received keyboard input '" + inputCombi + "' but InputHandler has no corresponding registered event.");
            }
        }

        #endregion

        /// <summary>
        /// Clears the device handlers and the callbacks registered in registeredEvents.
        /// </summary>
        public void ClearBinds()
        {
            kbHandler.ClearBinds();
            mouseHandler.ClearBinds();
            registeredEvents.Clear();
        }

        // Properties.
        #region MouseInfo

        /// <summary>Information about the mouse, such as position, buttons pressed, etc.</summary>
        public MouseInfo MouseInfo
        {
            get { return mouseHandler.MouseInfo; }
        }

        #endregion
        #region Keyboard

        /// <summary>Keyboard handling subsystem.</summary>
        public KeyboardHandler Keyboard
        {
            get { return kbHandler; }
        }

        #endregion
        #region Mouse

        /// <summary>Mouse handling subsystem.</summary>
        public MouseHandler Mouse
        {
            get { return mouseHandler; }
        }

        #endregion
        #region Viewport

        /// <summary>
        /// The viewport of the game relative to which mouse position shuold be calculated.
        /// The mouse position will be updated as soon as the viewport is updated.
        /// </summary>
        public Viewport Viewport
        {
            get
            {
                return mouseHandler.Viewport;
            }
            set
            {
                mouseHandler.Viewport = value;
            }
        }

        #endregion
    }
}
