/*
 * Builds a panel with four labelled buttons, enlarges their font and stacks them centered down the
 * panel. Callers reach each button through its property to wire up actions.
 */
using Indigo.Framework.Events;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.Desktop;
using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xna.GUI.Widgets;

namespace PixelCrash.GUI
{
	public class IngameMenu : ImageWidget
	{
		public MenuButton Continue { get; set; }
		public MenuButton Options { get; set; }
		public MenuButton ExitToTitle { get; set; }
		public MenuButton Quit { get; set; }

		public IngameMenu(SourceTexture texture, Font font, Sound clickSound, Sound mouseSound)
			: base(texture, 0, 0)
		{
			Hide(false);
			this.Font = font;

			Continue = new MenuButton("Continue", font, 0, 0, clickSound, mouseSound);
			AddChild(Continue);

			Options = new MenuButton("Options", font, 0, 0, clickSound, mouseSound);
			AddChild(Options);

			ExitToTitle = new MenuButton("Exit to Title", font, 0, 0, clickSound, mouseSound);
			AddChild(ExitToTitle);

			Quit = new MenuButton("Quit", font, 0, 0, clickSound, mouseSound);
			AddChild(Quit);

			// Scaling must come before layout, because the positions below use each button's size
			// after scaling.
			foreach (var w in Children)
				w.FontSize *= 1.5f;

			// center each child and spread them out along the length of the panel
			int nextY = 26;
			int spacing = 20;
			foreach (var w in Children)
			{
				// The pre-increment adds spacing before placing the button. With 30-pixel buttons,
				// the first sits at y 46 and the second at 96.
				w.SetPosition((Width - w.Width) / 2, nextY += spacing);
				nextY += w.Height;
			}
		}
	}
}
