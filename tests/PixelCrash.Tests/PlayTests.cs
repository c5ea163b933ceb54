/*
 * Integration tests that play the real game through the Manager shared by DeviceFixture. Frames
 * advance with RunOneFrame, keys are pushed into the current mode's keyboard handler, and clicks
 * are replayed through the GUI's widget update loop. Private state is reached by reflection
 * through Field and Get, which return dynamic values, so a renamed private field fails at run time
 * with MissingFieldException. The game object is shared across the Device collection, so each test
 * starts a fresh mode through Start. Tests that change options run inside KeepingOptions, which
 * restores both the in-memory options and options.xml afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.GUI;
using Indigo.Framework.Xna.GUI.Widgets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PixelCrash.Entities;
using PixelCrash.GameModes;
using PixelCrash.GUI;
using PixelCrash.Maps;
using Xunit;

namespace PixelCrash.Tests
{
	/// <summary>
	/// The game as a player meets it, played through the running game (DeviceFixture's Manager): frames run with
	/// RunOneFrame, keys go through the current mode's input handlers, clicks through the GUI's widgets.
	/// </summary>
	[Collection("Device")]
	public class PlayTests
	{
		/// <summary>
		/// Static is included so that static fields are found as well, as Hold needs for Keyboard's
		/// key list.
		/// </summary>
		const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
		readonly Manager game;

		public PlayTests(DeviceFixture fx)
		{
			game = fx.Game;
		}

		static FieldInfo Field(Type t, string name)
		{
			// Walks up through the base types because GetField does not return private fields
			// declared on a base class; if no type in the chain has the field, it throws
			// MissingFieldException.
			for (; t != null; t = t.BaseType)
				if (t.GetField(name, Any) != null)
					return t.GetField(name, Any);
			throw new MissingFieldException(name);
		}

		static dynamic Get(object o, string name)
		{
			// The result is dynamic so callers can assign it to typed locals without casts; a
			// mismatched type fails only at run time.
			return Field(o.GetType(), name).GetValue(o);
		}

		GameMode Mode
		{
			// Read fresh on each access, so after SwitchMode and a frame it returns the new mode.
			get { return Get(game, "currentMode"); }
		}

		TimeSpan Now
		{
			get { return Get(Mode, "lastTime"); }
		}

		/// <summary>Runs frames until the game's clock has moved on by the given seconds.</summary>
		void Run(double seconds)
		{
			// The target is measured on the game clock, not the wall clock.
			TimeSpan end = Now + TimeSpan.FromSeconds(seconds);
			var watch = Stopwatch.StartNew();
			// At least one frame always runs. The loop also stops after seconds + 10 real seconds,
			// so a stalled clock cannot hang the test; for example, Run(1.1) gives up after 11.1
			// s.
			do
				game.RunOneFrame();
			while (Now < end && watch.Elapsed.TotalSeconds < seconds + 10);
		}

		/// <summary>Starts the mode as the program reaches it: options closed, nothing dragged.</summary>
		T Start<T>(T mode) where T : GameMode
		{
			// The game is shared, so an open options menu or an unfinished drag left by an earlier
			// test is cleared before switching.
			Options.Menu.SetVisible(false);
			game.GUI.EndDrag();
			game.SwitchMode(mode);
			game.RunOneFrame();
			// The check comes after one frame, so the switch must have been applied by then.
			Assert.Same(mode, Mode);
			return mode;
		}

		/// <summary>A press frame, then a release frame, fed as the modes feed the keyboard.</summary>
		void Key(Keys key)
		{
			// The press and the release are both stamped with the same Now, so no game time passes
			// while the key is down.
			Mode.inputHandler.Keyboard.HandleEvents(Now, 0, true, new KeyboardState(key));
			Mode.inputHandler.Keyboard.HandleEvents(Now, 0, true, new KeyboardState());
		}

		/// <summary>Holds a key on the device itself (SDL's key list), for what the game reads inside its steps.</summary>
		void Hold(Keys key, Func<bool> until)
		{
			// This list is mutated in place, so device state read during a frame includes the key.
			List<Keys> down = (List<Keys>)typeof(Keyboard).GetField("_keys", Any).GetValue(null);
			down.Add(key);
			try
			{
				var watch = Stopwatch.StartNew();
				// Frames run until the condition holds, with a 5 s wall-clock cap.
				while (!until() && watch.Elapsed.TotalSeconds < 5)
					game.RunOneFrame();
			}
			finally
			{
				// Removal sits in finally so a failing condition cannot leave the key stuck down
				// for later tests.
				down.Remove(key);
			}
		}

		/// <summary>GUIManager.Update's widget loop, with the mouse at p (window coordinates).</summary>
		void Mouse(Point p, ButtonState left)
		{
			GUIManager gui = game.GUI;
			// The private mouseState is set first because the widgets below read the mouse through
			// the manager.
			Field(typeof(GUIManager), "mouseState").SetValue(gui, new MouseState(p.X, p.Y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
			List<Widget> children = Get(gui, "children");
			bool passToGame = true, mouseInWidget = true;
			for (int i = children.Count - 1; i >= 0; i--)
				children[i].UpdateAll(Now, game.Viewport.X, game.Viewport.Y, game.Viewport.ToRectangle(), ref passToGame, ref mouseInWidget, true);
		}

		/// <summary>Clicks where the widget is drawn: the game's area is centred in the window.</summary>
		void Click(Widget w, float at = .5f)
		{
			Rectangle area = w.GetScreenArea();
			// The viewport origin is added to turn the widget's area into window coordinates. at
			// picks a fraction of the width: .25 on a slider lands a quarter of the way along it.
			var p = new Point(game.Viewport.X + area.X + (int)(area.Width * at), game.Viewport.Y + area.Center.Y);
			Mouse(p, ButtonState.Pressed);
			Mouse(p, ButtonState.Released);
		}

		MainMenu TitleMenu()
		{
			Start(new TitleScreen(game));
			Key(Keys.Space);
			// Any key raises the menu, and it is returned without waiting for its drop-in
			// animation.
			return Get(Mode, "mainMenu");
		}

		Widget Row(string name)
		{
			Widget options = Get(Options.Menu, "optionsContainer");
			// Rows are named like "option:Show FPS" or "keybind:MoveUp".
			return options.NamedChildren[name];
		}

		/// <summary>Runs a test that changes the options, then puts them and options.xml back.</summary>
		void KeepingOptions(Action test)
		{
			XElement before = Options.Menu.OptionsToXml();
			// A null file marks that no options.xml existed, so the cleanup deletes the one the
			// test writes.
			byte[] file = File.Exists("options.xml") ? File.ReadAllBytes("options.xml") : null;
			try
			{
				test();
			}
			finally
			{
				if (file != null)
					File.WriteAllBytes("options.xml", file);
				else
					File.Delete("options.xml");
				// The in-memory options are restored after the file, from the snapshot taken
				// before the test ran.
				Options.Menu.OptionsFromXml(new XElement("Root", before));
			}
		}

		[Fact]
		public void StartShowsTheTitleWhoseIntroDropsThePixel()
		{
			// The default mode is started through the same private method the program uses.
			typeof(Manager).GetMethod("ActivateDefaultMode", Any).Invoke(game, null);
			game.RunOneFrame();
			TitleScreen title = Assert.IsType<TitleScreen>(Mode);
			Player pixel = Get(title, "player");
			Assert.Equal(Vector2.Zero, pixel.GetPosition());
			// After 2.2 s of game time the drop has begun and dropTime is set.
			Run(2.2);
			Assert.NotNull(Get(title, "dropTime"));
			Assert.Equal(100, pixel.X);
		}

		[Fact]
		public void AnyKeyDropsTheMainMenuInWithImportAndCreditsDisabled()
		{
			Start(new TitleScreen(game));
			MainMenu menu = Get(Mode, "mainMenu");
			Assert.False(menu.Visible);
			Key(Keys.K);
			// 0.7 s lets the menu finish dropping in before its position is checked.
			Run(.7);
			Assert.True(menu.Visible);
			Assert.Equal(326, menu.GetScreenArea().Y);
			// Five menu buttons: the second and fourth are disabled.
			Assert.Equal(new[] { false, true, false, true, false }, menu.Children.Select(b => b.IsDisabled));
		}

		[Fact]
		public void OptionsApplyAndEscapeSavesThemToOptionsXmlThatIsReadOnEntering()
		{
			KeepingOptions(() =>
			{
				MainMenu menu = TitleMenu();
				Click(menu.Options);
				Assert.True(Options.Menu.Visible);
				bool fps = game.ShowFps;
				// The Show FPS control applies at once, without closing the options.
				Click(Row("option:Show FPS").NamedChildren["controller"]);
				Assert.Equal(!fps, game.ShowFps);
				Click(Row("option:SFX volume").NamedChildren["controller"], .25f);
				// The volume is accepted within .02 because the click lands on a whole pixel.
				Assert.Equal(.25f, Audio.SfxVolume, .02f);

				// Escape both closes the options and writes options.xml.
				Key(Keys.Escape);
				Assert.False(Options.Menu.Visible);
				XElement saved = XElement.Load("options.xml");
				// Single throws unless exactly one element carries the name, so duplicate or
				// missing rows fail here.
				Func<string, XAttribute> value = name => saved.Descendants().Single(e => (string)e.Attribute("name") == name).Attribute("value");
				Assert.Equal(game.ShowFps, (bool)value("Show FPS"));
				// The file stores SFX volume as an integer percentage, so the check allows a
				// difference of 1.
				Assert.Equal(Audio.SfxVolume * 100, (int)value("SFX volume"), 1);
				// The file is edited behind the game's back to prove that opening the options
				// reads it again.
				value("SFX volume").Value = "40";
				saved.Save("options.xml");

				game.RunOneFrame();
				Click(menu.Options);
				// 40 in the file becomes 0.4 once the options are opened.
				Assert.Equal(.4f, Audio.SfxVolume, .001f);
			});
		}

		[Fact]
		public void FullscreenToggledOnTheTitleResizesItsTVTargetToTheBackBuffer()
		{
			TitleScreen title = Start(new TitleScreen(game));
			game.ToggleFullscreen();
			try
			{
				RenderTarget2D screen = Get(title, "screen");
				PresentationParameters back = game.GraphicsDevice.PresentationParameters;
				Assert.Equal(new Point(back.BackBufferWidth, back.BackBufferHeight), new Point(screen.Width, screen.Height));
			}
			finally
			{
				// The second toggle sits in finally so later tests get the windowed mode back.
				game.ToggleFullscreen();
			}
		}

		[Fact]
		public void RandomGameFadesIntoASixBySixLevelWithThePlayerInTheStartRoom()
		{
			Click(TitleMenu().StoryMode);
			// 0.5 s covers the fade into the game.
			Run(.5);
			MainGame main = Assert.IsType<MainGame>(Mode);
			Room[,] rooms = Get(main, "rooms");
			Point from = Get(main, "path").From;
			// 36 rooms with entity sets make the full 6 x 6 grid.
			Assert.Equal(36, rooms.Cast<Room>().Count(r => r != null && r.Entities != null));
			Assert.Same(rooms[from.X, from.Y], Get(main, "room"));
			Assert.True(main.Entities.ContainsValue(Get(main, "player")));
			SoundEffectInstance music = Get(main, "quirkyInstance");
			Assert.True(music.IsLooped);
		}

		[Fact]
		public void MovementKeysMoveThePlayerAndModeKeysChangeItsMode()
		{
			MainGame main = Start(new MainGame(game));
			Player player = Get(main, "player");
			float x = player.X;
			// D is held on the device until the player has moved more than 20 pixels, or for at
			// most 5 s.
			Hold(Keys.D, () => player.X > x + 20);
			Assert.True(player.X > x + 20);

			var modes = new List<PlayerMode>();
			foreach (Keys key in new[] { Keys.D1, Keys.Q, Keys.E, Keys.D2, Keys.D3 })
			{
				Key(key);
				modes.Add(player.Mode);
			}
			// Trace: D1 gives Red, Q Green, E Red again, D2 Green, D3 Blue.
			Assert.Equal(new[] { PlayerMode.Red, PlayerMode.Green, PlayerMode.Red, PlayerMode.Green, PlayerMode.Blue }, modes);
		}

		[Fact]
		public void RoomsSpawnEnemiesByHazardWithAIsAimedAtThePlayer()
		{
			MainGame main = Start(new MainGame(game));
			Room[,] rooms = Get(main, "rooms");
			GridPath path = Get(main, "path");
			foreach (Room room in rooms)
			{
				var enemies = room.Entities.Values.OfType<DeadPixel>().ToList();
				if (room.X == path.From.X && room.Y == path.From.Y)
					Assert.Empty(enemies);
				else if (room.X == path.To.X && room.Y == path.To.Y)
					Assert.IsType<EndBoss>(Assert.Single(enemies));
				else
					Assert.InRange(enemies.Count, 3, 5 + room.Hazard / 3);
				// Both sides are sorted, so IDs must match as sets regardless of spawn order.
				Assert.Equal(room.Enemies.OrderBy(i => i), enemies.Select(e => e.ID).OrderBy(i => i));
				foreach (DeadPixel e in enemies)
				{
					Assert.NotEmpty(e.AI.Patterns);
					// Each AI's private target must be the same player instance.
					Assert.Same(Get(main, "player"), Get(e.AI, "target"));
				}
			}
		}

		[Fact]
		public void WalkingOutOfAClearedRoomSlidesIntoTheConnectedNeighbour()
		{
			MainGame main = Start(new MainGame(game));
			Room start = Get(main, "room");
			Player player = Get(main, "player");
			CellConnection exit = ((GridPath)Get(main, "path")).Grid[start.X, start.Y].Connections.First();
			// The first exit of the start cell picks both the grid step and the key to hold.
			var step = new Dictionary<CellConnection, Point> { { CellConnection.Left, new Point(-1, 0) }, { CellConnection.Right, new Point(1, 0) }, { CellConnection.Up, new Point(0, -1) }, { CellConnection.Down, new Point(0, 1) } }[exit];
			Keys key = new Dictionary<CellConnection, Keys> { { CellConnection.Left, Keys.A }, { CellConnection.Right, Keys.D }, { CellConnection.Up, Keys.W }, { CellConnection.Down, Keys.S } }[exit];
			// The start room has no enemies, which is what lets the player walk out of it.
			Assert.Empty(start.Enemies);
			// The player is placed 2 pixels inside the exit edge and keeps the other coordinate; a
			// Right exit gives x = Width - player.Width - 2.
			player.SetPosition(new Vector2(step.X < 0 ? 2 : step.X > 0 ? start.Width - player.Width - 2 : player.X, step.Y < 0 ? 2 : step.Y > 0 ? start.Height - player.Height - 2 : player.Y));

			// The key is held until the transition has begun, and 1.1 s more lets the slide
			// finish.
			Hold(key, () => Get(main, "nextRoom") != null);
			Run(1.1);
			Room next = Get(main, "room");
			Assert.Equal(new Point(start.X + step.X, start.Y + step.Y), new Point(next.X, next.Y));
			Assert.True(next.Entities.ContainsValue(player));
			Assert.False(start.Entities.ContainsValue(player));
			// The game must run again after the slide.
			Assert.False(Get(main, "paused"));
		}

		[Fact]
		public void KillingTheBossShowsYouWinBouncingThenHolding()
		{
			MainGame main = Start(new MainGame(game));
			Room[,] rooms = Get(main, "rooms");
			Point to = Get(main, "path").To;
			Player player = Get(main, "player");
			// Stands where zoning leaves the player: in the boss room.
			main.Entities.Remove(player.ID);
			// The player is taken out of Entities before the room field is swapped and added back
			// after it, under the same ID.
			Field(typeof(MainGame), "room").SetValue(main, rooms[to.X, to.Y]);
			main.Entities[player.ID] = player;
			EndBoss boss = main.Entities.Values.OfType<EndBoss>().Single();

			// Damage far beyond MaxHitPoints kills the boss in one hit.
			boss.TakeDamage(boss.MaxHitPoints * 100);
			game.RunOneFrame();
			// One frame is enough to start the win bounce and remove the boss.
			Assert.NotNull(Get(main, "winBounceTimeOut"));
			Assert.DoesNotContain((Entity)boss, main.Entities.Values);
			Run(1.1);
			// After 1.1 s the bounce has ended and the holding wait has taken over.
			Assert.Null(Get(main, "winBounceTimeOut"));
			Assert.NotNull(Get(main, "winWaitTimeOut"));
		}

		[Fact]
		public void EscapePausesWithAMenuWhoseContinueResumesAndExitGoesToTheTitle()
		{
			MainGame main = Start(new MainGame(game));
			IngameMenu menu = Get(main, "mainMenu");
			Key(Keys.Escape);
			// The pause is applied on the frame after the key.
			game.RunOneFrame();
			Assert.True(menu.Visible);
			Assert.True(Get(main, "paused"));
			Click(menu.Continue);
			Assert.False(menu.Visible);
			Assert.False(Get(main, "paused"));

			Key(Keys.Escape);
			game.RunOneFrame();
			Click(menu.ExitToTitle);
			// The mode change takes effect on the next frame.
			game.RunOneFrame();
			Assert.IsType<TitleScreen>(Mode);
		}

		[Fact]
		public void F12SavesAScreenshotFile()
		{
			TitleMenu();
			// Existing files with the same prefix are recorded so the new screenshot can be found
			// by difference; Single also fails if more than one appears.
			string[] before = Directory.GetFiles(".", "PixelCrash *");
			Key(Keys.F12);
			game.RunOneFrame();
			string shot = Assert.Single(Directory.GetFiles(".", "PixelCrash *").Except(before));
			try
			{
				Assert.EndsWith(".png", shot);
				// These are the first four bytes of the PNG file signature.
				Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(shot).Take(4));
			}
			finally
			{
				File.Delete(shot);
			}
		}

		/// <summary>A click on a key slot asks GameManager for a key; F12 is refused, Escape cancels, another key binds.</summary>
		[Fact]
		public void KeybindThroughGameManagerRefusesTheScreenshotKeyCancelsOnEscapeAndBinds()
		{
			KeepingOptions(() =>
			{
				Click(TitleMenu().Options);
				double? top = 100;
				Options.Menu.Scroll(ref top);
				var slot = (KeybindControl)Row("keybind:MoveUp").NamedChildren["0"];
				Click(slot);
				// "..." shows that the slot is waiting for a key.
				Assert.Equal("...", slot.Text);

				Key(Keys.F12);
				Assert.True(Get(game, "bindingKey"));
				// F12 leaves binding mode active and the slot unchanged.
				Assert.Equal("...", slot.Text);
				Key(Keys.Escape);
				Assert.False(Get(game, "bindingKey"));
				// Escape restores the existing key and leaves the options open, so it is not taken
				// as closing them.
				Assert.Equal("W", slot.Text);
				Assert.True(Options.Menu.Visible);

				Click(slot);
				Key(Keys.K);
				Assert.Equal("K", slot.Text);
				// The new key becomes the first MoveUp binding in Options.
				Assert.Equal(Keys.K, Options.GetBindings(InputTypes.MoveUp).First().Key);
				Assert.False(Get(game, "bindingKey"));
			});
		}
	}
}
