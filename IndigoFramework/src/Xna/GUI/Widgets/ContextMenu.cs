/*
 * Pop-up menu of stacked text labels that starts hidden and closes itself when an item is clicked,
 * when it loses focus or on a click outside it. Each added item becomes a Label placed under the
 * previous child, plus a MenuItem pairing that label with the caller's handler. Font size, color,
 * bold and italic set on the menu are pushed to every item, and size and style changes restack the
 * items through Resize. Moving the menu shifts it back inside the right and bottom screen edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xna.Input;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    public class ContextMenu : FrameWidget
    {
        /// <summary>
        /// Copied into each menu when it is built, so changing it later only affects menus created
        /// afterwards.
        /// </summary>
        public static Sound DefaultClickSound;
        private Sound clickSound;
        private List<MenuItem> menuItems;

        private bool bold;
        private bool italic;

        public ContextMenu(Color color, Font font, float ptSize = 0.0f, bool bold = false, bool italic = false)
            : base("", color, 0, 0, 0, 0)
        {
            Font = font;
            clickSound = DefaultClickSound;
            // The list must exist before FontSize is set below, since the overriding setter walks
            // it and calls Resize.
            menuItems = new List<MenuItem>();

            EnforceClipping = false;
            SetVisible(false);
            canFocus = true;

            if (ptSize == 0.0f)
                FontSize = font.DefaultSize;
            else
                FontSize = ptSize;

            this.bold = bold;
            this.italic = italic;
        }

        /// <summary>
        /// The new label's top is the bottom of the last child, so items stack in the order added;
        /// the menu widens to the widest item and its height becomes the new item's bottom, so two
        /// 20-pixel items give a height of 40.
        /// </summary>
        public void AddMenuItem(string text, ClickEventHandler onClick, bool disabled = false)
        {
            int top;

            if (Children.Count > 0)
            {
                Rectangle prevArea = Children[Children.Count - 1].WindowArea;
                top = prevArea.Bottom;
            }
            else
            {
                top = 0;
            }

            Label widget = new Label(text, Font, FontSize, 0, top, bold, italic);
            widget.OnClick += ItemClicked;
            widget.EnforceClipping = false;
            widget.AutoSize = true;
            // A disabled item is still added and laid out.
            if (disabled)
                widget.Disable();
            SetSize(Math.Max(widget.Width, Width), widget.WindowArea.Bottom);

            AddChild(widget);
            menuItems.Add(new MenuItem(widget, onClick));
        }

        /// <summary>
        /// Any item click plays the click sound, when one is set, and closes the menu; the source
        /// is not used.
        /// </summary>
        private void ItemClicked(Widget source)
        {
            if (clickSound != null)
                clickSound.Play();
            Hide();
        }

        public override void LostFocus()
        {
            base.LostFocus();
            Hide(false);
        }

        public override bool Hide()
        {
            return Hide(false);
        }

        public override bool Show()
        {
            return Show(false);
        }

        /// <summary>
        /// Restacks the items under the first one, which keeps its own Y, and sizes the menu to the
        /// widest item and the last item's bottom; an empty menu is left as it is.
        /// </summary>
        public virtual void Resize()
        {
            if (menuItems.Count == 0)
                return;

            int width = 0;

            for (int i = 0; i < menuItems.Count; i++)
            {
                width = Math.Max(menuItems[i].Widget.WindowArea.Width, width);

                if (i > 0)
                    menuItems[i].Widget.SetY(menuItems[i - 1].Widget.WindowArea.Bottom);
            }

            SetSize(width, menuItems[menuItems.Count - 1].Widget.WindowArea.Bottom);
        }

        /// <summary>
        /// After the move, a menu overflowing the right or bottom screen edge is moved again so
        /// that edge meets the screen edge, converting through the parent's screen origin: screen
        /// 800 wide, parent at x 100, menu 150 wide, x 700 gives 550. It only moves left or up, and
        /// nothing is adjusted with no GUI manager.
        /// </summary>
        public override void SetPosition(int x, int y)
        {
            base.SetPosition(x, y);
            if (GuiManager != null)
            {
                Rectangle windowArea = GetScreenArea();
                Rectangle parentWindowArea = Parent.GetScreenArea();

                if (windowArea.Right > GuiManager.ScreenWidth || windowArea.Bottom > GuiManager.ScreenHeight)
                {
                    int localX = x;
                    int localY = y;

                    if (windowArea.Right > GuiManager.ScreenWidth)
                        localX = GuiManager.ScreenWidth - parentWindowArea.X - windowArea.Width;

                    if (windowArea.Bottom > GuiManager.ScreenHeight)
                        localY = GuiManager.ScreenHeight - parentWindowArea.Y - windowArea.Height;

                    SetPosition(localX, localY);
                }
            }
        }

        public override void OutsideClick()
        {
            Hide();

            base.OutsideClick();
        }

        /// <summary>
        /// A read-only view over the live list, so later additions show through it.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<MenuItem> MenuItems
        {
            get { return menuItems.AsReadOnly(); }
        }

        /// <summary>
        /// Labels size themselves, so a new font size needs the items restacked.
        /// </summary>
        public override float FontSize
        {
            get
            {
                return base.FontSize;
            }
            set
            {
                base.FontSize = value;
                foreach (MenuItem item in menuItems)
                {
                    item.Widget.FontSize = FontSize;
                }
                Resize();
            }
        }

        /// <summary>
        /// Color does not change label sizes, so no Resize follows.
        /// </summary>
        public override Color FontColor
        {
            get
            {
                return base.FontColor;
            }
            set
            {
                base.FontColor = value;
                foreach (MenuItem item in menuItems)
                {
                    item.Widget.FontColor = FontColor;
                }
            }
        }

        public bool Bold
        {
            get { return bold; }
            set
            {
                bold = value;
                foreach (MenuItem item in menuItems)
                {
                    item.Widget.Bold = bold;
                }
                Resize();
            }
        }

        public bool Italic
        {
            get { return italic; }
            set
            {
                italic = value;
                foreach (MenuItem item in menuItems)
                {
                    item.Widget.Italic = italic;
                }
                Resize();
            }
        }
    }

    public class MenuItem
    {
        private Label widget;
        private ClickEventHandler onClick;

        public MenuItem(Label widget, ClickEventHandler onClick)
        {
            this.widget = widget;
            this.OnClick = onClick;
        }

        public void Disable()
        {
            widget.Disable();
        }

        public void Enable()
        {
            widget.Enable();
        }

        public Label Widget
        {
            get { return widget; }
        }

        /// <summary>
        /// Removes the old handler from the label before adding the new one, so reassigning
        /// replaces the handler instead of stacking it; null just detaches.
        /// </summary>
        public ClickEventHandler OnClick
        {
            get
            {
                return onClick;
            }
            set
            {
                widget.OnClick -= onClick;
                if (value != null)
                {
                    widget.OnClick += value;
                }
                onClick = value;
            }
        }

        public string Text
        {
            get { return widget.Text; }
            set { widget.Text = value; }
        }
    }
}
