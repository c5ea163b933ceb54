using Indigo.Framework.Xna.Fonts;
using Microsoft.Xna.Framework.Input;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    public delegate void RequestKeybindEventHandler(KeybindControl control);

    /// <summary>
    /// One bind slot. A click shows "..." and raises OnRequestKeybind; the owner then sets Text and
    /// calls Unfocus, or calls CancelBind to bring the old text back.
    /// </summary>
    public class KeybindControl : Label
    {
        private string previousText;
        private bool waiting;
        private bool pressBound;

        public event RequestKeybindEventHandler OnRequestKeybind;

        public KeybindControl(string name, Font font, int x, int y, int width, int height)
            : base(name, "", font, x, y, width, height, false, false, false)
        {
            canFocus = true;
        }

        public override void Click()
        {
            if (pressBound)
            {
                pressBound = false;
                return;
            }
            base.Click();
            if (!waiting)
            {
                previousText = Text;
                Text = "...";
                waiting = true;
            }
            if (OnRequestKeybind != null)
                OnRequestKeybind(this);
        }

        /// <summary>Ends the wait, keeping the current Text.</summary>
        public void Unfocus()
        {
            // When the left button was the bound input, its release must not ask again.
            pressBound = waiting && Mouse.GetState().LeftButton == ButtonState.Pressed;
            waiting = false;
            if (HasFocus)
                GuiManager.SetFocus(null);
        }

        public void CancelBind()
        {
            if (waiting)
                Text = previousText;
            Unfocus();
        }
    }
}
