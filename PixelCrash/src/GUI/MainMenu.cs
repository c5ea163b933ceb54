/*
 * Builds the title panel with five buttons and disables two of them. It then enlarges every
 * button's font and stacks the buttons centered down the panel. Callers reach each button through
 * its property.
 */
using Indigo.Framework.Events;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.Desktop;
using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xna.GUI.Widgets;

namespace PixelCrash.GUI
{
	public class MainMenu : ImageWidget
	{
		public MenuButton StoryMode { get; set; }
		public MenuButton ImportImage { get; set; }
		public MenuButton Options { get; set; }
		public MenuButton Credits { get; set; }
		public MenuButton Quit { get; set; }

		public MainMenu(SourceTexture texture, Font font, Sound clickSound, Sound mouseSound)
			: base(texture, 0, 0)
		{
			Hide(false);
			this.Font = font;

			// The button reached through StoryMode is labelled "Random Game".
			StoryMode = new MenuButton("Random Game", font, 0, 0, clickSound, mouseSound);
			AddChild(StoryMode);

			ImportImage = new MenuButton("Import Image", font, 0, 0, clickSound, mouseSound);
			AddChild(ImportImage);

			Options = new MenuButton("Options", font, 0, 0, clickSound, mouseSound);
			AddChild(Options);

			Credits = new MenuButton("Credits", font, 0, 0, clickSound, mouseSound);
			AddChild(Credits);

			Quit = new MenuButton("Quit", font, 0, 0, clickSound, mouseSound);
			AddChild(Quit);

			// Disabled buttons stay in Children, so they still take up a slot in the layout below.
			ImportImage.Disable(false);
			Credits.Disable(false);

			// increase all button size
			foreach (var w in Children)
				w.FontSize *= 1.5f;

			// center each child and spread them out along the length of the panel
			int nextY = 26;
			int spacing = 20;
			// Layout runs after font scaling and follows the order Children yields, so each slot
			// depends on the sizes of the buttons before it.
			foreach (var w in Children)
			{
				// Starts at 26 plus spacing, so the first button sits at y 46. Each later one sits
				// 20 below the previous button's bottom edge.
				w.SetPosition((Width - w.Width) / 2, nextY += spacing);
				nextY += w.Height;
			}
		}
	}
}
