/*
 * An "x" label tied to a KeybindControl whose opacity marks its state: 0.25 at rest, 0.5 under the
 * mouse, and on a click full opacity followed by a second call to 0.5 with the flag set.
 */
using Microsoft.Xna.Framework;
using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xna.Input;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    public class KeybindDeleteControl : Label
    {
        private KeybindControl keybindControl;
        private float lowOpacity = 0.25f;
        private float midOpacity = 0.5f;

        /// <summary>
        /// The text is a single x, drawn centered at the font's default size.
        /// </summary>
        public KeybindDeleteControl(KeybindControl keybindControl, Font font, int x, int y, int width, int height)
            : base("x", font, font.DefaultSize, x, y, width, height, new Padding(0), false, false, false, false)
        {
            TextAlign = TextAlign.Center;
            SetOpacity(lowOpacity, false);
            this.keybindControl = keybindControl;
        }

        protected override void MouseOver(int x, int y)
        {
            base.MouseOver(x, y);
            SetOpacity(midOpacity, false);
        }

        protected override void MouseOut(int x, int y)
        {
            base.MouseOut(x, y);
            SetOpacity(lowOpacity, false);
        }

        public override void Click()
        {
            base.Click();
            SetOpacity(1.0f, false);
            SetOpacity(midOpacity, true);
        }

        /// <summary>
        /// Exposes the control this was built for; this class only stores it.
        /// </summary>
        public KeybindControl KeybindControl
        {
            get { return keybindControl; }
        }
    }

}
