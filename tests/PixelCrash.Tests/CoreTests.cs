/*
 * Unit tests for the framework pieces the game relies on, each in its own nested class: easing
 * curves, eased timeouts, the Mersenne Twister generator, XML round trips, file logging, the
 * lock-free queue, HSV colours, font scaling and the sound play override. Most build their objects
 * directly; Sounds runs in the Device collection, so the game created by the fixture is alive
 * while it plays a SoundEffect. Tests that change process-wide state, the current culture or
 * Dev.Logger, put it back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Indigo.Framework;
using Indigo.Framework.Collections;
using Indigo.Framework.Easing;
using Indigo.Framework.IO;
using Indigo.Framework.Random;
using Indigo.Framework.Time;
using Indigo.Framework.Xml;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xna.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using TextureFontLib;
using Xunit;

namespace PixelCrash.Tests
{
	public class CoreTests
	{
		public class Easers
		{
			/// <summary>
			/// Maps a curve name to an instance in the given mode; any name not listed, "Cubic"
			/// included, falls through to CubicEase. The constructor arguments are fixed so that
			/// the test's inHalf values hold.
			/// </summary>
			static EasingFormula Make(string name, EaseMode mode)
			{
				switch (name)
				{
					case "Back": return new BackEase(1, mode);
					case "Bounce": return new BounceEase(3, 2, mode);
					case "Circle": return new CircleEase(mode);
					case "Exponential": return new ExponentialEase(2, mode);
					case "Quadratic": return new QuadraticEase(mode);
					default: return new CubicEase(mode);
				}
			}

			/// <summary>inHalf is the ease-in curve at 0.5; Out mirrors it, InOut runs it at double speed in each half.</summary>
			[Theory]
			[InlineData("Back", -0.375)]
			[InlineData("Bounce", 0.0417550)]
			[InlineData("Circle", 0.1339746)]
			[InlineData("Exponential", 0.2689414)]
			[InlineData("Quadratic", 0.25)]
			[InlineData("Cubic", 0.125)]
			public void EachModeReachesTheEndsAndMirrorsTheCurve(string name, double inHalf)
			{
				EasingFormula ein = Make(name, EaseMode.In), eout = Make(name, EaseMode.Out), both = Make(name, EaseMode.InOut);
				foreach (EasingFormula e in new[] { ein, eout, both })
				{
					// Every mode must start at 0 and end at 1 within 1e-9, whatever overshoot or
					// bounce the curve has in between.
					Assert.Equal(0, e.Ease(0), 1e-9);
					Assert.Equal(1, e.Ease(1), 1e-9);
				}
				// Worked for Quadratic: In at 0.5 gives 0.25, Out gives 1 − 0.25 = 0.75, and InOut
				// at 0.25 runs In at 0.5 and halves it to 0.125, at 0.75 mirrors that to 0.875.
				Assert.Equal(inHalf, ein.Ease(.5), 1e-6);
				Assert.Equal(1 - inHalf, eout.Ease(.5), 1e-6);
				Assert.Equal(inHalf / 2, both.Ease(.25), 1e-6);
				Assert.Equal(1 - inHalf / 2, both.Ease(.75), 1e-6);
			}
		}

		public class TimeOuts
		{
			[Fact]
			public void ProgressClampsToExactlyOneAndModifierIsEased()
			{
				// Worked: the timeout starts at 1 s and runs 2 s, so at 0.5 s both values are 0,
				// at 2 s progress is (2 − 1) / 2 = 0.5 with quadratic modifier 0.25, and at 9 s
				// the raw (9 − 1) / 2 = 4 is clamped to exactly 1.
				var t = new TimeOut(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2), new QuadraticEase(EaseMode.In));
				t.SetTime(TimeSpan.FromSeconds(.5));
				Assert.Equal(new[] { 0f, 0f }, new[] { t.Progress, t.Modifier });
				t.SetTime(TimeSpan.FromSeconds(2));
				Assert.Equal(new[] { .5f, .25f }, new[] { t.Progress, t.Modifier });
				t.SetTime(TimeSpan.FromSeconds(9));
				Assert.Equal(new[] { 1f, 1f }, new[] { t.Progress, t.Modifier });

				// With no easing formula Modifier equals Progress: 1 s of 4 gives 0.25 for both.
				var plain = new TimeOut(TimeSpan.Zero, TimeSpan.FromSeconds(4));
				plain.SetTime(TimeSpan.FromSeconds(1));
				Assert.Equal(new[] { .25f, .25f }, new[] { plain.Progress, plain.Modifier });
			}
		}

		public class Twister
		{
			[Fact]
			public void Seed5489GivesPublishedMT19937Outputs()
			{
				var mt = new MersenneTwister(5489);
				// Next() is genrand_int31: the 32-bit output shifted right by one.
				Assert.Equal(new[] { 3499211612u >> 1, 581869302u >> 1, 3890346734u >> 1 }, new[] { mt.Next(), mt.Next(), mt.Next() }.Select(i => (uint)i));
				// Three outputs were already drawn, so 9996 more bring the count to 9999 and the
				// next Next() is the 10000th.
				for (int i = 3; i < 9999; i++)
					mt.Next();
				// The 10000th output, which C++ requires of std::mt19937, lies past the state regeneration.
				Assert.Equal((int)(4123659995u >> 1), mt.Next());
				// NextDouble (and Sample) is genrand_res53 of two outputs.
				Assert.Equal(((3499211612u >> 5) * 67108864.0 + (581869302u >> 6)) / 9007199254740992.0, new MersenneTwister(5489).NextDouble());
			}

			[Fact]
			public void SameSeedRepeatsAndUnseededDiffer()
			{
				// Negative seeds are accepted; 700 outputs is more than the 624-word state, so the
				// two generators must also agree across a state regeneration.
				var a = new MersenneTwister(-123456789);
				var b = new MersenneTwister(-123456789);
				Assert.Equal(Enumerable.Range(0, 700).Select(i => a.Next()), Enumerable.Range(0, 700).Select(i => b.Next()));
				Assert.NotEqual(new MersenneTwister(123456789).Next(), new MersenneTwister(-123456789).Next());
				// Two unseeded generators created back to back must already differ on their first
				// output.
				Assert.NotEqual(new MersenneTwister().Next(), new MersenneTwister().Next());
			}
		}

		public class Xml
		{
			[Fact]
			public void ListsAndNamedValuesRoundTrip()
			{
				var points = new List<Vector2I> { new Vector2I(1, 2), new Vector2I(-3, 40) };
				var readPoints = new List<Vector2I>();
				// The list is written under the name "pts" and read back into an empty list;
				// Vector2I equality makes both the values and their order count.
				readPoints.FromXml(points.ToXml("pts"));
				Assert.Equal(points, readPoints);

				var ints = new List<int>();
				// ToXml without a name still round-trips, and ToCollection appends what it reads
				// to the given list.
				new[] { 5, -7 }.ToXml().ToCollection(ints);
				Assert.Equal(new[] { 5, -7 }, ints);

				var values = new Dictionary<string, object> { { "i", 3 }, { "l", 1L << 40 }, { "f", 1.5f }, { "d", -0.25 }, { "b", true }, { "v", new Vector2I(3, -4) } };
				// Dictionary equality compares values with Equals, so each value must come back as
				// the type it went in as: 3 as int, 1 << 40 as long, 1.5 as float, -0.25 as
				// double.
				var ele = new XElement("Options", IntegralToXml.ToXml(3, "i"), IntegralToXml.ToXml(1L << 40, "l"), IntegralToXml.ToXml(1.5f, "f"),
					IntegralToXml.ToXml(-0.25, "d"), IntegralToXml.ToXml(true, "b"), new Vector2I(3, -4).ToXml("v"));
				Assert.Equal(values, ele.ParseElements());
			}

			[Fact]
			public void AttributeReadersLeaveMissingAndParseInvariant()
			{
				CultureInfo culture = CultureInfo.CurrentCulture;
				// German formatting uses a comma as the decimal separator, so reading "1.5" as 1.5
				// shows the attribute readers parse with the invariant culture.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				try
				{
					var ele = new XElement("E", new XAttribute("n", "7"), new XAttribute("f", "1.5"));
					// A missing attribute gives null, the default passed in, or leaves a ref
					// variable untouched.
					Assert.Null(ele.AttributeToInt("x"));
					Assert.Equal(7, ele.AttributeToInt("n"));
					Assert.Equal(1.5f, ele.AttributeToFloat("f"));
					Assert.Equal(9, ele.AttributeToInt("x", 9));
					int n = 3;
					float f = 0;
					ele.AttributeToInt("x", ref n);
					Assert.Equal(3, n);
					ele.AttributeToInt("n", ref n);
					ele.AttributeToFloat("f", ref f);
					Assert.Equal(new[] { 7f, 1.5f }, new[] { n, f });
				}
				finally
				{
					CultureInfo.CurrentCulture = culture;
				}
			}

			[Fact]
			public void XmlFileLoadsWhatWasSavedAsOptionsMenuDoes()
			{
				// A new GUID file name is not on disk yet, so LoadFromFile must return null for it
				// instead of throwing.
				string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
				Assert.Null(XmlFile.LoadFromFile(file, true));
				var binds = new List<ButtonOrKey> { Keys.W, MouseButton.Left, ButtonOrKey.Empty };
				// The Int32 entry carries an empty name attribute; after a save and load it must
				// come back with no name attribute at all.
				var doc = new XElement("Configuration", new XElement("Options", IntegralToXml.ToXml(0.5f, "volume"), new XElement("Int32", new XAttribute("value", 2), new XAttribute("name", ""))),
					new XElement("Keybinds", binds.ToXml("MoveUp")));
				try
				{
					XmlFile.SaveToFile(file, doc, true);
					XElement read = XmlFile.LoadFromFile(file, true).Element("Configuration");
					Assert.Null(read.Element("Options").Elements().Last().Attribute("name"));
					Assert.Equal(0.5f, read.Element("Options").Elements().First().Parse().Value);
					var readBinds = new List<ButtonOrKey>();
					// The keybinds come back as an Enumeration element under Keybinds, and
					// ButtonOrKey.Empty must survive the trip beside a key and a mouse button.
					readBinds.FromXml(read.Element("Keybinds").Element("Enumeration"));
					Assert.Equal(binds, readBinds);
				}
				finally
				{
					File.Delete(file);
				}
			}
		}

		public class Logging
		{
			[Fact]
			public void FileLoggerWritesReopensAndFiltersRepeatedWarnings()
			{
				string file = Path.GetTempFileName();
				var log = new FileLogger(file);
				try
				{
					// A repeated identical warning is written once, while a repeated error is
					// written every time.
					log.Write(LogType.Warning, "w");
					log.Write(LogType.Warning, "w");
					log.Write(LogType.Error, "e");
					log.Write(LogType.Error, "e");
					// After Close the logger reopens the file on its next write and appends to it,
					// since the earlier lines are still read back.
					log.Close();
					// Dev.WriteLine formats its arguments and writes through Dev.Logger, which is
					// reset to null afterwards so no later test writes to the deleted file.
					Dev.Logger = log;
					Dev.WriteLine(LogType.Info, "after {0}", 1);
					log.Close();
					Assert.Equal(new[] { "Warning: w", "Error: e", "Error: e", "Info: after 1" }, File.ReadAllLines(file));
				}
				finally
				{
					Dev.Logger = null;
					File.Delete(file);
				}
			}
		}

		public class Queue
		{
			[Fact]
			public void ItemsCrossThreadsInOrder()
			{
				var queue = new LockFreeQueue<string>();
				// One thread enqueues while this one polls; Dequeue gives null when the queue is
				// momentarily empty, so the loop spins until all 20000 items have arrived, and
				// they must arrive in the order they were enqueued.
				var producer = new Thread(() =>
				{
					for (int i = 0; i < 20000; i++)
						queue.Enqueue(i.ToString(CultureInfo.InvariantCulture));
				});
				producer.Start();
				var got = new List<string>();
				while (got.Count < 20000)
				{
					string s = queue.Dequeue();
					if (s != null)
						got.Add(s);
				}
				producer.Join();
				Assert.Equal(Enumerable.Range(0, 20000).Select(i => i.ToString(CultureInfo.InvariantCulture)), got);
				Assert.True(queue.IsEmpty);
			}
		}

		public class Colour
		{
			[Fact]
			public void HsvGivesColourWhoseHueSaturationAndValueReadBack()
			{
				// Hues from −30 to 390 in steps of 15 test the wrap-around: −30 must read back as
				// 330 and 390 as 30.
				for (float h = -30; h <= 390; h += 15)
				{
					Color c = ColorHelper.FromHSV(h, .5f, .8f);
					int max = Math.Max(c.R, Math.Max(c.G, c.B)), min = Math.Min(c.R, Math.Min(c.G, c.B));
					// GetHue reports degrees from 0 to 360; 1.5 degrees of tolerance absorbs
					// rounding each channel to a byte.
					Assert.Equal((h + 360) % 360, System.Drawing.Color.FromArgb(c.R, c.G, c.B).GetHue(), 1.5);
					// Value 0.8 puts the largest channel near 0.8 × 255 = 204, and saturation is
					// read back as (max − min) / max.
					Assert.Equal(.8 * 255, max, 1.0);
					Assert.Equal(.5, (max - min) / (double)max, .01);
				}
				// Value 0 gives black whatever the hue, and saturation 0 gives a grey with every
				// channel at the value.
				Assert.Equal(Color.Black, ColorHelper.FromHSV(100, 1, 0));
				Assert.Equal(new Color(.4f, .4f, .4f), ColorHelper.FromHSV(100, 0, .4f));
			}
		}

		public class Fonts
		{
			static TextureFont Face(params int[] advances)
			{
				// Builds a face with glyphs for "a" and "b" of the given advances and no texture,
				// which is enough for measuring.
				return new TextureFont(new TextureFontReader().ReadFont(TextureFontTests.FontBytes("ab", advances)), null);
			}

			[Fact]
			public void WidthAndLineSizeScaleFromPointSizeForEachFace()
			{
				// Faces: point size 12, line size 10, "ab" 8, 10, 12 and 14 wide.
				var font = new Font("Test", Face(4, 4), Face(5, 5), Face(6, 6), Face(7, 7));
				Assert.Equal(12f, font.DefaultSize);
				// The faces are passed regular, bold, italic, bold italic, and CalcWidth's two
				// flags pick among them, so "ab" at the default size measures twice each face's
				// advance.
				Assert.Equal(new[] { 8, 10, 12, 14 }, new[] { font.CalcWidth("ab", 12, false, false), font.CalcWidth("ab", 12, true, false), font.CalcWidth("ab", 12, false, true), font.CalcWidth("ab", 12, true, true) });
				// At 9 points 14 * 0.75 and 10 * 0.75 round half away from zero.
				Assert.Equal(new[] { 11, 10, 8 }, new[] { font.CalcWidth("ab", 9, true, true), font.GetLineSize(12), font.GetLineSize(9) });
			}
		}

		[Collection("Device")]
		public class Sounds
		{
			class ProbeSound : PCSound
			{
				/// <summary>
				/// Records each call's arguments as text, so the test can see what reached the
				/// override.
				/// </summary>
				public readonly List<string> Calls = new List<string>();

				public ProbeSound(Sound sound) : base(sound) { }

				public override void Play(float volume, float pan = 0, float? pitch = null)
				{
					// A null pitch is recorded as "random".
					Calls.Add(volume + " " + pan + " " + (pitch == null ? "random" : pitch.ToString()));
					base.Play(volume, pan, pitch);
				}
			}

			[Fact]
			public void PlayWithoutArgumentsReachesTheGamesOverride()
			{
				// A short silent mono buffer at 44100 Hz.
				var sound = new ProbeSound(new Sound(new SoundEffect(new byte[4410], 44100, AudioChannels.Mono), .5f, true));
				// Play with no arguments must reach the override with volume 1, pan 0 and no
				// pitch; StopSfx then stops the sound before the assert.
				sound.Play();
				Audio.StopSfx();
				Assert.Equal(new[] { "1 0 random" }, sound.Calls);
			}
		}
	}
}
