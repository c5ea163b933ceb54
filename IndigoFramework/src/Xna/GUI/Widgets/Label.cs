/*
 * Text widget that draws one line of processed text with a chosen font, size, bold and italic,
 * aligned inside padding, with an optional one-pixel border. The raw text is kept beside a
 * processed display copy, and tab settings reprocess it. With auto-size on, any change that alters
 * the measured text (text, font size, style, padding) refits width and height through Resize.
 * Without auto-size, the label keeps its given size and clips instead. All labels share one lazily
 * created 1x1 white texture, tinted at draw time, for the border lines.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

using Indigo.Framework.Xml;
using Indigo.Framework.Xna.Fonts;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    public class Label : Widget
    {
        // Static, per-class.
        #region Static Data

        public static Color DefaultBorderColor = Color.Gray;
        /// <summary>
        /// Text padding for the constructor overloads that take no padding argument.
        /// </summary>
        public static Padding DefaultPadding = new Padding(5);

        /// <summary>
        /// One texture shared by every label, created on first access through borderTexture.
        /// </summary>
        private static Texture2D _borderTexture;

        #endregion

        // Data.
        #region Data

        private string baseText;
        /// <summary>
        /// Display copy derived from baseText; this is what gets measured and drawn.
        /// </summary>
        private string text;
        private Padding padding;
        private bool bold, italic;
        private bool border;
        private bool autoSize;

        private TextAlign textAlign = TextAlign.TopLeft;

        /// <summary>
        /// Extra horizontal shift added only to the drawn text, not to measurement or the border.
        /// It is left for subclasses to set.
        /// </summary>
        protected int textOffset;

        private Color borderColor;

        private bool ignoreTab;

        /// <summary>
        /// With ignoreTab false and tabSize above zero, each tab becomes tabSize spaces; otherwise
        /// tabs are dropped.
        /// </summary>
        private int tabSize = 4;

        #endregion

        // Constructors.
        #region Label(..)

        public Label(string text, Font font)
            : this(text, font, 0, 0) { }

        public Label(string text, Font font, int x, int y, bool bold = false, bool italic = false)
            : this("", text, font, x, y, bold, italic) { }

        public Label(string name, string text, Font font, int x, int y, bool bold = false, bool italic = false)
            : this(name, text, font, x, y, 0, 0, bold, italic, true) { }

        public Label(string text, Font font, float ptSize, int x, int y, bool bold = false, bool italic = false)
            : this("", text, font, ptSize, x, y, bold, italic) { }

        public Label(string name, string text, Font font, float ptSize, int x, int y, bool bold = false, bool italic = false)
            : this(name, text, font, ptSize, x, y, 0, 0, Label.DefaultPadding, false, bold, italic, true) { }

        public Label(string text, Font font, int x, int y, int width, int height, bool bold = false, bool italic = false, bool autoSize = true)
            : this("", text, font, x, y, width, height, bold, italic, autoSize) { }

        public Label(string name, string text, Font font, int x, int y, int width, int height, bool bold = false, bool italic = false, bool autoSize = true)
            : this(name, text, font, font.DefaultSize, x, y, width, height, Label.DefaultPadding, false, bold, italic, autoSize) { }

        public Label(string text, Font font, float ptSize, int x, int y, int width, int height, Padding padding, bool border, bool bold = false, bool italic = false, bool autoSize = true)
            : this("", text, font, ptSize, x, y, width, height, padding, border, bold, italic, autoSize) { }

        /// <summary>
        /// Master constructor that every overload chains into. The base widget gets zero padding;
        /// this label's own padding applies only to text placement and auto-size.
        /// </summary>
        public Label(string name, string text, Font font, float ptSize, int x, int y, int width, int height, Padding padding, bool border, bool bold = false, bool italic = false, bool autoSize = true)
            : base(name, x, y, width, height, new Padding(0))
        {
            this.padding = padding;
            this.Font = font;
            // Font and size must be set before ProcessText and Resize below, because both measure
            // with them.
            this.fontSize = ptSize;
            this.baseText = text;
            // Text is processed here and when IgnoreTab or TabSize changes; the Text setter stores
            // the value without processing.
            this.text = ProcessText(this.baseText);
            this.border = border;
            this.bold = bold;
            this.italic = italic;
            this.autoSize = autoSize;

            borderColor = DefaultBorderColor;

            // A fixed-size label clips text that overflows its area; an auto-sized one is fitted
            // right away.
            if (!autoSize)
            {
                this.EnforceClipping = true;
            }
            else
            {
                Resize();
            }
        }

        #endregion

        /// <summary>
        /// Called when the font size changes; auto-size remeasures at the new size.
        /// </summary>
        protected override void FontSizeChanged(float fromSize, float toSize)
        {
            base.FontSizeChanged(fromSize, toSize);

            if (autoSize)
            {
                Resize();
            }
        }

        protected virtual void Resize()
        {
            int x = Font.CalcWidth(this.text, FontSize, bold, italic);
            int y = Font.GetLineSize(FontSize, bold, italic);

            x += this.padding.Left + this.padding.Right;
            y += this.padding.Top + this.padding.Bottom;

            SetWidth(x); SetHeight(y);
        }

        protected override void BeginRender(SpriteBatch batch)
        {
            // Sorts this widget's batch by texture and blends by alpha.
            batch.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend);
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            float opacity = Opacity;
            // Disabled labels draw their text at two thirds of their opacity; the border below
            // uses the full Opacity.
            if (IsDisabled) { opacity *= 0.66f; }

            // The amount of horizontal space to shift the drawn text by.
            // Defaults to Left alignment.
            int xPos; int yPos;
            if (textAlign.Horizontal == HorizontalAlign.Center)
            {
                int windowX = windowArea.Width - padding.Left - padding.Right;
                int stringX = Font.CalcWidth(this.text, FontSize, bold, italic);
                // Centers within the padded area. For example, width 100, padding 5 on both sides
                // and text 40 wide give (90 - 40) / 2 + 5 = 30. Integer division drops a half
                // pixel, and text wider than the area gets a negative offset.
                xPos = (windowX - stringX) / 2 + padding.Left;
            }
            else if (textAlign.Horizontal == HorizontalAlign.Right)
            {
                int stringX = Font.CalcWidth(this.text, FontSize, bold, italic);
                // Right-aligns against the right padding; with the same numbers, 100 - 5 - 40 =
                // 55.
                xPos = (windowArea.Width - padding.Right - stringX);
            }
            else
            { xPos = padding.Left; }

            if (textAlign.Vertical == VerticalAlign.Center)
            {
                int windowY = windowArea.Height - padding.Top - padding.Bottom;
                int stringY = Font.GetLineSize(FontSize, bold, italic);
                yPos = (windowY - stringY) / 2 + padding.Top;
            }
            else if (textAlign.Vertical == VerticalAlign.Bottom)
            {
                int stringY = Font.GetLineSize(FontSize, bold, italic);
                yPos = windowArea.Height - padding.Bottom - stringY;
            }
            else
            { yPos = padding.Top; }

            // x and y are the widget's drawing position; textOffset shifts only the text.
            Font.DrawString(batch, this.text, FontSize, x + xPos + textOffset, y + yPos, FontColor * opacity, bold, italic);

            if (border)
            {
                // Each edge is the shared texture stretched to a one-pixel line, drawn top, left,
                // bottom, right. Math.Max keeps the bottom and right lines at offset zero when the
                // area has no height or width.
                batch.Draw(borderTexture, new Rectangle(x, y, windowArea.Width, 1), borderColor * this.Opacity);
                batch.Draw(borderTexture, new Rectangle(x, y, 1, windowArea.Height), borderColor * this.Opacity);
                batch.Draw(borderTexture, new Rectangle(x, y + Math.Max(windowArea.Height - 1, 0), windowArea.Width, 1), borderColor * this.Opacity);
                batch.Draw(borderTexture, new Rectangle(x + Math.Max(windowArea.Width - 1, 0), y, 1, windowArea.Height), borderColor * this.Opacity);
            }
        }

        /// <summary>
        /// Stores text that is already in display form and refits when auto-sizing. Callers other
        /// than the Text setter pass text through ProcessText first.
        /// </summary>
        protected virtual void SetText(string newText)
        {
            this.text = newText;

            if (autoSize)
            {
                Resize();
            }
        }

        /// <summary>Used to process text for newlines, tabs, etc.</summary>
        protected virtual string ProcessText(string text)
        {
            // A tab appends tabSize spaces to the text so far rather than moving to a tab stop.
            // Every other control character, newlines included, is dropped. For example, "ab\tc"
            // with tabSize 4 becomes "ab    c", and with IgnoreTab set it becomes "abc".
            string sb = "";

            foreach (char chr in text)
            {
                if (chr == '\t' && !ignoreTab && tabSize > 0)
                {
                    sb = sb.PadRight(sb.Length + tabSize);
                }
                else if (!char.IsControl(chr))
                {
                    sb += chr;
                }
            }

            return sb;
        }

        // Internal.
        #region Texture Management

        private void CreateTexture()
        {
            // A single white pixel, so tinting with borderColor at draw time yields the border
            // color. GuiManager.GraphicsDevice must exist when the first border is drawn.
            _borderTexture = new Texture2D(GuiManager.GraphicsDevice, 1, 1);
            Color[] data = { Color.White };
            _borderTexture.SetData<Color>(data);
        }

        #endregion

        // Properties.
        #region BorderColor

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        #endregion
        #region Border

        public bool Border
        {
            get { return border; }
            set { border = value; }
        }

        #endregion
        #region Text

        public string Text
        {
            get { return text; }
            // baseText keeps the raw value so that a later IgnoreTab or TabSize change reprocesses
            // it.
            set { baseText = value; SetText(value); }
        }

        #endregion
        #region Bold

        public bool Bold
        {
            get { return bold; }
            set
            {
                // Bold alters measured width and line height, so auto-size refits.
                bold = value;

                if (autoSize)
                {
                    Resize();
                }
            }
        }

        #endregion
        #region Italic

        public bool Italic
        {
            get { return italic; }
            set
            {
                // Italic alters measured width and line height, so auto-size refits.
                italic = value;

                if (autoSize)
                {
                    Resize();
                }
            }
        }

        #endregion
        #region TextPadding

        public Padding TextPadding
        {
            get { return padding; }
            set
            {
                // Padding is part of the fitted size, so auto-size refits.
                padding = value;

                if (autoSize)
                {
                    Resize();
                }
            }
        }

        #endregion
        #region IgnoreTab

        public bool IgnoreTab
        {
            get { return ignoreTab; }
            set
            {
                // An unchanged value returns early, skipping the reprocessing and resize.
                if (ignoreTab == value) return;

                ignoreTab = value;
                SetText(ProcessText(baseText));
            }
        }

        #endregion
        #region TabSize

        public int TabSize
        {
            get { return tabSize; }
            set
            {
                if (tabSize == value) return;

                tabSize = value;
                // Reprocesses from baseText, so text set through Text gets its tabs expanded or
                // dropped at this point.
                SetText(ProcessText(baseText));
            }
        }

        #endregion
        #region AutoSize

        public bool AutoSize
        {
            get { return autoSize; }
            set
            {
                // Turning auto-size on fits the label at once. Turning it off keeps the current
                // size and the current clipping setting.
                autoSize = value;
                if (autoSize)
                {
                    Resize();
                }
            }
        }

        #endregion
        
        protected Texture2D borderTexture
        {
            get
            {
                // Created on first access, so no graphics device is needed until a border is
                // actually drawn.
                if (_borderTexture == null)
                {
                    CreateTexture();
                }

                return _borderTexture;
            }
        }

        /// <summary>
        /// Read only at render time, so changing it needs no resize.
        /// </summary>
        public TextAlign TextAlign
        {
            get { return textAlign; }
            set { textAlign = value; }
        }
    }
}
