using Indigo.Framework.Xna.Fonts;

namespace Indigo.Framework.Xna.GUI.Widgets
{
    /// <summary>
    /// A text button that plays mouseSound when the mouse enters it and clickSound when clicked.
    /// </summary>
    public class MenuButton : Label
    {
        private Sound clickSound;
        private Sound mouseSound;

        public MenuButton(string text, Font font, int x, int y, Sound clickSound, Sound mouseSound)
            : base(text, font, x, y)
        {
            this.clickSound = clickSound;
            this.mouseSound = mouseSound;
        }

        protected override void MouseOver(int x, int y)
        {
            base.MouseOver(x, y);
            if (mouseSound != null)
                mouseSound.Play();
        }

        public override void Click()
        {
            if (clickSound != null)
                clickSound.Play();
            base.Click();
        }
    }
}
