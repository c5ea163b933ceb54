/*
 * Tests the game rules on one MainGame, built once from the fixture's game, kept in a static
 * field, and reached through its private fields and methods by reflection. Each test's constructor
 * saves the static player and enemy textures, the engine delegates and the default room size, then
 * points the delegates at local lists so added entities, deleted entities and screen flashes can
 * be inspected; Dispose restores all of it. Level generation, spawning and loot, player modes,
 * gauges, damage, bullets, pickups, gear, the boss stages and bullet patterns are each checked
 * through those lists and the entities' own state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.GUI;
using Microsoft.Xna.Framework;
using PixelCrash.AI;
using PixelCrash.Entities;
using PixelCrash.GameModes;
using PixelCrash.Maps;
using Xunit;

namespace PixelCrash.Tests
{
	/// <summary>The game's rules, on a MainGame loaded as the manager does, beside the active mode.</summary>
	[Collection("Device")]
	public class GameTests : IDisposable
	{
		/// <summary>
		/// Reaches public and private instance members alike.
		/// </summary>
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		static MainGame main;
		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts with empty lists.
		/// </summary>
		readonly List<Entity> added = new List<Entity>(), deleted = new List<Entity>();
		readonly List<Color> flashes = new List<Color>();
		/// <summary>
		/// Puts back what the constructor captured, so later tests see the game's own textures,
		/// delegates and room size.
		/// </summary>
		readonly Action restore;

		public GameTests(DeviceFixture fixture)
		{
			SourceTexture[] player = Player.Textures, dead = DeadPixel.Textures;
			AddEntityDelegate add = Engine.AddEntityDelegate;
			DelEntityDelegate del = Engine.DelEntityDelegate;
			FlashScreenDelegate flash = Engine.FlashScreenDelegate;
			int width = Room.DefaultWidth, height = Room.DefaultHeight;
			restore = () =>
			{
				Player.Textures = player; DeadPixel.Textures = dead;
				Engine.AddEntityDelegate = add; Engine.DelEntityDelegate = del; Engine.FlashScreenDelegate = flash;
				Room.DefaultWidth = width; Room.DefaultHeight = height;
			};
			// Only the first test builds and loads the MainGame; later instances reuse it.
			if (main == null)
			{
				// LoadContent swaps the GUI's widgets for its own; the active mode's are put back.
				GUIManager gui = fixture.Game.GUI;
				var kids = (List<Widget>)Field(gui, "children");
				var named = (Dictionary<string, Widget>)Field(gui, "namedChildren");
				Widget[] keep = kids.ToArray();
				var keepNamed = named.ToArray();
				Widget focus = gui.FocussedWidget;
				Widget options = PixelCrash.GUI.Options.Menu;
				Rectangle area = options.WindowArea;
				main = new MainGame(fixture.Game);
				main.LoadContent(TimeSpan.Zero);
				// The shared GUI gets back its former top-level and named widgets, the options
				// menu its former position, and the focus its former widget.
				kids.Clear(); kids.AddRange(keep);
				named.Clear(); foreach (var p in keepNamed) named.Add(p.Key, p.Value);
				options.SetPosition(area.X, area.Y);
				gui.SetFocus(focus);
			}
			// Player and DeadPixel draw with the loaded MainGame's private textures.
			Player.Textures = (SourceTexture[])Field(main, "pixel");
			DeadPixel.Textures = (SourceTexture[])Field(main, "deadPixel");
			// The spawn and boss tests depend on a 960×720 room: enemy x positions and minion
			// edges are checked against these sizes.
			Room.DefaultWidth = 960;
			Room.DefaultHeight = 720;
			Engine.AddEntityDelegate = added.Add;
			Engine.DelEntityDelegate = deleted.Add;
			Engine.FlashScreenDelegate = flashes.Add;
		}

		public void Dispose()
		{
			restore();
		}

		static object Field(object o, string name) { return o.GetType().GetField(name, All).GetValue(o); }
		static void SetField(object o, string name, object value) { o.GetType().GetField(name, All).SetValue(o, value); }
		static void Call(string name, object arg) { typeof(MainGame).GetMethod(name, All).Invoke(main, new[] { arg }); }

		/// <summary>
		/// Builds count colours from System.Random seeded with seed, three bytes per colour, so the
		/// same arguments always give the same palette.
		/// </summary>
		static Color[] Palette(int count, int seed)
		{
			var bytes = new byte[count * 3];
			new Random(seed).NextBytes(bytes);
			return Enumerable.Range(0, count).Select(i => new Color(bytes[i * 3], bytes[i * 3 + 1], bytes[i * 3 + 2])).ToArray();
		}

		/// <summary>
		/// Luminance with the 0.299, 0.587 and 0.114 weights, scaled to the range 0 to 1.
		/// </summary>
		static float Lum(Color c) { return ((.299f * c.R) + (.587f * c.G) + (.114f * c.B)) / 255f; }

		/// <summary>
		/// The connection's numeric value indexes the offsets: 0 moves x by −1, 1 by +1, 2 moves y
		/// by −1 and 3 by +1.
		/// </summary>
		static Point Step(Point p, CellConnection c)
		{
			return new Point(p.X + new[] { -1, 1, 0, 0 }[(int)c], p.Y + new[] { 0, 0, -1, 1 }[(int)c]);
		}

		/// <summary>
		/// Runs the private LoadLevel and writes the path ends and each room's position, colour,
		/// hazard, connections and entities with their positions into one text, so two loads can be
		/// compared whole.
		/// </summary>
		static string Level(Color[] palette)
		{
			Call("LoadLevel", palette);
			var path = (GridPath)Field(main, "path");
			string text = path.From + " " + path.To;
			foreach (Room r in (Room[,])Field(main, "rooms"))
			{
				// Connections are sorted so the text does not depend on the order in which they
				// were stored.
				text += "\n" + r.X + "," + r.Y + " " + r.Color + " " + r.Hazard + " " + string.Join(",", path.Grid[r.X, r.Y].Connections.OrderBy(c => c)) + ":";
				foreach (Entity e in r.Entities.Values)
					text += " " + e.GetType().Name + e.GetPosition();
			}
			return text;
		}

		[Fact]
		public void LevelIsTheSameForTheSamePalette()
		{
			Color[] palette = Palette(36, 1);
			// Loading the same palette twice must give the same text, so nothing in generation may
			// differ between two loads of one palette.
			Assert.Equal(Level(palette), Level(palette));
		}

		[Fact]
		public void LevelJoinsEveryRoomBothWaysFromTheBrightestAndPlacesHazardsBossAndItems()
		{
			// 36 colours give a level of 36 rooms.
			Color[] palette = Palette(36, 2);
			Level(palette);
			var path = (GridPath)Field(main, "path");
			var rooms = (Room[,])Field(main, "rooms");
			Point start = path.From;
			// The start room must get the brightest palette colour; First picks the earliest one
			// on a tie.
			Assert.Equal(palette.First(c => Lum(c) == palette.Max(Lum)), rooms[start.X, start.Y].Color);
			Assert.IsType<EndBoss>(Assert.Single(rooms[path.To.X, path.To.Y].Entities.Values));
			Assert.Empty(rooms[start.X, start.Y].Entities);

			// A breadth-first walk from the start over the connections; every step must have a
			// matching connection back, and the walk must reach all 36 rooms.
			var seen = new HashSet<Point> { start };
			var todo = new Queue<Point>(seen);
			while (todo.Count > 0)
			{
				Point p = todo.Dequeue();
				foreach (CellConnection c in path.Grid[p.X, p.Y].Connections)
				{
					Point q = Step(p, c);
					Assert.Contains(path.Grid[q.X, q.Y].Connections, back => Step(q, back) == p);
					if (seen.Add(q))
						todo.Enqueue(q);
				}
			}
			Assert.Equal(36, seen.Count);

			foreach (Room r in rooms)
			{
				// Worked: luminance 0.3 gives round(0.7 × 10) = 7; a room other than the start and
				// the boss room 3 across and 4 down from the start adds 5 for a hazard of 12,
				// allowing 3 to 5 + 12 / 3 = 9 enemies.
				int hazard = (int)Math.Round((1 - Lum(r.Color)) * 10);
				if ((r.X != start.X || r.Y != start.Y) && (r.X != path.To.X || r.Y != path.To.Y))
				{
					hazard += (int)Math.Round(Vector2.Distance(new Vector2(r.X, r.Y), new Vector2(start.X, start.Y)));
					Assert.InRange(r.Enemies.Count, 3, 5 + hazard / 3);
				}
				Assert.Equal(hazard, r.Hazard);
			}
			var items = rooms.Cast<Room>().SelectMany(r => r.Entities.Values).ToList();
			// The level as a whole holds exactly 8 gears and 5 HP ups.
			Assert.Equal(8, items.Count(e => e is Gear));
			Assert.Equal(5, items.Count(e => e is HPUp));
		}

		[Fact]
		public void PaletteOfAnotherLengthLeavesTheLevelUnbuilt()
		{
			// Both fields are cleared first, so finding them null afterwards shows LoadLevel built
			// nothing from 35 colours instead of leaving an earlier level behind.
			SetField(main, "rooms", null);
			SetField(main, "path", null);
			Call("LoadLevel", Palette(35, 3));
			Assert.Null(Field(main, "rooms"));
			Assert.Null(Field(main, "path"));
		}

		[Fact]
		public void EnemiesGrowWithTheRoomsHazard()
		{
			// At hazard 3 every spawn is level 0: 32 wide, 4 HP, EasyAI.
			var calm = new Room(0, 0, Color.Gray, 1) { Hazard = 3 };
			for (int i = 0; i < 20; i++)
			{
				var e = (DeadPixel)Spawner.SpawnEnemy(calm);
				Assert.Equal(new object[] { 0, 32f, 4f, typeof(EasyAI) }, new object[] { e.Level, e.Width, e.MaxHitPoints, e.AI.GetType() });
			}
			var wild = new Room(0, 0, Color.Gray, 2) { Hazard = 10 };
			var levels = new HashSet<int>();
			var ais = new[] { typeof(EasyAI), typeof(MediumAI), typeof(HardAI) };
			for (int i = 0; i < 60; i++)
			{
				var e = (DeadPixel)Spawner.SpawnEnemy(wild);
				levels.Add(e.Level);
				// Over 60 spawns at hazard 10 all three levels must appear; level n has 4 + 2n HP
				// and the AI at index n, level 2 is 64 wide and the others 32, and each spawn lies
				// wholly inside the room's width.
				Assert.Equal(new object[] { e.Level == 2 ? 64f : 32f, 4f + 2 * e.Level, ais[e.Level] }, new object[] { e.Width, e.MaxHitPoints, e.AI.GetType() });
				Assert.InRange(e.X, 0, Room.DefaultWidth - e.Width);
			}
			Assert.Equal(3, levels.Count);
		}

		[Fact]
		public void EnemyLootFollowsTheRoomsColour()
		{
			var red = new Room(0, 0, new Color(255, 0, 0), 5);
			var loot = Enumerable.Range(0, 400).SelectMany(i => Spawner.SpawnEnemy(red).Loot).ToList();
			// A full channel gives each further drop 1/2 (1 a head), an empty one 1/5 (1/4 a head); health 1/5.
			Func<Type, float> share = t => loot.Count(t.IsInstanceOfType) / 400f;
			// Per enemy, red comes to about one drop, green and blue about a quarter each, health
			// a fifth; the ranges leave room for random variation.
			Assert.InRange(share(typeof(RedPowerUp)), .8f, 1.2f);
			Assert.InRange(share(typeof(GreenPowerUp)), .15f, .35f);
			Assert.InRange(share(typeof(BluePowerUp)), .15f, .35f);
			Assert.InRange(share(typeof(HealthPowerUp)), .13f, .27f);
		}

		static Player NewPlayer(PlayerMode mode)
		{
			// The third argument is the speed: 250 per second, as run in the gear test shows. Both
			// special sounds come from MainGame so SpecialOn and SpecialOff can play them.
			var p = new Player(null, new Vector2(400, 300), 250);
			p.SpecialOnSound = p.SpecialOffSound = (Sound)Field(main, "specialOn");
			p.SwitchMode(mode);
			return p;
		}

		static void Gauges(Player p, params float[] rgb)
		{
			// Gauges are compared within 1e-5, since float arithmetic builds them.
			Assert.Equal(rgb, new[] { p.RedPower, p.GreenPower, p.BluePower }, (a, b) => Math.Abs(a - b) < 1e-5);
		}

		/// <summary>
		/// Aims at (900, 300) at the given game time; the result says whether the fire interval let
		/// the shot go.
		/// </summary>
		static bool Fire(Player p, double seconds) { return p.Fire(new Vector2(900, 300), TimeSpan.FromSeconds(seconds)); }

		[Fact]
		public void ModesColourThePlayerAndRedSpecialHalvesTheFireInterval()
		{
			Player p = NewPlayer(PlayerMode.Red);
			Assert.Equal(new Color(.9f, 0f, 0f), p.Color);
			p.SwitchMode(PlayerMode.Green);
			Assert.Equal(new Color(0f, .75f, 0f), p.Color);
			p.SwitchMode(PlayerMode.Blue);
			Assert.Equal(new Color(.1f, .1f, .9f), p.Color);
			// Worked: in Blue shots at 1 and 1.25 fire and 1.2 does not, so the interval is 0.25
			// s; Red special allows 1.375, 0.125 s later; back in Blue, 1.5 is only 0.125 s after
			// that and fails, while 1.625 passes.
			Assert.True(Fire(p, 1));
			Assert.False(Fire(p, 1.2));
			Assert.True(Fire(p, 1.25));
			p.SwitchMode(PlayerMode.Red);
			p.SpecialOn();
			Assert.True(Fire(p, 1.375));
			p.SwitchMode(PlayerMode.Blue);
			Assert.False(Fire(p, 1.5));
			Assert.True(Fire(p, 1.625));
		}

		[Fact]
		public void SpecialDrainsItsOwnGaugeSlowerWithItsGearAndStopsWhenEmpty()
		{
			Player p = NewPlayer(PlayerMode.Green);
			p.SpecialOn();
			// Worked: Green special drains its own gauge by 0.1 a second and leaves the others
			// full; in Blue with GearBlue it drains 0.075 a second, so 20 more seconds empty it,
			// which ends the special and keeps SpecialOn from starting it again.
			p.Step(TimeSpan.FromSeconds(1));
			Gauges(p, 1f, .9f, 1f);
			p.SwitchMode(PlayerMode.Blue);
			p.AddGear(new GearBlue());
			p.Step(TimeSpan.FromSeconds(1));
			Assert.Equal(.925f, p.BluePower, 5);
			p.Step(TimeSpan.FromSeconds(20));
			Assert.Equal(0f, p.BluePower);
			Assert.False(p.Special);
			p.SpecialOn();
			Assert.False(p.Special);
		}

		[Fact]
		public void BlueHalvesDamageItsSpecialBlocksItAndDefenseGearSoftensIt()
		{
			Player p = NewPlayer(PlayerMode.Green);
			// Green takes full damage, 10 to 9; Blue halves 1 to 0.5 for 8.5; Blue special blocks
			// it all; with GearDefense the hits of 1 and 0.2 together cost only 0.25.
			p.TakeDamage(1);
			Assert.Equal(9, p.HitPoints);
			p.SwitchMode(PlayerMode.Blue);
			p.TakeDamage(1);
			Assert.Equal(8.5f, p.HitPoints);
			p.SpecialOn();
			p.TakeDamage(1);
			Assert.Equal(8.5f, p.HitPoints);
			p.SpecialOff();
			p.AddGear(new GearDefense());
			p.TakeDamage(1);
			p.TakeDamage(.2f);
			Assert.Equal(8.25f, p.HitPoints);
		}

		[Fact]
		public void BulletsHurtOnlyTheOtherSideRedDoublingAndDamageGearAdding()
		{
			Player p = NewPlayer(PlayerMode.Green);
			// Fires one bullet from the player's own position: it must pass through the player
			// without being deleted, then hit a 4 HP enemy on the same spot and be deleted. The
			// result is the damage dealt; times 1, 2 and 3 are far enough apart for every shot to
			// fire.
			Func<double, float> hit = t =>
			{
				var enemy = new DeadPixel(null, p.GetPosition());
				added.Clear();
				deleted.Clear();
				Assert.True(Fire(p, t));
				var bullet = (Bullet)Assert.Single(added);
				bullet.CheckCollision(p);
				Assert.Empty(deleted);
				Assert.True(bullet.CheckCollision(enemy));
				Assert.Equal(bullet, Assert.Single(deleted));
				return 4 - enemy.HitPoints;
			};
			Assert.Equal(1f, hit(1));
			p.SwitchMode(PlayerMode.Red);
			Assert.Equal(2f, hit(2));
			p.AddGear(new GearDamage());
			Assert.Equal(2.5f, hit(3));

			var shooter = new DeadPixel(null, p.GetPosition());
			var other = new DeadPixel(null, p.GetPosition());
			// An enemy's bullet leaves another enemy untouched and costs the Green player 1 HP.
			Bullet evil = shooter.Fire(Vector2.UnitX, new BulletPattern(new Random(1)));
			evil.CheckCollision(other);
			Assert.Equal(4, other.HitPoints);
			evil.CheckCollision(p);
			Assert.Equal(9, p.HitPoints);
		}

		[Fact]
		public void AKilledEnemyDiesOnceAndDropsItsLootAtItsCentre()
		{
			// A first hit of 1 leaves 1 HP and drops nothing; the later hits after death must not
			// raise OnDeath, delete the enemy or drop its loot again.
			var enemy = new DeadPixel(null, new Vector2(100, 100), hitPoints: 2);
			var loot = new PowerUp[] { new RedPowerUp(null, .1f), new HealthPowerUp(null) };
			enemy.Loot.AddRange(loot);
			int deaths = 0;
			enemy.OnDeath += m => deaths++;
			enemy.TakeDamage(1);
			Assert.Empty(added);
			enemy.TakeDamage(5);
			enemy.TakeDamage(5);
			Assert.Equal(1, deaths);
			Assert.Equal(new Entity[] { enemy }, deleted);
			Assert.Equal<Entity>(loot, added);
			Assert.All(loot, l => Assert.Equal(enemy.GetCenter(), l.GetCenter()));
		}

		void Touch(Player p, PowerUp pickup)
		{
			// Puts the pickup on the player; touching must consume it by deleting it exactly once.
			pickup.SetPosition(p.GetPosition());
			deleted.Clear();
			Assert.True(pickup.CheckCollision(p));
			Assert.Equal(pickup, Assert.Single(deleted));
		}

		[Fact]
		public void PickupsRefillTheirGaugeHealAndRaiseMaxHp()
		{
			Player p = NewPlayer(PlayerMode.Green);
			// Worked: each gauge at 0.5 plus 0.1, 0.2 and 0.6 gives 0.6, 0.7 and 1, as a gauge is
			// capped at 1; health then restores 9.5 to the 10 maximum with a yellow flash, and
			// HPUp raises both maximum and current HP to 11.
			p.RedPower = p.GreenPower = p.BluePower = .5f;
			Touch(p, new RedPowerUp(null, .1f));
			Touch(p, new GreenPowerUp(null, .2f));
			Touch(p, new BluePowerUp(null, .6f));
			Gauges(p, .6f, .7f, 1f);
			p.TakeDamage(.5f);
			Touch(p, new HealthPowerUp(null));
			Assert.Equal(10, p.HitPoints);
			Assert.Equal(new Color(1f, 1f, 0f), Assert.Single(flashes));
			Touch(p, new HPUp(Vector2.Zero));
			Assert.Equal(new[] { 11f, 11f }, new[] { p.MaxHitPoints, p.HitPoints });
		}

		[Fact]
		public void GearRaisesSpeedAndFireRateAndSpreadsShotsOutsideRedSpecial()
		{
			Player p = NewPlayer(PlayerMode.Blue);
			// Moves from x = 0 towards +x for one second and interpolates fully, so the result is
			// the distance covered in that second.
			Func<float> run = () =>
			{
				p.SetPosition(Vector2.Zero);
				p.MoveTowards(Vector2.UnitX, true);
				p.Step(TimeSpan.FromSeconds(1));
				p.Interpolate(1);
				return p.X;
			};
			// Speed goes from 250 to 312.5 with GearSpeed, and to 437.5 in Green with the gear.
			Assert.Equal(250f, run());
			p.AddGear(new GearSpeed());
			Assert.Equal(312.5f, run());
			p.SwitchMode(PlayerMode.Green);
			Assert.Equal(437.5f, run());

			p.AddGear(new GearRate());
			p.AddGear(new GearThreeWay());
			// With GearThreeWay one call adds three bullets; with GearRate the next shot is
			// allowed 0.1875 s later.
			Assert.True(Fire(p, 1));
			Assert.Equal(3, added.Count);
			Assert.True(Fire(p, 1.1875));
			p.SwitchMode(PlayerMode.Red);
			p.SpecialOn();
			added.Clear();
			// Under Red special, 1.25 is only 0.0625 s after the last shot and fails, while
			// 1.3125, 0.125 s after it, fires a single special bullet: three-way spreading is off.
			Assert.False(Fire(p, 1.25));
			Assert.True(Fire(p, 1.3125));
			Assert.True(((PlayerBullet)Assert.Single(added)).Special);
		}

		[Fact]
		public void GreenSpecialSlowsEverythingButThePlayer()
		{
			Player p = null;
			// Builds a room with the player, special forced on, and an enemy heading right, makes
			// both MainGame's current room and player, runs one logic update and returns how far
			// the enemy moved.
			Func<PlayerMode, float> step = mode =>
			{
				p = NewPlayer(mode);
				p.Special = true;
				var enemy = new DeadPixel(null, new Vector2(100, 100));
				enemy.MoveTowards(Vector2.UnitX, true);
				var room = new Room(0, 0, Color.Gray, 1);
				room.Entities[p.ID] = p;
				room.Entities[enemy.ID] = enemy;
				SetField(main, "player", p);
				SetField(main, "room", room);
				Call("UpdateLogic", TimeSpan.Zero);
				enemy.Interpolate(1);
				return enemy.X - 100;
			};
			// A third of the 15 ms step gives a ninth of the distance from rest; the player's own gauge drains a full step.
			Assert.Equal(.5625f, step(PlayerMode.Blue), 4);
			Assert.Equal(.0625f, step(PlayerMode.Green), 4);
			// Worked: the Green gauge drains 0.1 a second, and one full 15 ms step takes 0.0015.
			Assert.Equal(1 - .0015f, p.GreenPower, 5);
		}

		[Fact]
		public void BossStagesSpawnMinionsAndItsDeathTakesThemAlong()
		{
			var boss = (EndBoss)Spawner.SpawnBoss(new Room(2, 2, Color.White, 9));
			var wheel = (PinwheelPattern)boss.AI.Patterns[1];
			int directions = wheel.Directions;
			// Damage is quartered against 100 HP; stages begin at 88, 75, 62, 50, 38, 25 and 12.
			boss.TakeDamage(40);
			Assert.Empty(added);
			boss.TakeDamage(20);
			Assert.Equal(4, added.Count);
			boss.TakeDamage(200);
			Assert.Equal(20, added.Count);
			Assert.Equal(directions * 4, wheel.Directions);
			// Minions appear on the room's edges, at 0 or at the 960×720 size set in the
			// constructor.
			Assert.All(added, m => Assert.True(m.X == 0 || m.Y == 0 || m.X == Room.DefaultWidth || m.Y == Room.DefaultHeight));
			var minions = added.Cast<Mobile>().ToList();
			added.Clear();
			boss.TakeDamage(1000);
			minions.AddRange(added.OfType<DeadPixel>());
			// The killing blow runs the stages at 25 and 12, adding 8 minions for 28; all of them
			// die with the boss.
			Assert.Equal(28, minions.Count);
			Assert.All(minions, m => Assert.True(m.HitPoints <= 0));
			Assert.Contains(boss, deleted);
			// Beyond all the minions' loot, the boss itself drops 100 power-ups.
			Assert.Equal(100, added.OfType<PowerUp>().Count() - minions.Sum(m => m.Loot.Count));

			// With the default 4 HP the thresholds are 4, 3, 3, ...: a first hit of 1 begins stages 1 to 3.
			var small = new EndBoss(null, Vector2.Zero);
			small.AI = new BossAI(small, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2), new Random(1));
			added.Clear();
			small.TakeDamage(1);
			// Three stages of 4 minions each make 12.
			Assert.Equal(12, added.Count);
		}

		[Fact]
		public void EveryCallOfAVolleyFiresItsShotsTheLastOneToo()
		{
			// Fire returns true on the call that ends the volley; that call must be number
			// MaxCount − 1, and every call, the last included, adds the number of bullets given
			// beside the pattern.
			var from = new DeadPixel(null, new Vector2(100, 100));
			var to = new DeadPixel(null, new Vector2(400, 300));
			var patterns = new[]
			{
				Tuple.Create((BulletPattern)new SpiralPattern(new Random(1)), 1),
				Tuple.Create((BulletPattern)new SinePattern(new Random(1)), 1),
				Tuple.Create((BulletPattern)new SinePincerPattern(new Random(1)), 3),
				Tuple.Create((BulletPattern)new PinwheelPattern(new Random(1)) { Directions = 4 }, 4),
			};
			foreach (var p in patterns)
			{
				added.Clear();
				int calls = 1;
				while (!p.Item1.Fire(from, to))
					calls++;
				Assert.Equal(p.Item1.MaxCount - 1, calls);
				Assert.Equal(calls * p.Item2, added.Count);
			}
		}
	}
}
