using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xna.Input;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Indigo.Framework.Xna.GUI
{
    public delegate void ClickEventHandler(Widget source);

    public delegate void UnloadEventHandler(Widget widget);

    /// <summary>
    /// A rectangle in the GUI tree. Its area is in the parent's client coordinates (the parent's
    /// area minus padding, shifted by the parent's View); children are drawn over it and take the
    /// mouse first. Show/Hide and SetOpacity may fade over time, driven by UpdateAll.
    /// </summary>
    public class Widget
    {
        /// <summary>Seconds a fade takes from 0 to 1.</summary>
        private const double FadeSeconds = 0.5;

        #region Data

        private string name;
        private Widget parent;
        private GUIManager guiManager;
        private List<Widget> children;
        private ReadOnlyCollection<Widget> readOnlyChildren;
        private Dictionary<string, Widget> namedChildren;

        protected Rectangle windowArea;
        protected Rectangle clientArea;
        private Padding padding;
        private Point view;

        private bool visible = true;
        private bool disabled;
        /// <summary>Show/Hide level, 0 to 1; the widget is drawn while it is above 0.</summary>
        private float shown = 1f;
        private float opacity = 1f, targetOpacity = 1f;
        private TimeSpan? lastTime;

        private MouseState prevMouse;
        private bool hasPrevMouse;
        private bool mouseOver;
        private bool clickStarted;

        protected bool canFocus;
        protected bool draggable;
        protected bool dragging;

        protected float fontSize;
        private Color fontColor = Color.White;

        #endregion

        public event ClickEventHandler OnClick;
        public event UnloadEventHandler OnUnload;

        #region Widget(..)

        public Widget(string name, int x, int y, int width, int height)
            : this(name, x, y, width, height, new Padding(0)) { }

        public Widget(string name, int x, int y, int width, int height, Padding padding)
        {
            this.name = name;
            this.children = new List<Widget>();
            this.readOnlyChildren = this.children.AsReadOnly();
            this.namedChildren = new Dictionary<string, Widget>();
            this.windowArea = new Rectangle(x, y, width, height);
            this.padding = padding;
            UpdateClientArea();
        }

        #endregion

        #region Tree

        /// <summary>
        /// Named children are also indexed by name. The child gets this widget's GUIManager.
        /// </summary>
        public void AddChild(Widget child)
        {
            child.parent = this;
            this.children.Add(child);
            if (!string.IsNullOrEmpty(child.Name))
                this.namedChildren.Add(child.Name, child);
            child.SetGuiManager(this.guiManager);
        }

        /// <summary>Takes the child out of this widget, and out of its names when it has one.</summary>
        public void RemoveChild(Widget child)
        {
            this.children.Remove(child);
            if (!string.IsNullOrEmpty(child.Name))
                this.namedChildren.Remove(child.Name);
        }

        public void SetGuiManager(GUIManager manager)
        {
            this.guiManager = manager;
            foreach (Widget child in this.children)
                child.SetGuiManager(manager);
        }

        /// <summary>
        /// Unloads the children, then raises OnUnload (GUIManager removes the widget on it).
        /// </summary>
        public void Unload()
        {
            foreach (Widget child in this.children)
                child.Unload();
            if (OnUnload != null)
                OnUnload(this);
        }

        #endregion

        #region Update

        /// <summary>
        /// Advances the fades and routes the mouse (GuiManager.Mouse) through this subtree.
        /// x, y is the screen position of the parent's client origin and area the screen rectangle
        /// the widget is clipped to. The first widget under the mouse clears mouseInWidget (widgets
        /// below then see the mouse as outside) and passToGame. active is false under a hidden or
        /// disabled parent. Returns the focusable widget a press landed on, or null.
        /// </summary>
        public Widget UpdateAll(TimeSpan currentTime, int x, int y, Rectangle area, ref bool passToGame,
                                ref bool mouseInWidget, bool active)
        {
            double seconds = this.lastTime.HasValue ? (currentTime - this.lastTime.Value).TotalSeconds : 0;
            this.lastTime = currentTime;
            this.shown = Approach(this.shown, this.visible ? 1f : 0f, seconds);
            this.opacity = Approach(this.opacity, this.targetOpacity, seconds);

            // Edges and wheel steps are taken against this widget's own previous state.
            MouseState mouse = GuiManager.Mouse;
            MouseState prev = this.hasPrevMouse ? this.prevMouse : mouse;
            this.prevMouse = mouse;
            this.hasPrevMouse = true;

            Rectangle screen = new Rectangle(x + windowArea.X, y + windowArea.Y, windowArea.Width, windowArea.Height);
            Rectangle visibleArea = Rectangle.Intersect(screen, area);
            active = active && this.visible;
            // Whether the mouse is on this widget or its children and not on anything above.
            bool inside = active && mouseInWidget && visibleArea.Contains(mouse.X, mouse.Y);
            bool leftDown = Pressed(mouse.LeftButton, prev.LeftButton);
            bool rightDown = Pressed(mouse.RightButton, prev.RightButton);
            bool middleDown = Pressed(mouse.MiddleButton, prev.MiddleButton);

            // Children are drawn over this widget, the last added on top, so they go first.
            Widget focus = null;
            int clientX = screen.X + padding.Left, clientY = screen.Y + padding.Top;
            Rectangle childArea = EnforceClipping ? visibleArea : area;
            for (int i = this.children.Count - 1; i >= 0; i--)
            {
                Widget f = this.children[i].UpdateAll(currentTime, clientX - view.X, clientY - view.Y, childArea,
                                                     ref passToGame, ref mouseInWidget, active && !this.disabled);
                if (focus == null)
                    focus = f;
            }

            // A click-through widget leaves the mouse to its parent; while a widget is dragged, no
            // other widget takes the mouse.
            bool hit = inside && mouseInWidget && !ClickThrough &&
                       (GuiManager.DragWidget == null || GuiManager.DragWidget == this);
            if (hit)
            {
                mouseInWidget = false;
                passToGame = false;
            }
            // A disabled widget still covers what lies beneath it, but takes no input.
            hit = hit && !this.disabled;

            int localX = mouse.X - clientX, localY = mouse.Y - clientY;
            if (hit != this.mouseOver)
            {
                this.mouseOver = hit;
                if (hit)
                    MouseOver(localX, localY);
                else
                    MouseOut(localX, localY);
            }

            if ((hit || this.dragging) && (mouse.X != prev.X || mouse.Y != prev.Y))
                MouseMove(localX, localY, prev.X - clientX, prev.Y - clientY, mouse.LeftButton == ButtonState.Pressed,
                          mouse.MiddleButton == ButtonState.Pressed, mouse.RightButton == ButtonState.Pressed);

            if (hit && (leftDown || rightDown || middleDown))
            {
                // Focus goes to the nearest widget that can take it, so a press on a menu item
                // keeps its menu focused.
                Widget f = this;
                while (f != null && !f.canFocus)
                    f = f.parent;
                GuiManager.SetFocus(f);
                if (focus == null)
                    focus = f;

                if (leftDown)
                {
                    this.clickStarted = true;
                    MouseDown(localX, localY, MouseButton.Left);
                }
                if (rightDown)
                    MouseDown(localX, localY, MouseButton.Right);
                if (middleDown)
                    MouseDown(localX, localY, MouseButton.Middle);
            }

            // A click is a left press and release both on this widget.
            if (mouse.LeftButton == ButtonState.Released && prev.LeftButton == ButtonState.Pressed)
            {
                if (this.dragging)
                    EndDrag();
                if (hit && this.clickStarted)
                    Click();
                this.clickStarted = false;
            }

            if (hit && mouse.ScrollWheelValue != prev.ScrollWheelValue)
            {
                // One unit per wheel notch (120), positive up.
                double? units = (mouse.ScrollWheelValue - prev.ScrollWheelValue) / 120d;
                Scroll(ref units);
            }

            if (active && !inside && (leftDown || rightDown || middleDown))
                OutsideClick();

            return focus;
        }

        private static bool Pressed(ButtonState state, ButtonState prevState)
        {
            return state == ButtonState.Pressed && prevState == ButtonState.Released;
        }

        private static float Approach(float value, float target, double seconds)
        {
            float step = (float)(seconds / FadeSeconds);
            return value < target ? Math.Min(value + step, target) : Math.Max(value - step, target);
        }

        #endregion

        #region Render

        /// <summary>
        /// Draws this widget, then its children over it. x, y and area are in screen coordinates,
        /// area being the current device viewport; with EnforceClipping the viewport is narrowed
        /// to this widget's area while it and its children draw.
        /// </summary>
        public void RenderAll(SpriteBatch batch, int x, int y, Rectangle area)
        {
            // Hidden and faded out.
            if (this.shown <= 0f)
                return;

            Rectangle screen = new Rectangle(x + windowArea.X, y + windowArea.Y, windowArea.Width, windowArea.Height);
            Rectangle clip = EnforceClipping ? Rectangle.Intersect(screen, area) : area;
            if (clip.Width <= 0 || clip.Height <= 0)
                return;

            GraphicsDevice device = GuiManager.GraphicsDevice;
            Viewport old = device.Viewport;
            if (EnforceClipping)
                device.Viewport = new Viewport(clip);

            BeginRender(batch);
            Render(batch, screen.X - device.Viewport.X, screen.Y - device.Viewport.Y);
            batch.End();

            foreach (Widget child in this.children)
                child.RenderAll(batch, screen.X + padding.Left - view.X, screen.Y + padding.Top - view.Y, clip);

            if (EnforceClipping)
                device.Viewport = old;
        }

        protected virtual void BeginRender(SpriteBatch batch)
        {
            batch.Begin();
        }

        /// <summary>x, y: this widget's top-left in the current viewport.</summary>
        protected virtual void Render(SpriteBatch batch, int x, int y)
        {
        }

        #endregion

        #region Input hooks

        public virtual void Click()
        {
            if (OnClick != null)
                OnClick(this);
        }

        /// <summary>Coordinates passed to the mouse hooks are relative to the client area.</summary>
        protected virtual void MouseOver(int x, int y)
        {
        }

        protected virtual void MouseOut(int x, int y)
        {
        }

        /// <summary>A left press on a draggable widget starts a drag.</summary>
        protected virtual void MouseDown(int x, int y, MouseButton button)
        {
            if (this.draggable && button == MouseButton.Left)
            {
                this.dragging = true;
                GuiManager.StartDrag(this);
            }
        }

        /// <summary>Called while the mouse moves over the widget, or anywhere while it is dragged.</summary>
        protected virtual void MouseMove(int x, int y, int prevX, int prevY, bool leftButton, bool middleButton, bool rightButton)
        {
        }

        public void EndDrag()
        {
            this.dragging = false;
            if (GuiManager != null && GuiManager.DragWidget == this)
                GuiManager.EndDrag();
        }

        /// <summary>
        /// Wheel units (positive up) go to the parent until a widget handles them.
        /// </summary>
        public virtual void Scroll(ref double? units)
        {
            if (this.parent != null && units != null)
                this.parent.Scroll(ref units);
        }

        /// <summary>Called on a press that lands outside this visible widget.</summary>
        public virtual void OutsideClick()
        {
        }

        public virtual void LostFocus()
        {
        }

        #endregion

        #region Visibility

        public virtual bool Show()
        {
            return Show(true);
        }

        public virtual bool Hide()
        {
            return Hide(true);
        }

        /// <summary>Visible turns true at once; with fade the widget fades in over time.</summary>
        public bool Show(bool fade)
        {
            bool changed = !this.visible;
            this.visible = true;
            if (!fade)
                this.shown = 1f;
            return changed;
        }

        /// <summary>Visible turns false at once; with fade the widget is drawn fading out.</summary>
        public bool Hide(bool fade)
        {
            bool changed = this.visible;
            this.visible = false;
            if (!fade)
                this.shown = 0f;
            return changed;
        }

        public void SetVisible(bool visible)
        {
            if (visible)
                Show(false);
            else
                Hide(false);
        }

        /// <summary>With animate the opacity moves to value over time.</summary>
        public void SetOpacity(float value, bool animate)
        {
            this.targetOpacity = value;
            if (!animate)
                this.opacity = value;
        }

        public void Enable()
        {
            this.disabled = false;
        }

        public void Disable()
        {
            Disable(true);
        }

        /// <summary>
        /// fade mirrors Hide/Show(bool); each widget draws its own disabled look (Label dims at
        /// once), so nothing fades here.
        /// </summary>
        public void Disable(bool fade)
        {
            this.disabled = true;
            if (this.dragging)
                EndDrag();
        }

        #endregion

        #region Geometry

        public virtual void SetPosition(int x, int y)
        {
            windowArea.X = x;
            windowArea.Y = y;
            UpdateClientArea();
        }

        public void SetY(int y)
        {
            SetPosition(windowArea.X, y);
        }

        public void SetSize(int width, int height)
        {
            windowArea.Width = width;
            windowArea.Height = height;
            UpdateClientArea();
        }

        public void SetWidth(int width)
        {
            SetSize(width, windowArea.Height);
        }

        public void SetHeight(int height)
        {
            SetSize(windowArea.Width, height);
        }

        public void SetPadding(Padding padding)
        {
            this.padding = padding;
            UpdateClientArea();
        }

        public void SetPadding(int all)
        {
            SetPadding(new Padding(all));
        }

        /// <summary>The children are placed at their position minus view.</summary>
        public void SetView(Point view)
        {
            this.view = view;
        }

        private void UpdateClientArea()
        {
            clientArea = new Rectangle(windowArea.X + padding.Left, windowArea.Y + padding.Top,
                                       windowArea.Width - padding.Left - padding.Right,
                                       windowArea.Height - padding.Top - padding.Bottom);
        }

        /// <summary>The window area in screen coordinates.</summary>
        public Rectangle GetScreenArea()
        {
            Rectangle area = windowArea;
            for (Widget p = this.parent; p != null; p = p.parent)
                area.Offset(p.windowArea.X + p.padding.Left - p.view.X, p.windowArea.Y + p.padding.Top - p.view.Y);
            return area;
        }

        #endregion

        #region Serialization

        public XElement ToXml()
        {
            return new XElement("Widget", new XAttribute("name", Name), new XAttribute("x", X),
                                new XAttribute("y", windowArea.Y), new XAttribute("width", Width),
                                new XAttribute("height", Height), new XAttribute("visible", Visible));
        }

        public void FromXml(XElement element)
        {
            SetPosition((int?)element.Attribute("x") ?? X, (int?)element.Attribute("y") ?? windowArea.Y);
            SetSize((int?)element.Attribute("width") ?? Width, (int?)element.Attribute("height") ?? Height);
            SetVisible((bool?)element.Attribute("visible") ?? Visible);
        }

        #endregion

        protected virtual void FontSizeChanged(float fromSize, float toSize)
        {
        }

        #region Properties

        public string Name
        {
            get { return name; }
        }

        public Widget Parent
        {
            get { return parent; }
        }

        public ReadOnlyCollection<Widget> Children
        {
            get { return readOnlyChildren; }
        }

        public Dictionary<string, Widget> NamedChildren
        {
            get { return namedChildren; }
        }

        public GUIManager GuiManager
        {
            get { return guiManager; }
        }

        public Rectangle WindowArea
        {
            get { return windowArea; }
        }

        public int X
        {
            get { return windowArea.X; }
        }

        public int Width
        {
            get { return windowArea.Width; }
        }

        public int Height
        {
            get { return windowArea.Height; }
        }

        public int Right
        {
            get { return windowArea.Right; }
        }

        public int ClientWidth
        {
            get { return clientArea.Width; }
        }

        public int ClientHeight
        {
            get { return clientArea.Height; }
        }

        public Point View
        {
            get { return view; }
        }

        public bool Visible
        {
            get { return visible; }
        }

        /// <summary>Own opacity times the Show/Hide fade times the parent's Opacity.</summary>
        public float Opacity
        {
            get { return opacity * shown * (parent != null ? parent.Opacity : 1f); }
        }

        public bool IsDisabled
        {
            get { return disabled; }
        }

        public bool HasFocus
        {
            get { return guiManager != null && guiManager.FocussedWidget == this; }
        }

        /// <summary>Clip drawing, and the children's input, to the window area.</summary>
        public bool EnforceClipping { get; set; }

        /// <summary>The mouse passes through to the parent.</summary>
        public bool ClickThrough { get; set; }

        /// <summary>Whether GUIManager.ToXml writes this widget.</summary>
        public bool Serializable { get; set; }

        public Font Font { get; set; }

        public virtual float FontSize
        {
            get { return fontSize; }
            set
            {
                float old = fontSize;
                fontSize = value;
                FontSizeChanged(old, value);
            }
        }

        public virtual Color FontColor
        {
            get { return fontColor; }
            set { fontColor = value; }
        }

        #endregion
    }
}
