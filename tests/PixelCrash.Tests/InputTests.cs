/*
 * Tests that feed InputHandler made-up keyboard and mouse states, one call per simulated frame,
 * and append every callback to a shared log so each test can assert the exact order and text of
 * events. xUnit builds a new instance for each test, so the handler and the log start empty every
 * time. Each test binds first and then pushes states with the Keyboard and Mouse helpers.
 * Successive states with a key down, still down and then up give Pressed, Held and Released. The
 * last test calls CheatCode directly with pairs of current and previous keyboard states.
 */
using System;
using System.Collections.Generic;
using Indigo.Framework.Xna.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace PixelCrash.Tests
{
	/// <summary>Drives InputHandler's keyboard and mouse handlers with given device states, as the game modes call them each frame.</summary>
	public class InputTests
	{
		readonly InputHandler input = new InputHandler(TimeSpan.FromMilliseconds(500));
		/// <summary>
		/// Callbacks append one line each, and the assertions compare the whole list, so both the
		/// count and the order of callbacks matter.
		/// </summary>
		readonly List<string> log = new List<string>();

		void Keyboard(params Keys[] keys)
		{
			// Time stays at zero on every call, so these tests depend only on which keys are down
			// from one call to the next.
			input.Keyboard.HandleEvents(TimeSpan.Zero, 0, true, new KeyboardState(keys));
		}

		void Mouse(ButtonState left)
		{
			// The cursor stays at window position (15, 30) and only the left button changes; with
			// the viewport at (10, 20) it is reported as 5,10.
			input.Mouse.HandleEvents(TimeSpan.Zero, 0, true, new MouseState(15, 30, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released), new KeyboardState());
		}

		InputCallback Record(string name)
		{
			return (time, combi, info, type) =>
			{
				var mouse = info as MouseInfo;
				// When Bind got no event type, the type prints empty and leaves the trailing space
				// seen in "s Pressed ".
				log.Add(name + " " + combi.Event + " " + type + (mouse == null ? "" : " " + mouse.X + "," + mouse.Y));
			};
		}

		[Fact]
		public void BoundKeyAndButtonRaisePressHeldReleaseInOrderWithTheirEventType()
		{
			var binds = new ButtonOrKey[] { Keys.W, MouseButton.Left };
			// The bindings are registered as Release, Start, Pressed, but the log reads Pressed,
			// Held, Released, so callbacks are ordered by event and not by registration.
			input.Bind(binds, 0, InputEvents.Release, Record("r"), eventType: InputTypes.MoveUp);
			input.Bind(binds, 0, InputEvents.Start, Record("h"), eventType: InputTypes.MoveUp);
			input.Bind(binds, 0, InputEvents.Pressed, Record("p"), eventType: InputTypes.MoveUp);
			Keyboard(Keys.W);
			Keyboard(Keys.W);
			Keyboard();
			// Trace: the first W frame gives Pressed plus a Held from the Start binding, the
			// second W frame another Held, and the empty frame Released, which makes four entries.
			Assert.Equal(new[] { "p Pressed MoveUp", "h Held MoveUp", "h Held MoveUp", "r Released MoveUp" }, log);

			log.Clear();
			input.Viewport = new Viewport(10, 20, 100, 100);
			Mouse(ButtonState.Pressed);
			Mouse(ButtonState.Released);
			// Mouse trace: the press frame gives Pressed and Held, and the release frame gives
			// Released, each at (15-10, 30-20).
			Assert.Equal(new[] { "p Pressed MoveUp 5,10", "h Held MoveUp 5,10", "r Released MoveUp 5,10" }, log);
		}

		[Fact]
		public void UnboundKeyOrMissingModifierRaisesNothing()
		{
			input.Bind(Keys.S, 0, KeyboardEvent.Pressed, Record("s"), shift: true);
			Keyboard(Keys.A);
			Keyboard(Keys.S);
			Keyboard();
			// A is unbound, and S without Shift does not meet the shift: true requirement, so
			// neither raises anything.
			Assert.Empty(log);
			// The empty frame before this one makes S a fresh press, now with the modifier held.
			Keyboard(Keys.S, Keys.LeftShift);
			Assert.Equal(new[] { "s Pressed " }, log);
		}

		[Fact]
		public void AnyKeyFiresOnceForEitherDeviceAndTakesTheKey()
		{
			input.Bind(Keys.W, 0, KeyboardEvent.Pressed, Record("w"));
			input.AnyKey((time, key) => log.Add("any " + key));
			Keyboard(Keys.W);
			Keyboard();
			Mouse(ButtonState.Pressed);
			Keyboard(Keys.W);
			// The first W goes only to AnyKey and not to its binding. The later mouse press raises
			// nothing because AnyKey has already fired. Only the second W press reaches the W
			// binding.
			Assert.Equal(new[] { "any W", "w Pressed " }, log);
		}

		[Fact]
		public void RebindAfterClearBindsReplacesTheOldBinding()
		{
			input.Bind(Keys.W, 0, KeyboardEvent.Pressed, Record("old"));
			input.Bind(Keys.S, 0, KeyboardEvent.Pressed, Record("old"));
			input.ClearBinds();
			input.Bind(Keys.W, 0, KeyboardEvent.Pressed, Record("new"));
			Keyboard(Keys.W);
			Keyboard(Keys.S);
			// ClearBinds dropped both "old" bindings, so S, which was bound only before the clear,
			// raises nothing.
			Assert.Equal(new[] { "new Pressed " }, log);
		}

		/// <summary>Types each key (down one frame, up the next) and tells whether the last release completed the code.</summary>
		static bool Type(CheatCode code, params Keys[] keys)
		{
			bool done = false;
			foreach (Keys key in keys)
			{
				// The code must not complete before the last key is released; an early completion
				// fails the test.
				Assert.False(done);
				code.Check(new KeyboardState(key), new KeyboardState());
				// Only the release frame's result is kept, so completion is judged on the key
				// going up.
				done = code.Check(new KeyboardState(), new KeyboardState(key));
			}
			return done;
		}

		[Fact]
		public void CheatCodeFiresWhenTypedInOrderAndAWrongLetterResetsIt()
		{
			var code = new CheatCode("abc", Cheats.None);
			Assert.True(Type(code, Keys.A, Keys.B, Keys.C));
			// X resets progress, so the C that follows does not complete the code.
			Assert.False(Type(code, Keys.A, Keys.B, Keys.X, Keys.C));
			// Space between B and C is tolerated and the code still completes, so only some keys
			// reset it.
			Assert.True(Type(code, Keys.A, Keys.B, Keys.Space, Keys.C));
		}
	}
}
