/*
 * Horizontal slider drawn as a base image with a bar image cut to the value's share of the range.
 * A left press or a drag maps the mouse x onto min to max and assigns Value, which refreshes the
 * optional centered label and raises OnValueChanged. SetValue accepts any object that converts to
 * a double.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xna.Input;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    public class Slider : ImageWidget, IValueWidget
    {
        protected SourceTexture barTexture;
        private double max;
        private double min;
        private double val;
        private int labelPrecision;

        public event ValueChangedEventHandler OnValueChanged;

        public Label Label
        {
            get;
            set;
        }

        /// <summary>
        /// Constructors without a font show no label; those with one show it by default with two
        /// decimals. The height always comes from the base image.
        /// </summary>
        public Slider(SourceTexture baseTexture, SourceTexture barTexture, int x, int y, int width, double min = 0, double max = 1, double val = 1)
            : this("", baseTexture, barTexture, x, y, width, min, max, val)
        {
        }

        public Slider(string name, SourceTexture baseTexture, SourceTexture barTexture, int x, int y, int width, double min = 0, double max = 1, double val = 1)
            : this(name, null, baseTexture, barTexture, x, y, width, min, max, val, false)
        {
        }

        public Slider(Font font, SourceTexture baseTexture, SourceTexture barTexture, int x, int y, int width, double min = 0, double max = 1, double val = 1, bool showLabel = true, int labelPrecision = 2)
            : this("", font, baseTexture, barTexture, x, y, width, min, max, val, showLabel, labelPrecision)
        {
        }

        public Slider(string name, Font font, SourceTexture baseTexture, SourceTexture barTexture, int x, int y, int width, double min = 0, double max = 1, double val = 1, bool showLabel = true, int labelPrecision = 2)
            : base(name, baseTexture, x, y, width, baseTexture.Height)
        {
            this.barTexture = barTexture;
            this.min = min;
            this.max = max;
            // The starting value is stored as given, without clamping and without raising
            // OnValueChanged.
            this.val = val;
            this.labelPrecision = labelPrecision;
            draggable = true;

            if (font != null && showLabel)
            {
                this.Font = font;
                ShowLabel();
            }
        }

        /// <summary>
        /// Does nothing without a font or when a label already exists; the text uses the invariant
        /// culture, so 0.3333 at precision 2 shows as 0.33 on any system, and the label lets clicks
        /// through to the slider.
        /// </summary>
        public void ShowLabel()
        {
            if (this.Font == null || this.Label != null)
                return;

            Label = new Label(Math.Round(val, labelPrecision).ToString(System.Globalization.CultureInfo.InvariantCulture), Font);
            Label.ClickThrough = true;
            AddChild(Label);
            RepositionLabel();
        }

        /// <summary>
        /// Centers the label with integer division: a 200-wide area and a 37-wide label put it at x
        /// 81.
        /// </summary>
        public void RepositionLabel()
        {
            if (Label == null)
                return;

            Label.SetPosition((clientArea.Width - Label.Width) / 2, (clientArea.Height - Label.Height) / 2);
        }

        public void RefreshLabel()
        {
            if (Label == null)
                return;
            Label.Text = Math.Round(val, labelPrecision).ToString(System.Globalization.CultureInfo.InvariantCulture);
            RepositionLabel();
        }

        protected override void MouseDown(int x, int y, MouseButton button)
        {
 	        base.MouseDown(x, y, button);
            // A left press jumps the value to the pointer straight away.
            if (button == MouseButton.Left)
                DragSlider(x);
        }

        protected override void MouseMove(int x, int y, int prevX, int prevY, bool leftButton, bool middleButton, bool rightButton)
        {
 	        base.MouseMove(x, y, prevX, prevY, leftButton, middleButton, rightButton);
            // Moves change the value only while dragging is set.
            if (dragging)
            {
                DragSlider(x);
            }
        }

        /// <summary>
        /// x is clamped so the first pixel gives min and the last gives max: width 101, range 0 to
        /// 10, x 50 gives 50/100*10 = 5.
        /// </summary>
        private void DragSlider(int x)
        {
            x = Calc.Clamp(x, 0, clientArea.Width - 1);
            Value = (double)x / (clientArea.Width - 1) * (max - min) + min;
        }

        protected override void Render(SpriteBatch batch, int x, int y)
        {
            base.Render(batch, x, y);

            if (barTexture != null)
            {
                // An empty range (max equals min) draws no bar.
                double ratio = max == min ? 0 : (val - min) / (max - min);
                // The bar is drawn from the left edge, and the same share of the bar image is
                // cropped from its left, so at ratio 0.5 a 200-wide slider with a 100-wide image
                // draws 100 pixels from the image's first 50.
                batch.Draw(barTexture, new Rectangle(x, y, Calc.Round(clientArea.Width * ratio), WindowArea.Height), new Rectangle(0, 0, Calc.Round(barTexture.Width * ratio), barTexture.Height), Color.White * Opacity);
            }
        }

        public void SetValue(object val)
        {
            try
            {
                Value = Convert.ToDouble(val);
            }
            catch (Exception e)
            {
                if (e is InvalidCastException || e is FormatException)
                {
                    Dev.WriteLine(Indigo.Framework.IO.LogType.Error, "Exception of type '{0}' occurred while " +
                        "casting value '{1}' of type '{2}' to double in '{3}'. Value was not set.", e.GetType().ToString(), 
                        val.ToString(), val.GetType().ToString(), ToString());
                }
                else
                    throw;
            }
        }

        public double Value
        {
            get
            {
                return val;
            }
            // There is no range or equality check: every assignment refreshes the label and then
            // raises OnValueChanged.
            set
            {
                val = value;
                if (Label != null)
                    RefreshLabel();

                if (OnValueChanged != null)
                    OnValueChanged(this, val);
            }
        }

        public double Min
        {
            get
            {
                return min;
            }
            // Raising min pulls a smaller value up through Value, so the event fires even when the
            // value stays put: min 0.5 with value 0.2 makes it 0.5.
            set
            {
                min = value;
                Value = Math.Max(Value, min);
            }
        }

        public double Max
        {
            get
            {
                return max;
            }
            // Works like Min, pulling a larger value down to the new max.
            set
            {
                max = value;
                Value = Math.Min(Value, max);
            }
        }

        public int LabelPrecision
        {
            get
            {
                return labelPrecision;
            }
            set
            {
                labelPrecision = value;
                if (Label != null)
                    RefreshLabel();
            }
        }
    }
}
