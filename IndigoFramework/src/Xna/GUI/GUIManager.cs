/*
 * Manages the top-level GUI widgets, a name index over them, and the shared focus and drag state.
 * Each frame Update runs the widgets in reverse list order, passing the passToGame and
 * mouseInWidget flags by reference so widgets can claim input, and then detects new clicks that no
 * widget took. Render draws in list order and restores the device viewport between widgets. Add
 * and Remove keep the list, the name index, the unload subscription and focus in step. ToXml and
 * FromXml persist only named widgets.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Indigo.Framework.IO;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xml;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Indigo.Framework.Xna.GUI
{
    public class GUIManager
    {
        /// <summary>
        /// Holds only widgets with a non-empty name, so every name here is unique; it is kept in
        /// step with children by Add and Remove.
        /// </summary>
        private readonly Dictionary<string, Widget> namedChildren;
        /// <summary>
        /// Set by StartDrag and cleared by EndDrag; while it is set, Update begins with input
        /// withheld from the game.
        /// </summary>
        private Widget dragWidget;
        private Widget focus;

        private GameManager game;
        private List<Widget> children;
        private Font defaultFont;
        private TimeSpan lastTime;
        /// <summary>
        /// The previous frame's mouse state, compared with mouseState to find buttons pressed this
        /// frame.
        /// </summary>
        private MouseState lastMouseState;
        private MouseState mouseState;
        /// <summary>
        /// Taken from the viewport at construction and afterwards changed only by Resize.
        /// </summary>
        private Point screenSize;
        private SpriteBatch spriteBatch;

        public GUIManager(GameManager manager, Font defaultFont)
        {
            this.game = manager;
            this.defaultFont = defaultFont;

            this.children = new List<Widget>();
            this.namedChildren = new Dictionary<string, Widget>();
            this.spriteBatch = new SpriteBatch(manager.GraphicsDevice);
            this.screenSize = new Point(manager.Viewport.Width, manager.Viewport.Height);
            this.dragWidget = null;
        }

        /// <summary>
        /// Returns true when the game, rather than the GUI, should handle this frame's input.
        /// Running from the last child to the first gives the widget added most recently, which
        /// Render draws last, the first chance at the shared flags.
        /// </summary>
        public bool Update(TimeSpan currentTime)
        {
            Widget tmpFocus = null;
            this.mouseState = Microsoft.Xna.Framework.Input.Mouse.GetState();
            bool passToGame = true;
            bool mouseInWidget = true;

            // update mouse action on dragged widget first
            if (dragWidget != null)
            {
                passToGame = false;
            }

            for (int i = this.children.Count - 1; i >= 0; i--)
            {
                Widget w = this.children[i].UpdateAll(currentTime, game.Viewport.X, game.Viewport.Y, game.Viewport.ToRectangle(), ref passToGame,
                                                      ref mouseInWidget, true);
                if (w != null && tmpFocus == null)
                {
                    tmpFocus = w;
                }
            }
            this.lastTime = currentTime;

            // We need to know if the left or right mouse buttons are clicked outside of a widget.
            if (passToGame)
            {
                // A press counts only on its first frame: pressed now and released last frame.
                // Holding a button therefore does not clear focus again on every frame.
                if ((this.mouseState.LeftButton == ButtonState.Pressed &&
                     this.lastMouseState.LeftButton == ButtonState.Released) ||
                    (this.mouseState.RightButton == ButtonState.Pressed &&
                     this.lastMouseState.RightButton == ButtonState.Released) ||
                    (this.mouseState.MiddleButton == ButtonState.Pressed &&
                     this.lastMouseState.MiddleButton == ButtonState.Released))
                {
                    SetFocus(null);
                    // no click inside any widgets? then remove focus.
                }
            }
            // This must run after the comparison above, or the press-edge test would compare the
            // state with itself.
            this.lastMouseState = this.mouseState;

            return passToGame;
        }

        /// <summary>
        /// The viewport rectangle is captured once. Before each widget, the device viewport is
        /// restored if the previous widget's RenderAll changed it, and it is reset once more after
        /// the last widget.
        /// </summary>
        public void Render()
        {
            Rectangle prev = game.Viewport.ToRectangle();
            foreach (Widget w in this.children)
            {
                if (game.GraphicsDevice.Viewport.ToRectangle() != prev)
                    game.GraphicsDevice.Viewport = game.Viewport;

                w.RenderAll(this.spriteBatch, prev.X, prev.Y, prev);
            }
            game.GraphicsDevice.Viewport = game.Viewport;
        }

        /// <summary>
        /// Rejects the same instance or a name already in use, logs a warning and returns false. A
        /// widget bound to a different manager makes it throw InvalidGuiManagerException. Otherwise
        /// the widget is registered, subscribed so that unloading removes it, and given focus;
        /// SetFocus makes the previous focus lose it and ends any drag.
        /// </summary>
        public bool Add(Widget widget)
        {
            if (this.children.Contains(widget) || (!string.IsNullOrEmpty(widget.Name)
                                                   && this.namedChildren.ContainsKey(widget.Name)))
            {
                Dev.WriteLine(LogType.Warning, string.Format("Tried to add duplicate widget '{0}' to GUI.", widget.ToString(),
                                                             this.ToString()));
                return false;
            }

            if (widget.GuiManager == null)
            {
                widget.SetGuiManager(this);
            }
            else if (widget.GuiManager != this)
            {
                throw new InvalidGuiManagerException(widget, this);
            }

            this.children.Add(widget);
            if (!string.IsNullOrEmpty(widget.Name))
                this.namedChildren.Add(widget.Name, widget);
            widget.OnUnload += this.WidgetUnloaded;
            SetFocus(widget);

            return true;
        }

        /// <summary>
        /// Ends the widget's drag and clears focus before detaching it, so neither dragWidget nor
        /// focus can refer to a widget that is no longer in the GUI.
        /// </summary>
        public bool Remove(Widget widget)
        {
            if (!this.children.Contains(widget) || (!string.IsNullOrEmpty(widget.Name)
                                                    && !this.namedChildren.ContainsKey(widget.Name)))
            {
                Dev.WriteLine(LogType.Warning, string.Format("Tried to remove non-existing widget '{0}' from GUI.", widget.ToString(),
                                                             this.ToString()));
                return false;
            }

            if (this.dragWidget != null && this.dragWidget == widget)
            {
                widget.EndDrag();
            }

            if (widget.HasFocus)
            {
                SetFocus(null);
            }
            this.children.Remove(widget);
            if (!string.IsNullOrEmpty(widget.Name))
                this.namedChildren.Remove(widget.Name);
            widget.OnUnload -= this.WidgetUnloaded;

            return true;
        }

        /// <summary>
        /// Iterates by index from the end so that Remove shrinking children does not skip entries.
        /// The final Clear calls empty both collections in either mode.
        /// </summary>
        public void Clear(bool unload = false)
        {
            for (int i = this.children.Count - 1; i >= 0; i--)
            {
                if (unload)
                    this.children[i].Unload();
                else
                    Remove(this.children[i]);
            }

            this.children.Clear();
            this.namedChildren.Clear();
        }

        /// <summary>
        /// Handler attached in Add, so that a widget raising OnUnload removes itself from this
        /// manager.
        /// </summary>
        private void WidgetUnloaded(Widget widget)
        {
            Remove(widget);
        }

        /// <summary>
        /// LostFocus and the end of a drag happen only when focus actually changes, including a
        /// change to null. Passing the widget that already has focus does nothing beyond
        /// reassigning it.
        /// </summary>
        public void SetFocus(Widget widget)
        {
            if (this.focus != null && this.focus != widget)
            {
                this.focus.LostFocus();
            }

            if (this.dragWidget != null && this.focus != widget)
            {
                this.dragWidget.EndDrag();
            }

            this.focus = widget;
        }

        /// <summary>
        /// Only records the reference; Update reads it at the start of the next frame.
        /// </summary>
        public void StartDrag(Widget widget)
        {
            this.dragWidget = widget;
        }

        public void EndDrag()
        {
            this.dragWidget = null;
        }

        public void Resize(Point size)
        {
            Resize(size.X, size.Y);
        }

        /// <summary>
        /// Only stores the size read by ScreenWidth, ScreenHeight and ScreenSize; neither the
        /// viewport nor the widgets are touched.
        /// </summary>
        public void Resize(int width, int height)
        {
            this.screenSize = new Point(width, height);
        }

        /// <summary>
        /// Only widgets that are named and marked Serializable are written, so unnamed widgets
        /// never reach the saved XML.
        /// </summary>
        public XElement ToXml()
        {
            var root = new XElement("GUI");
            foreach (Widget w in this.namedChildren.Values)
            {
                if (w.Serializable)
                    root.Add(w.ToXml());
            }
            return root;
        }

        /// <summary>
        /// xmlDoc must contain a GUI child element, because Element returns null otherwise. This
        /// means the element from ToXml has to be wrapped in a parent first. Only existing named
        /// widgets are updated in place; unknown names are skipped and no widgets are created.
        /// </summary>
        public void FromXml(XElement xmlDoc)
        {
            foreach (XElement ele in xmlDoc.Element("GUI").Elements("Widget"))
            {
                string name = XElementIntegralAttributeToNullable.AttributeToString(ele, "name");
                if (string.IsNullOrEmpty(name) || !this.namedChildren.ContainsKey(name))
                    continue;

                this.namedChildren[name].FromXml(ele);
            }
        }

        /// <summary>
        /// Named child widgets.
        /// </summary>
        public Dictionary<string, Widget> Child
        {
            // Returns the internal dictionary itself, so changes made through it bypass the
            // bookkeeping in Add and Remove.
            get { return this.namedChildren; }
        }

        public int ScreenWidth
        {
            get { return this.screenSize.X; }
        }

        public int ScreenHeight
        {
            get { return this.screenSize.Y; }
        }

        public Point ScreenSize
        {
            get { return this.screenSize; }
        }

        public GameManager Game
        {
            get { return game; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return game.GraphicsDevice; }
        }

        public MouseState Mouse
        {
            // The state captured at the start of the latest Update.
            get { return this.mouseState; }
        }

        public TimeSpan DoubleClickTime
        {
            get { return Game.DoubleClickTime; }
        }

        public Font DefaultFont
        {
            get { return this.defaultFont; }
        }

        public Widget DragWidget
        {
            get { return this.dragWidget; }
        }

        public Widget FocussedWidget
        {
            get { return this.focus; }
        }
    }

    public class InvalidGuiManagerException : CustomException
    {
        /// <summary>
        /// Reads widget.GuiManager to build the message, so the widget must already be bound to a
        /// manager, as the branch in Add ensures.
        /// </summary>
        public InvalidGuiManagerException(Widget widget, GUIManager gui)
            :
                base(
                string.Format(
                    "Gui manager on widget '{0}' was not null, but also not equal to '{1}'. Was '{2}' instead.",
                    widget.ToString(), gui.ToString(), widget.GuiManager.ToString()))
        {
        }
    }
}
