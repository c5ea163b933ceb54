/*
 * Tests the widgets on the running game's GUI manager by writing a chosen MouseState into its
 * private field and calling UpdateAll on chosen top-level widgets, one simulated frame per call,
 * with the clock a second later each time. Feed adds widgets to the GUI and remembers which it
 * added so Dispose can remove them; Dispose also scrolls the shared options menu back up and
 * restores its visibility. Buttons, the options menu's sliders, checkmarks, scrolling, removal and
 * keybinds, context menus, label layout and drawing, and hidden widgets are each driven this way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Indigo.Framework;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xna.GUI;
using Indigo.Framework.Xna.GUI.Widgets;
using Indigo.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PixelCrash.Tests
{
	/// <summary>Drives the widgets through UpdateAll with the mouse state GUIManager.Update reads, as the game's GUI does each frame.</summary>
	[Collection("Device")]
	public class GuiTests : IDisposable
	{
		static readonly FieldInfo MouseField = typeof(GUIManager).GetField("mouseState", BindingFlags.NonPublic | BindingFlags.Instance);
		/// <summary>
		/// The clock starts at one hour and only grows, so every update, across all tests, sees a
		/// later time than the one before.
		/// </summary>
		static TimeSpan time = TimeSpan.FromHours(1);
		/// <summary>
		/// Cumulative like a real wheel value, 120 per notch, so each update reports the total
		/// moved so far.
		/// </summary>
		static int wheel;

		readonly Manager game;
		readonly GUIManager gui;
		readonly OptionsMenu options = PixelCrash.GUI.Options.Menu;
		readonly bool optionsVisible;
		readonly List<Widget> added = new List<Widget>();
		/// <summary>
		/// The widgets UpdateAll is called on, in visit order.
		/// </summary>
		Widget[] top = new Widget[0];

		public GuiTests(DeviceFixture fixture)
		{
			game = fixture.Game;
			gui = game.GUI;
			optionsVisible = options.Visible;
		}

		public void Dispose()
		{
			foreach (Widget w in added)
				gui.Remove(w);
			ScrollOptionsToTop();
			options.SetVisible(optionsVisible);
		}

		/// <summary>The top-level widgets the mouse is fed to, topmost first (GUIManager visits the last added first).</summary>
		void Feed(params Widget[] widgets)
		{
			// Added last to first, so the first widget passed is added last and visited first; a
			// widget already in a GUI is left there and never removed by Dispose.
			for (int i = widgets.Length - 1; i >= 0; i--)
				if (widgets[i].GuiManager == null && gui.Add(widgets[i]))
					added.Add(widgets[i]);
			top = widgets;
		}

		/// <summary>One GUIManager.Update: the mouse at p in game coordinates, the wheel moved by notches.</summary>
		void Mouse(Point p, bool left = false, int notches = 0)
		{
			// MouseState holds screen coordinates, so the viewport's offset is added to the game
			// point.
			Rectangle area = game.Viewport.ToRectangle();
			wheel += notches * 120;
			MouseField.SetValue(gui, new MouseState(area.X + p.X, area.Y + p.Y, wheel, left ? ButtonState.Pressed : ButtonState.Released,
				ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
			time += TimeSpan.FromSeconds(1);
			// Fresh flags each frame, so nothing carries over from the previous update; each
			// widget in turn can clear them through ref.
			bool passToGame = true, mouseInWidget = true;
			foreach (Widget w in top)
				w.UpdateAll(time, area.X, area.Y, area, ref passToGame, ref mouseInWidget, true);
		}

		void Click(Point p)
		{
			// Move, press and release are three separate updates, as a real click spans frames.
			Mouse(p);
			Mouse(p, true);
			Mouse(p);
		}

		static Point Centre(Widget w)
		{
			return w.GetScreenArea().Center;
		}

		void ScrollOptionsToTop()
		{
			// Scroll takes the amount by ref; 1000 units scrolls as far as the menu allows in that
			// direction.
			double? units = 1000;
			options.Scroll(ref units);
		}

		Widget ShowOptionRow(string name)
		{
			ScrollOptionsToTop();
			options.SetVisible(true);
			Feed(options);
			// The rows sit in the menu's single FrameWidget, named "option:" plus the option's
			// key.
			return options.Children.OfType<FrameWidget>().Single().NamedChildren[name];
		}

		GameOption Option(string key)
		{
			return options.Options.Single(o => o.Key == key);
		}

		[Fact]
		public void MenuButtonClickRaisesOnClickUnlessDisabled()
		{
			var button = new MenuButton("Play", gui.DefaultFont, 100, 100, null, null);
			int clicks = 0;
			button.OnClick += w => clicks++;
			Feed(button);
			Click(Centre(button));
			Assert.Equal(1, clicks);

			button.Disable();
			Click(Centre(button));
			Assert.Equal(1, clicks);
		}

		[Fact]
		public void SliderDragSetsOptionWithinItsRange()
		{
			var slider = (Slider)ShowOptionRow("option:SFX volume").NamedChildren["controller"];
			GameOption option = Option("SFX volume");
			double before = slider.Value;
			try
			{
				Rectangle r = slider.GetScreenArea();
				var p = new Point(r.X + 10, r.Center.Y);
				Mouse(p);
				Mouse(p, true);
				// Worked: a press 10 px into a slider r.Width wide sets round(10 / (Width − 1) ×
				// 100), for example 2 on a 500-px slider.
				Assert.Equal((object)Calc.Round(10d / (r.Width - 1) * 100), option.Value);
				// The drag goes on outside the slider and clamps to the ends.
				Mouse(new Point(r.Right + 40, p.Y), true);
				Assert.Equal((object)100, option.Value);
				Mouse(new Point(r.X - 40, p.Y), true);
				Assert.Equal((object)0, option.Value);
				// Releasing outside and moving back with the button up keeps 0, since the drag
				// ended at the release.
				Mouse(new Point(r.X - 40, p.Y));
				Mouse(p);
				Assert.Equal((object)0, option.Value);
			}
			finally
			{
				slider.Value = before;
			}
		}

		[Fact]
		public void CheckMarkClickFlipsOption()
		{
			var check = (CheckMark)ShowOptionRow("option:Show FPS").NamedChildren["controller"];
			GameOption option = Option("Show FPS");
			bool before = check.Checked;
			try
			{
				// Each click flips the option, and the game's ShowFps follows it.
				Click(Centre(check));
				Assert.Equal((object)!before, option.Value);
				Assert.Equal(!before, game.ShowFps);
				Click(Centre(check));
				Assert.Equal((object)before, option.Value);
			}
			finally
			{
				check.Checked = before;
			}
		}

		[Fact]
		public void ScrollButtonsAndWheelMoveOptionRows()
		{
			Widget row = ShowOptionRow("option:SFX volume");
			ScrollButton[] buttons = options.Children.OfType<ScrollButton>().ToArray();
			// line is one line height at the font's default size, the distance one button click or
			// one wheel notch moves the rows.
			int y = row.GetScreenArea().Y, line = options.Font.GetLineSize(options.Font.DefaultSize);

			// buttons[1] moves the rows up one line, a wheel notch of −1 one more, and buttons[0]
			// moves them back down one.
			Click(Centre(buttons[1]));
			Assert.Equal(y - line, row.GetScreenArea().Y);
			Mouse(Centre(row.Parent), notches: -1);
			Assert.Equal(y - 2 * line, row.GetScreenArea().Y);
			Click(Centre(buttons[0]));
			Assert.Equal(y - line, row.GetScreenArea().Y);
		}

		[Fact]
		public void UpdatePassesInputToTheGameUnlessAWidgetHoldsTheMouse()
		{
			var manager = new GUIManager(game, gui.DefaultFont);
			// Update returns true while input may pass to the game and false while a widget is
			// being dragged.
			Assert.True(manager.Update(time));
			manager.StartDrag(new Widget("", 0, 0, 10, 10));
			Assert.False(manager.Update(time));
		}

		[Fact]
		public void FloatOptionSlidesAndARemovedOptionTakesItsRowAlong()
		{
			SourceTexture tex = game.Content.LoadTexture("checkon");
			// A separate menu from the shared one, with InputTypes as its input enum and no
			// keybind callback.
			var menu = new OptionsMenu(typeof(InputTypes), gui.DefaultFont, Color.Black, tex, tex, tex, tex, tex, null, 0, 0, 640, 480);
			var gamma = new GameOption<float>("Gamma", defaultValue: 1f, minValue: 0f, maxValue: 1f);
			menu.AddOption(gamma);
			menu.AddOption(new GameOption<bool>("Hints", defaultValue: true));
			menu.Reorder();
			Widget rows = menu.Children.OfType<FrameWidget>().Single();
			Widget slider = rows.NamedChildren["option:Gamma"].NamedChildren["controller"], check = rows.NamedChildren["option:Hints"].NamedChildren["controller"];
			Feed(menu);

			Rectangle r = slider.GetScreenArea();
			// A press at the slider's left edge sets the float option to its minimum 0.
			Click(new Point(r.X, r.Center.Y));
			Assert.Equal((object)0f, gamma.Value);

			menu.RemoveOption("Hints");
			Assert.False(rows.NamedChildren.ContainsKey("option:Hints"));
			// The checkmark is gone with its row, and clicking where it was must not throw.
			Click(Centre(check));
		}

		[Fact]
		public void ContextMenuClosesOnClickOutsideIt()
		{
			var menu = new ContextMenu(Color.Black, gui.DefaultFont);
			int picked = 0;
			menu.AddMenuItem("Copy", w => picked++);
			menu.AddMenuItem("Paste", null, true);
			menu.SetPosition(100, 100);
			Feed(menu);
			menu.Show();

			// A press on its disabled item lands inside.
			Click(Centre(menu.MenuItems[1].Widget));
			Assert.True(menu.Visible);
			// A click far outside closes the menu; neither click calls the Copy action.
			Click(new Point(600, 500));
			Assert.False(menu.Visible);
			Assert.Equal(0, picked);
		}

		[Fact]
		public void KeybindControlRequestEndsInBoundKeyOrCancel()
		{
			SourceTexture tex = game.Content.LoadTexture("checkon");
			IKeybinder asked = null;
			var menu = new OptionsMenu(typeof(InputTypes), gui.DefaultFont, Color.Black, tex, tex, tex, tex, tex, k => asked = k, 0, 0, 640, 480);
			menu.AddKeybind(new Keybind(InputTypes.RedMode));
			// Slot "0" is the first binding of the RedMode row.
			var slot = (KeybindControl)menu.Children.OfType<FrameWidget>().Single().NamedChildren["keybind:RedMode"].NamedChildren["0"];
			Feed(menu);

			// Clicking a slot hands the menu to the keybinder callback and shows "..." until
			// BindKey or CancelBind.
			Click(Centre(slot));
			Assert.Same(menu, asked);
			Assert.Equal("...", slot.Text);
			menu.BindKey(Keys.F5);
			Assert.Equal(new ButtonOrKey(Keys.F5).ToString(), slot.Text);
			Assert.Equal(new ButtonOrKey(Keys.F5), menu.GetBindings(InputTypes.RedMode)[0]);

			asked = null;
			Click(Centre(slot));
			Assert.Same(menu, asked);
			Assert.Equal("...", slot.Text);
			menu.CancelBind();
			// CancelBind restores the text of the key bound before.
			Assert.Equal(new ButtonOrKey(Keys.F5).ToString(), slot.Text);
		}

		/// <summary>
		/// Renders into a 200×60 transparent target and reads it back, so a label and a direct
		/// DrawString can be compared pixel for pixel.
		/// </summary>
		Color[] Pixels(Action<SpriteBatch> draw)
		{
			GraphicsDevice device = game.GraphicsDevice;
			using (var target = new RenderTarget2D(device, 200, 60))
			using (var batch = new SpriteBatch(device))
			{
				device.SetRenderTarget(target);
				device.Clear(Color.Transparent);
				draw(batch);
				device.SetRenderTarget(null);
				var data = new Color[200 * 60];
				target.GetData(data);
				return data;
			}
		}

		[Fact]
		public void LabelDrawsOneLineAtItsAlignedPosition()
		{
			Font font = gui.DefaultFont;
			float size = font.DefaultSize;
			// Tabs become four spaces and newlines are dropped: the text stays on one line.
			string shown = "a    bc";
			// Worked: the text sits 5 px in from each side of the 200×60 area, so centring puts it
			// at x = (190 − w) / 2 + 5 with integer division, and right-bottom ends it at 195
			// across and 55 down.
			int w = font.CalcWidth(shown, size, false, false), h = font.GetLineSize(size);
			var cases = new[]
			{
				Tuple.Create(TextAlign.Center, (190 - w) / 2 + 5, (50 - h) / 2 + 5),
				Tuple.Create(new TextAlign(HorizontalAlign.Right, VerticalAlign.Bottom), 195 - w, 55 - h),
			};
			foreach (var c in cases)
			{
				var label = new Label("", "a\tb\nc", font, 0, 0, 200, 60, false, false, false) { TextAlign = c.Item1 };
				Feed(label);
				Color[] want = Pixels(b =>
				{
					b.Begin(SpriteSortMode.Texture, BlendState.AlphaBlend);
					font.DrawString(b, shown, size, c.Item2, c.Item3, Color.White, false, false);
					b.End();
				});
				// Pixel-for-pixel equality means the label must draw the same string at the same
				// size and position as the reference.
				Assert.Equal(want, Pixels(b => label.RenderAll(b, 0, 0, new Rectangle(0, 0, 200, 60))));
			}
		}

		[Fact]
		public void LabelRedoesItsTabsWhenTheirHandlingChangesAndKeepsAFixedSize()
		{
			var label = new Label("", "a\tb", gui.DefaultFont, 0, 0, 200, 60, false, false, false);
			// With TabSize 2 a tab becomes two spaces; IgnoreTab drops it; text set while tabs are
			// ignored keeps its raw tab, so turning them back on expands it at the current size.
			label.TabSize = 2;
			Assert.Equal("a  b", label.Text);
			label.IgnoreTab = true;
			Assert.Equal("ab", label.Text);
			label.Text = "c\td";
			label.IgnoreTab = false;
			Assert.Equal("c  d", label.Text);

			// Doubling the font size leaves the 200×60 area unchanged: the label does not resize
			// to its text.
			label.FontSize *= 2;
			Assert.Equal(new Rectangle(0, 0, 200, 60), label.WindowArea);
		}

		[Fact]
		public void HiddenWidgetTakesNoInput()
		{
			var above = new MenuButton("Go", gui.DefaultFont, 100, 100, null, null);
			var below = new MenuButton("Go", gui.DefaultFont, 100, 100, null, null);
			int aboveClicks = 0, belowClicks = 0;
			above.OnClick += w => aboveClicks++;
			below.OnClick += w => belowClicks++;
			Feed(above, below);

			// Both buttons sit at the same place; above is visited first and takes the first
			// click, and once hidden the same click goes to below.
			Click(Centre(above));
			above.Hide();
			Click(Centre(above));
			Assert.Equal(1, aboveClicks);
			Assert.Equal(1, belowClicks);
		}
	}
}
