/*
 * Runs the main play mode: a 6×6 grid of rooms is built from a 36-colour palette, the player moves
 * between connected rooms, and the mode updates and draws the current room. Update drives a fixed
 * 15 ms simulation step over the current room's entities. Entity additions and removals are queued
 * through the Engine delegates and applied between steps. Zoning between rooms pauses the
 * simulation while Draw slides the old and new room across the screen, and Draw finishes the move
 * when the transition timer completes. LoadContent has to run before Start, since Start hands the
 * player sounds and face textures loaded there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Indigo.Framework;
using Indigo.Framework.Random;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.GUI;
using Indigo.Framework.Xna.Input;
using Indigo.Framework.Time;
using Indigo.Framework.Easing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PixelCrash.Entities;
using PixelCrash.GUI;
using PixelCrash.Maps;

namespace PixelCrash.GameModes {
	public class MainGame : GameMode {
		SpriteBatch spriteBatch;
		/// <summary>
		/// Pending entity additions and removals. AddEntity and DelEntity only append here, and
		/// ProcessEntityCommands applies them to the current room between simulation steps.
		/// </summary>
		List<EntityCommand> entityCommands = new List<EntityCommand>();

		/// <summary>
		/// Length of one simulation step; Update runs UpdateLogic once for every whole 15 ms
		/// collected in accumulator.
		/// </summary>
		TimeSpan timeStep = TimeSpan.FromMilliseconds(15);
		TimeSpan lastTime;
		/// <summary>
		/// Real time collected but not yet simulated. After each unpaused Update it is below
		/// timeStep, and its leftover fraction drives Interpolate.
		/// </summary>
		TimeSpan accumulator;

		/// <summary>
		/// Display clock for the post shader and HUD pulses. Draw advances it at a third of real
		/// speed while the green special is active, so effects slow together with the world.
		/// </summary>
		TimeSpan actualGameTime;
		TimeSpan actualGameLastTime;

		Vector2 playerHeading;
		Vector2 lookAt;
		/// <summary>
		/// Always the current room's entity table, so every use follows room once a zone switch
		/// finishes.
		/// </summary>
		public Dictionary<long, Entity> Entities { get { return room.Entities; } }

		Player player;
		Room room;
		Room nextRoom;
		/// <summary>
		/// Indexed [x, y], six by six; LoadLevel fills every cell with exactly one room.
		/// </summary>
		Room[,] rooms;
		/// <summary>
		/// Room connectivity: From is the start room, To the boss room, and each Grid cell lists
		/// the neighbours the player can zone to.
		/// </summary>
		GridPath path;

		SourceTexture[] pixel;
		SourceTexture[] deadPixel;
		SourceTexture bullet, evilBullet, bigArrow, circuitry, circuitGlow;
		SourceTexture life, energy;
		SourceTexture hitPoint;
		SourceTexture faceEyes, faceOhFace, faceSadFace, faceHappyFace, faceFlatFace;
		SourceTexture redBar, blueBar, greenBar;
		SourceTexture shieldBubble;
		SourceTexture rgbSplosion, flare;
		SourceTexture equipment, inventory, gear;
		SourceTexture pupThreeWay, eqThreeWay, pupDefense, eqDefense, pupHoming, eqHoming, pupSpeed, eqSpeed, pupRate, eqRate, pupGreen, eqGreen, pupRed, eqRed, pupBlue, eqBlue;
		SourceTexture youWin;
		/// <summary>
		/// A 1×1 white texture, scaled and tinted to draw solid rectangles for bars, panels,
		/// flashes and the minimap.
		/// </summary>
		Texture2D fill;

		Sound hit, death, pew, specialOn, specialOff, pickup, fizzle;
		PCSound quirky;
		SoundEffectInstance quirkyInstance;

		Effect post, tint;
		/// <summary>
		/// Off-screen targets: screen holds the current room and nextScreen the room being zoned
		/// into, so Draw can slide the two independently.
		/// </summary>
		RenderTarget2D screen, nextScreen;

		/// <summary>
		/// Stops simulation and most input; Unpause clears it only when neither zoning nor inMenus
		/// is set.
		/// </summary>
		bool paused = false;
		Vector2 zonePos;
		bool zoning = false;
		TimeOut zoneSwitch;
		/// <summary>
		/// Active full-screen flashes, each keyed by its age; Draw fades them over half a second
		/// and drops them at that age.
		/// </summary>
		List<KeyValuePair<TimeSpan, Color>> flashColors = new List<KeyValuePair<TimeSpan,Color>>();
		TimeSpan flashTime;

		bool inMenus;
		IngameMenu mainMenu;
		SourceTexture ingameMenuTexture;

		/// <summary>
		/// Set when the special key is released; Update applies SpecialOff on its next unpaused
		/// call if SpecialOff could not act at once.
		/// </summary>
		bool turnOffSpecial;

		public MainGame(GameManager manager)
			: base(manager) {
			screenshotName = "PixelCrash";

			// Both targets are full-screen, keep their contents between frames (PreserveContents)
			// and request 4 multisamples.
			screen = new RenderTarget2D(GraphicsDevice, Engine.ScreenWidth, Engine.ScreenHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 4, RenderTargetUsage.PreserveContents);
			nextScreen = new RenderTarget2D(GraphicsDevice, Engine.ScreenWidth, Engine.ScreenHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8, 4, RenderTargetUsage.PreserveContents);

			screenshotPng = false;

			spriteBatch = new SpriteBatch(GraphicsDevice);

			Room.DefaultHeight = Engine.ScreenHeight;
			// Rooms take a 4:3 area of the screen height, e.g. 1440 wide at a height of 1080. The
			// rest of the screen width is the side panel where the minimap and HUD are drawn.
			Room.DefaultWidth = Engine.ScreenHeight * 4 / 3;

			// Route Engine's add, delete and flash requests into this mode's command queue and
			// flash list.
			Engine.AddEntityDelegate = AddEntity;
			Engine.DelEntityDelegate = DelEntity;
			Engine.FlashScreenDelegate = FlashScreen;

			nextRoom = null;
		}

		/// <summary>
		/// Builds the grid from exactly 36 colours; any other length returns without building
		/// anything. The palette sum seeds one Mersenne Twister, which drives room placement, the
		/// extra path connections and pickup placement.
		/// </summary>
		private void LoadLevel(Color[] palette) {
			if (palette.Length != 36)
				return;

			// Sum of the packed colour values. The same number also seeds GridPather, so the path
			// is derived from the palette as well.
			int seed = 0;
			foreach (Color c in palette)
				seed += (int)c.PackedValue;

			MersenneTwister rand = new MersenneTwister(seed);

			rooms = new Room[6, 6];
			// Free cells. Each colour takes a random one and removes it, so all 36 cells are
			// filled exactly once.
			List<Point> points = new List<Point>(36);
			for (int y = 0; y < 6; y++)
				for (int x = 0; x < 6; x++)
					points.Add(new Point(x, y));

			float mostluminous = 0;
			Point luminLoc = new Point();
			foreach (Color c in palette) {
				Point p = points[rand.Next(points.Count)];
				points.Remove(p);

				rooms[p.X, p.Y] = new Room(p.X, p.Y, c, (int)c.PackedValue);
				// Rec. 601 luma weights give 0 to 1. Hazard is darkness on a 0 to 10 scale: white
				// gives 0, black gives 10, and grey (128,128,128) gives round(0.498 × 10) = 5.
				float lum = ((.299f * c.R) + (.587f * c.G) + (.114f * c.B)) / 255f;
				rooms[p.X, p.Y].Hazard = (int)Math.Round((1 - lum) * 10);
				// The strict comparison keeps the first of equally bright rooms; if every colour
				// is black, luminLoc stays at (0,0).
				if (lum > mostluminous) {
					mostluminous = lum;
					luminLoc.X = p.X;
					luminLoc.Y = p.Y;
				}
			}
			//Dirty
			path = GridPather.GetPath(6, 6, seed, luminLoc);
			path.AddRandomConnections(rand.Next(4, 6), rand, false);


			foreach (Room r in rooms) {
				// The start room spawns nothing and the target room gets the boss. Every other
				// room gains hazard equal to its rounded grid distance from the brightest room
				// before spawning, e.g. a room three across and four down from it adds 5.
				if (r.X == path.From.X && r.Y == path.From.Y) {
				}
				else if (r.X == path.To.X && r.Y == path.To.Y) {
					r.SpawnBoss();
				}
				else {
					r.Hazard += (int)Math.Round((new Vector2(r.X, r.Y) - new Vector2(luminLoc.X, luminLoc.Y)).Length());
					r.Spawn();
				}

				// Hooks the hit, fizzle and death sounds and the win trigger onto every Mobile
				// each room spawned.
				foreach (var ent in r.Entities.Values) {
					Mobile mob;
					if ((mob = ent as Mobile) != null) {
						mob.OnDamage += mob_OnDamage;
						mob.OnDeath += mob_OnDeath;
					}
				}
			}

			// Thirteen pickups: one of each of the eight gear types plus five HPUp.
			List<PowerUp> lups = new List<PowerUp>();
			lups.Add(new GearThreeWay());
			lups.Add(new GearDefense());
			lups.Add(new GearSpeed());
			lups.Add(new GearRate());
			lups.Add(new GearDamage());
			lups.Add(new GearRed());
			lups.Add(new GearGreen());
			lups.Add(new GearBlue());
			for (int i = 0; i < 5; i++)
				lups.Add(new HPUp(Vector2.Zero));
			while (lups.Count > 0) {
				PowerUp lup = lups[0];
				lups.RemoveAt(0);
				// The position is random within the default room size, whichever room the pickup
				// lands in.
				lup.SetPosition(new Vector2(rand.Next(Room.DefaultWidth), rand.Next(Room.DefaultHeight)));

				// Starting rx, ry at the boss room forces at least one draw. The loop redraws
				// until the cell is neither the start nor the boss room, and several pickups may
				// share a room.
				int rx = path.To.X;
				int ry = path.To.Y;
				while ((rx == path.To.X && ry == path.To.Y) || (rx == path.From.X && ry == path.From.Y)) { // Ensure powerups do not spawn in start or end zones
					rx = rand.Next(rooms.GetLength(0));
					ry = rand.Next(rooms.GetLength(1));
				}

				rooms[rx, ry].Entities.Add(lup.ID, lup);
			}
		}

		/// <summary>
		/// Plays the death sound for any hooked mobile. An EndBoss death starts the win sequence: a
		/// 1 s bounce that Update chains into a 7 s hold and a 3 s fade.
		/// </summary>
		private void mob_OnDeath(Mobile mobile) {
			death.Play();
			if(mobile is EndBoss)
				winBounceTimeOut = new TimeOut(lastTime, TimeSpan.FromSeconds(1), new BounceEase(3, 9));
		}

		private void mob_OnDamage(Mobile mobile, float damage) {
			//Checking > 0 Because every mobile will eventually call it with an argument of 0
			if (damage > 0)
				hit.Play();
			else
				fizzle.Play();
		}

		/// <summary>
		/// Each binding passes its InputTypes value as eventType, so one handler can serve several
		/// keys; Move, SwitchMode and SetMode switch on it. The Special keys get three handlers:
		/// Pressed turns the special on, Release turns it off, and Start keeps it on or refires.
		/// </summary>
		public override void BindKeys() {
			base.BindKeys();

			inputHandler.Bind(Options.GetBindings(InputTypes.MoveUp), 0, InputEvents.Start, Move, eventType: InputTypes.MoveUp);
			inputHandler.Bind(Options.GetBindings(InputTypes.MoveLeft), 0, InputEvents.Start, Move, eventType: InputTypes.MoveLeft);
			inputHandler.Bind(Options.GetBindings(InputTypes.MoveDown), 0, InputEvents.Start, Move, eventType: InputTypes.MoveDown);
			inputHandler.Bind(Options.GetBindings(InputTypes.MoveRight), 0, InputEvents.Start, Move, eventType: InputTypes.MoveRight);

			inputHandler.Bind(Options.GetBindings(InputTypes.ModeDown), 0, InputEvents.Pressed, SwitchMode, eventType: InputTypes.ModeDown);
			inputHandler.Bind(Options.GetBindings(InputTypes.ModeUp), 0, InputEvents.Pressed, SwitchMode, eventType: InputTypes.ModeUp);

			inputHandler.Bind(Options.GetBindings(InputTypes.RedMode), 0, InputEvents.Pressed, SetMode, eventType: InputTypes.RedMode);
			inputHandler.Bind(Options.GetBindings(InputTypes.GreenMode), 0, InputEvents.Pressed, SetMode, eventType: InputTypes.GreenMode);
			inputHandler.Bind(Options.GetBindings(InputTypes.BlueMode), 0, InputEvents.Pressed, SetMode, eventType: InputTypes.BlueMode);

			inputHandler.Bind(Options.GetBindings(InputTypes.Attack), 0, InputEvents.Start, Attack, eventType: InputTypes.Attack);

			inputHandler.Bind(Options.GetBindings(InputTypes.Special), 0, InputEvents.Pressed, SpecialOn, eventType: InputTypes.Special);
			inputHandler.Bind(Options.GetBindings(InputTypes.Special), 0, InputEvents.Release, SpecialOff, eventType: InputTypes.Special);
			inputHandler.Bind(Options.GetBindings(InputTypes.Special), 0, InputEvents.Start, SpecialHold, eventType: InputTypes.Special);

			inputHandler.Bind(Microsoft.Xna.Framework.Input.Keys.Escape, 0, KeyboardEvent.Pressed, Cancel);
		}

		/// <summary>
		/// Loads every texture and sound and publishes many of them through static fields on the
		/// entity classes, so entities created later share them. Start reads several of these, so
		/// this must run first.
		/// </summary>
		public override void LoadContent(TimeSpan totalGameTime) {
			GUI.Clear(false);

			deadPixel = new SourceTexture[4];
			deadPixel[0] = new SourceTexture(Content.Load<Texture2D>("deadpixel"));
			deadPixel[1] = new SourceTexture(Content.Load<Texture2D>("deadpixel_cr_s"));
			deadPixel[2] = new SourceTexture(Content.Load<Texture2D>("deadpixel_cr_m"));
			deadPixel[3] = new SourceTexture(Content.Load<Texture2D>("deadpixel_cr_l"));

			pixel = new SourceTexture[4];
			pixel[0] = new SourceTexture(Content.Load<Texture2D>("pixel"));
			pixel[1] = new SourceTexture(Content.Load<Texture2D>("pixel_cr_s"));
			pixel[2] = new SourceTexture(Content.Load<Texture2D>("pixel_cr_m"));
			pixel[3] = new SourceTexture(Content.Load<Texture2D>("pixel_cr_l"));
			bullet = new SourceTexture(Content.Load<Texture2D>("bullet"));
			bigArrow = new SourceTexture(Content.Load<Texture2D>("bigarrow"));
			evilBullet = new SourceTexture(Content.Load<Texture2D>("evilbullet"));
			circuitry = new SourceTexture(Content.Load<Texture2D>("sidecircuit"));
			circuitGlow = new SourceTexture(Content.Load<Texture2D>("circuitglow"));
			life = new SourceTexture(Content.Load<Texture2D>("life"));
			energy = new SourceTexture(Content.Load<Texture2D>("energy"));

			hitPoint = new SourceTexture(Content.Load<Texture2D>("hitpoint"));

			faceEyes = new SourceTexture(Content.Load<Texture2D>("pixel_eyes"));
			faceOhFace = new SourceTexture(Content.Load<Texture2D>("pixel_ohface"));
			faceSadFace = new SourceTexture(Content.Load<Texture2D>("pixel_sadface"));
			faceHappyFace = new SourceTexture(Content.Load<Texture2D>("pixel_happyface"));
			faceFlatFace = new SourceTexture(Content.Load<Texture2D>("pixel_flatface"));

			redBar = new SourceTexture(Content.Load<Texture2D>("redbar"));
			greenBar = new SourceTexture(Content.Load<Texture2D>("greenbar"));
			blueBar = new SourceTexture(Content.Load<Texture2D>("bluebar"));

			shieldBubble = new SourceTexture(Content.Load<Texture2D>("shieldbubble"));

			rgbSplosion = new SourceTexture(Content.Load<Texture2D>("rgbsplosion"));

			flare = new SourceTexture(Content.Load<Texture2D>("flare"));

			equipment = new SourceTexture(Content.Load<Texture2D>("equipment"));
			inventory = new SourceTexture(Content.Load<Texture2D>("inventory"));
			gear = new SourceTexture(Content.Load<Texture2D>("gear"));

			pupThreeWay = new SourceTexture(Content.Load<Texture2D>("pup_3way"));
			eqThreeWay = new SourceTexture(Content.Load<Texture2D>("eq_3way"));
			pupDefense = new SourceTexture(Content.Load<Texture2D>("pup_def"));
			eqDefense = new SourceTexture(Content.Load<Texture2D>("eq_def"));
			pupHoming = new SourceTexture(Content.Load<Texture2D>("pup_hom"));
			eqHoming = new SourceTexture(Content.Load<Texture2D>("eq_hom"));
			pupRate = new SourceTexture(Content.Load<Texture2D>("pup_rat"));
			eqRate = new SourceTexture(Content.Load<Texture2D>("eq_rat"));
			pupSpeed = new SourceTexture(Content.Load<Texture2D>("pup_spd"));
			eqSpeed = new SourceTexture(Content.Load<Texture2D>("eq_spd"));
			pupGreen = new SourceTexture(Content.Load<Texture2D>("pup_gpow"));
			eqGreen = new SourceTexture(Content.Load<Texture2D>("eq_gpow"));
			pupRed = new SourceTexture(Content.Load<Texture2D>("pup_rpow"));
			eqRed = new SourceTexture(Content.Load<Texture2D>("eq_rpow"));
			pupBlue = new SourceTexture(Content.Load<Texture2D>("pup_bpow"));
			eqBlue = new SourceTexture(Content.Load<Texture2D>("eq_bpow"));

			youWin = new SourceTexture(Content.Load<Texture2D>("youwin"));

			Player.Textures = pixel;
			DeadPixel.Textures = deadPixel;
			Bullet.Texture = bullet;
			EvilBullet.Texture = evilBullet;
			Explosion.Texture = rgbSplosion;
			PowerUp.Texture = flare;
			Gear.Texture = gear;
			HPUp.Texture = hitPoint;
			GearThreeWay.Texture = pupThreeWay;
			GearThreeWay.EquipmentTexture = eqThreeWay;
			GearDefense.Texture = pupDefense;
			GearDefense.EquipmentTexture = eqDefense;
			GearSpeed.Texture = pupSpeed;
			GearSpeed.EquipmentTexture = eqSpeed;
			GearRate.Texture = pupRate;
			GearRate.EquipmentTexture = eqRate;
			GearDamage.Texture = pupHoming;
			GearDamage.EquipmentTexture = eqHoming;
			GearGreen.Texture = pupGreen;
			GearGreen.EquipmentTexture = eqGreen;
			GearRed.Texture = pupRed;
			GearRed.EquipmentTexture = eqRed;
			GearBlue.Texture = pupBlue;
			GearBlue.EquipmentTexture = eqBlue;

			post = new Effect2D(Content.LoadEffect("post"));
			tint = new Effect2D(Content.LoadEffect("tint"));

			fill = new Texture2D(GraphicsDevice, 1, 1);
			fill.SetData(new Color[] { Color.White });

			hit = new PCSound(new Sound(Content.Load<SoundEffect>("hit"), 1), SoundType.Sfx);
			death = new PCSound(new Sound(Content.Load<SoundEffect>("death"), .5f), SoundType.Sfx);
			pew = new PCSound(new Sound(Content.Load<SoundEffect>("pew"), .25f), SoundType.Sfx);
			specialOn = new PCSound(new Sound(Content.Load<SoundEffect>("specialon")), SoundType.Sfx);
			specialOff = new PCSound(new Sound(Content.Load<SoundEffect>("specialoff")), SoundType.Sfx);
			pickup = new PCSound(new Sound(Content.Load<SoundEffect>("pickup"), .5f, true), SoundType.Sfx);
			fizzle = new PCSound(new Sound(Content.Load<SoundEffect>("fizzle"), .1f), SoundType.Sfx);

			PowerUp.Sound = pickup;

			//Music sound should be loaded up there with the other sounds, hardcoding it here to make refactoring easier
			quirky = new PCSound(Content.LoadSound("quirky"), SoundType.Music);

			ingameMenuTexture = Content.LoadTexture("ingamemenu");
			// Both menus are centred on the screen; Cancel and the click handlers below switch
			// their visibility.
			GUI.Add(mainMenu = new IngameMenu(ingameMenuTexture, GUI.DefaultFont,
				new PCSound(Content.LoadSound("select"), SoundType.Sfx), new PCSound(Content.LoadSound("click"), SoundType.Sfx)));

			mainMenu.Continue.OnClick += Continue_OnClick;
			mainMenu.Options.OnClick += Options_OnClick;
			mainMenu.ExitToTitle.OnClick += ExitToTitle_OnClick;
			mainMenu.Quit.OnClick += Quit_OnClick;
			mainMenu.SetPosition((Engine.ScreenWidth - mainMenu.Width) / 2, (Engine.ScreenHeight - mainMenu.Height) / 2);

			GUI.Add(Options.Menu);
			Options.Menu.SetPosition((Engine.ScreenWidth - Options.Menu.Width) / 2, (Engine.ScreenHeight - Options.Menu.Height) / 2);
		}

		/// <summary>
		/// Escape cycles through three states. Outside the menus it opens the main menu and pauses.
		/// With the main menu open it closes it and unpauses, though a zone in progress keeps the
		/// game paused. With Options open it returns to the main menu, saving the options and
		/// rebinding keys so that changed bindings take effect.
		/// </summary>
		private void Cancel(TimeSpan totalGameTime, InputCombination input, Object info, Enum eventType) {
			if (!inMenus) {
				mainMenu.SetVisible(true);
				inMenus = true;
				Pause();
			}
			else {
				if (mainMenu.Visible) {
					mainMenu.SetVisible(false);
					inMenus = false;
					Unpause();
				}
				else if (Options.Menu.Visible) {
					Options.Menu.SetVisible(false);
					mainMenu.SetVisible(true);
					Options.Save();
					RebindKeys();
				}
			}
		}

		private void Quit_OnClick(Widget source) {
			manager.Quit();
		}

		private void ExitToTitle_OnClick(Widget source) {
			manager.SwitchMode(new TitleScreen(manager));
		}

		private void Options_OnClick(Widget source) {
			Options.Load();
			Options.Menu.SetVisible(true);
			mainMenu.SetVisible(false);
		}

		/// <summary>
		/// Reuses Cancel with placeholder arguments. The main menu is the visible one when Continue
		/// is clicked, so this closes it and resumes play.
		/// </summary>
		private void Continue_OnClick(Widget source) {
			Cancel(TimeSpan.Zero, new InputCombination(), null, null);
		}

		public override void UnloadContent() {
			Audio.StopMusic();
		}

		/// <summary>
		/// Builds a fresh player and a random level on every start. The player is centred in the
		/// default room, and the 36 palette colours come from 108 random bytes, three per colour,
		/// so each run seeds LoadLevel differently.
		/// </summary>
		public override void Start(TimeSpan totalGameTime) {
			base.Start(totalGameTime);
			this.inMenus = false;
			lastTime = totalGameTime;
			flashTime = totalGameTime;
			player = new Player(null, pos:Vector2.Zero, maxSpeed:250);
			player.SetPosition(new Vector2((Room.DefaultWidth - player.Width) / 2, (Room.DefaultHeight - player.Height) / 2));
			player.OnOutOfBounds += TryZone;
			player.OnDamage += mob_OnDamage;
			player.OnDeath += mob_OnDeath;
			player.SwitchMode(PlayerMode.Blue);
			player.SpecialOnSound = specialOn;
			player.SpecialOffSound = specialOff;
			Engine.Player = player;

			player.Eyes = faceEyes;
			player.OhFace = faceOhFace;
			player.HappyFace = faceHappyFace;
			player.SadFace = faceSadFace;
			player.FlatFace = faceFlatFace;

			var rand = new Random();
			var pal = new Color[36];
			var bytes = new byte[pal.Length * 3];
			rand.NextBytes(bytes);
			for (int i = 0; i < 36; i++) {
				pal[i] = new Color(bytes[i * 3], bytes[i * 3 + 1], bytes[i * 3 + 2]);
			}

			LoadLevel(pal);
			// The player enters the start cell's entity table directly, not through the command
			// queue.
			room = rooms[path.From.X, path.From.Y];
			Entities[player.ID] = player;

			PlayMusic();
		}

		/// <summary>
		/// Adding or removing only queues a command that ProcessEntityCommands applies later. This
		/// way the dictionary is not changed while UpdateLogic and CheckCollisions are looping over
		/// it.
		/// </summary>
		private void AddEntity(Entity ent) {
			entityCommands.Add(new EntityCommand(ent, false));
		}

		private void DelEntity(Entity ent) {
			entityCommands.Add(new EntityCommand(ent, true));
		}

		/// <summary>
		/// Removing any flash of the same colour first restarts that flash at age zero instead of
		/// stacking a second overlay of it.
		/// </summary>
		private void FlashScreen(Color color) {
			for (int i = flashColors.Count - 1; i >= 0; i--) {
				Color c = flashColors[i].Value;
				if (color == c)
					flashColors.RemoveAt(i);
			}
			flashColors.Add(new KeyValuePair<TimeSpan, Color>(TimeSpan.Zero, color));
		}

		#region Keybinds
		/// <summary>
		/// Only adds a unit direction to playerHeading. UpdateLogic zeroes it before firing
		/// keyboard events and normalizes it afterwards, so Up plus Right becomes (0.707, -0.707)
		/// and opposite keys cancel to zero.
		/// </summary>
		private void Move(TimeSpan totalGameTime, InputCombination input, Object info, Enum eventType) {
			if (paused)
				return;

			if (player.Stunned)
				return;

			switch ((InputTypes)eventType) {
				case InputTypes.MoveUp:
					playerHeading += new Vector2(0, -1);
					break;

				case InputTypes.MoveDown:
					playerHeading += new Vector2(0, 1);
					break;

				case InputTypes.MoveLeft:
					playerHeading += new Vector2(-1, 0);
					break;

				case InputTypes.MoveRight:
					playerHeading += new Vector2(1, 0);
					break;
			}
		}

		/// <summary>
		/// Entities holds only the current room, so the Contains check fails while the player is
		/// between rooms or has been removed. The shot aims at the mouse position, and the sound
		/// plays only when Fire reports a shot.
		/// </summary>
		private void Attack(TimeSpan totalGameTime, InputCombination input, Object info, Enum eventType) {
			if (paused)
				return;

			if (Entities.Values.Contains(player)) { //Player alive
				if (player.Fire(new Vector2(inputHandler.MouseInfo.X, inputHandler.MouseInfo.Y), totalGameTime))
					pew.Play();
			}
		}

		private void SpecialOn(TimeSpan totalGameTime, InputCombination input, Object info, Enum eventType) {
			if (paused)
				return;

			if (Entities.Values.Contains(player)) { //Player alive
				player.SpecialOn();
				if (player.Mode == PlayerMode.Red) //Do attack anyway if full-power red mode
					Attack(totalGameTime, input, info, eventType);
			}
		}

		/// <summary>
		/// Runs while the key is held. It turns the special back on whenever it is off and the
		/// current mode still has power above zero. In red mode it calls Attack on every call and
		/// leaves it to Fire whether a shot goes out.
		/// </summary>
		private void SpecialHold(TimeSpan totalGameTime, InputCombination input, Object info, Enum eventType) {
			if (paused)
				return;

			if (Entities.Values.Contains(player)) { //Player alive
				if (!player.Special)
					if ((player.Mode == PlayerMode.Red && player.RedPower > 0) || (player.Mode == PlayerMode.Green && player.GreenPower > 0) || (player.Mode == PlayerMode.Blue && player.BluePower > 0))
						player.SpecialOn();
				if (player.Mode == PlayerMode.Red) //Do attack anyway if full-power red mode
					Attack(totalGameTime, input, info, eventType);
			}
		}

		/// <summary>
		/// The flag is set first and cleared only when SpecialOff runs here. A release while paused
		/// or between rooms is therefore applied by Update once play resumes.
		/// </summary>
		private void SpecialOff(TimeSpan totalGameTime, InputCombination input, Object info, Enum eventType) {
			turnOffSpecial = true; // Do this away from the actual game update so update order doesn't matter
			if (paused)
				return;

			if (Entities.Values.Contains(player)) { //Player alive
				player.SpecialOff();
				turnOffSpecial = false;
			}
		}

		/// <summary>
		/// The music is looped; UnloadContent calls Audio.StopMusic when the mode is left.
		/// </summary>
		private void PlayMusic() {
			quirkyInstance = Audio.Play(quirky.SoundEffect, SoundType.Music);
			quirkyInstance.IsLooped = true;
			quirkyInstance.Play();
		}

		private void SetMode(TimeSpan totalGameTime, InputCombination input, Object info, Enum eventType) {
			switch ((InputTypes)eventType) {
				case InputTypes.RedMode:
					player.SwitchMode(PlayerMode.Red);
					break;
				case InputTypes.GreenMode:
					player.SwitchMode(PlayerMode.Green);
					break;
				case InputTypes.BlueMode:
					player.SwitchMode(PlayerMode.Blue);
					break;
			}
		}

		private void SwitchMode(TimeSpan totalGameTime, InputCombination input, Object info, Enum eventType) {
			if (paused)
				return;

			InputTypes e = (InputTypes)eventType;
			int mode = 0; //PlayerMode.Red
			switch (e) {
				case InputTypes.ModeUp:
					mode = (int)player.Mode + 1; //Red -> Blue, Blue -> Green, Green -> Red
					break;

				case InputTypes.ModeDown:
					mode = (int)player.Mode - 1; //Red -> Green, Blue -> Red, Green -> Blue
					break;
			}

			// Wraps the mode into 0 to 2: from mode 2, ModeUp gives 3, which wraps to 0; from 0,
			// ModeDown gives -1, which wraps to 2.
			if (mode < 0)
				mode = 2;
			else if (mode > 2)
				mode = 0;

			player.SwitchMode((PlayerMode)mode);
		}
		#endregion

		/// <summary>
		/// Called when the player leaves the room bounds, and does nothing while enemies remain.
		/// Edges are tested in the order left, up, right, down, and the first one that has a grid
		/// connection that way is used. Crossing an edge without a connection starts no zone here.
		/// </summary>
		private void TryZone(Entity entity, Vector2 position) {
			GridCell cell = path.Grid[room.X, room.Y];

			if (room.Enemies.Count > 0)
				return;

			if (position.X < 0 && cell.Connections.Contains(CellConnection.Left))
				Zone(CellConnection.Left);

			else if (position.Y < 0 && cell.Connections.Contains(CellConnection.Up))
				Zone(CellConnection.Up);

			else if (position.X + entity.Width > room.Width && cell.Connections.Contains(CellConnection.Right))
				Zone(CellConnection.Right);

			else if (position.Y + entity.Height > room.Height && cell.Connections.Contains(CellConnection.Down))
				Zone(CellConnection.Down);
		}

		/// <summary>
		/// Starts a transition. The target is the neighbouring cell in dir, the game pauses, and
		/// zoneSwitch times a one-second eased slide starting at lastTime. The player goes into the
		/// next room's table at once, and its removal from this room goes through Engine.DelEntity.
		/// Draw completes the switch.
		/// </summary>
		private void Zone(CellConnection dir) {
			int X = room.X;
			int Y = room.Y;

			switch (dir) {
				case CellConnection.Right:
					X = room.X + 1;
					break;
				case CellConnection.Left:
					X = room.X - 1;
					break;
				case CellConnection.Down:
					Y = room.Y + 1;
					break;
				case CellConnection.Up:
					Y = room.Y - 1;
					break;
			}

			zoning = true;
			Pause();
			nextRoom = rooms[X, Y];
			zonePos = player.GetPosition();
			zoneSwitch = new TimeOut(lastTime, TimeSpan.FromSeconds(1), new QuadraticEase());

			Engine.DelEntity(player);
			nextRoom.Entities.Add(player.ID, player);

			// Bullets left in the old room are removed; ToArray snapshots the values so the loop
			// does not iterate the live dictionary.
			foreach (var ent in room.Entities.Values.ToArray()) {
				if (ent is Bullet)
					Engine.DelEntity(ent);
			}
		}

		private void Pause() {
			this.paused = true;
		}

		/// <summary>
		/// Both zoning and inMenus must be clear. Closing the menu during a transition leaves the
		/// game paused until Draw finishes the zone and calls this again.
		/// </summary>
		private void Unpause() {
			if (!(zoning || inMenus))
				paused = false;
		}

		// Win Timeouts
		TimeOut winBounceTimeOut;
		/// <summary>
		/// The win timers run in sequence, bounce then wait then fade; Update starts each from the
		/// end of the one before.
		/// </summary>
		TimeOut winWaitTimeOut;
		TimeOut winFadeTimeOut;

		/// <summary>
		/// The win timers advance on every call, paused or not, so the banner keeps animating while
		/// the game is paused.
		/// </summary>
		public override void Update(TimeSpan totalGameTime) {
			if (winWaitTimeOut != null)
				winWaitTimeOut.SetTime(totalGameTime);
			if (winFadeTimeOut != null)
				winFadeTimeOut.SetTime(totalGameTime);
			if (winBounceTimeOut != null)
				winBounceTimeOut.SetTime(totalGameTime);

			if (winBounceTimeOut != null && winBounceTimeOut.Progress == 1) {
				winBounceTimeOut = null;
				winWaitTimeOut = new TimeOut(totalGameTime, TimeSpan.FromSeconds(7));
			}

			if (winWaitTimeOut != null && winWaitTimeOut.Progress == 1) {
				winWaitTimeOut = null;
				winFadeTimeOut = new TimeOut(totalGameTime, TimeSpan.FromSeconds(3), new CircleEase(EaseMode.InOut));
			}
			if (winFadeTimeOut != null && winFadeTimeOut.Progress == 1)
				winFadeTimeOut = null;

			if (!paused) {
				if (turnOffSpecial) {
					if (player != null)
						player.SpecialOff();
					turnOffSpecial = false;
				}

				// Frame time is capped at 0.25 s, so a stall runs at most 16 steps: 250 ms / 15 ms
				// gives 16, with 10 ms left in the accumulator.
				TimeSpan deltaTime = totalGameTime - lastTime;
				if (deltaTime.TotalSeconds > 0.25)
					deltaTime = TimeSpan.FromSeconds(0.25);
				lastTime = totalGameTime;

				accumulator += deltaTime;

				// Queued commands are applied before each step, so every step sees the entity set
				// that the previous step left.
				while (accumulator >= timeStep) {
					ProcessEntityCommands();
					UpdateLogic(totalGameTime);
					accumulator -= timeStep;
				}

				// Fraction of a step not yet simulated, from 0 up to but not reaching 1; 10 ms
				// left over gives 10 / 15 ≈ 0.67 for smoothing the draw positions.
				Interpolate((float)(accumulator.TotalSeconds / timeStep.TotalSeconds));

				lookAt = new Vector2(inputHandler.MouseInfo.X, inputHandler.MouseInfo.Y);
			}
			else {
				// While paused the simulation stops, but queued commands, the GUI and raw input
				// still run, so Escape and menu clicks work. lastTime tracks real time, so
				// resuming does not feed the paused duration into the accumulator.
				ProcessEntityCommands();
				GUI.Update(totalGameTime);
				this.inputHandler.Keyboard.HandleEvents(totalGameTime, 0, manager.IsActive);
				this.inputHandler.Mouse.HandleEvents(totalGameTime, 0, manager.IsActive);

				lastTime = totalGameTime;
			}
		}

		/// <summary>
		/// Applies the commands in queue order to whichever room is current now. An add overwrites
		/// any entity with the same ID. A remove also drops the ID from that room's enemy table,
		/// which TryZone and DrawRoom test to see whether the room is cleared.
		/// </summary>
		private void ProcessEntityCommands() {
			for (int i = 0; i < entityCommands.Count; i++) {
				var comm = entityCommands[i];
				if (comm.Removed) {
					Entities.Remove(comm.Entity.ID);
					room.Enemies.Remove(comm.Entity.ID);
				}
				else {
					Entities[comm.Entity.ID] = comm.Entity;
				}
			}
			entityCommands.Clear();
		}

		/// <summary>
		/// One fixed step. Keyboard events fire inside HandleEvents and build playerHeading, so the
		/// reset before and the normalize after must bracket that call; mouse events are handled
		/// after the player has moved.
		/// </summary>
		private void UpdateLogic(TimeSpan totalGameTime) {
			playerHeading = Vector2.Zero;
			inputHandler.Keyboard.HandleEvents(totalGameTime, 0, manager.IsActive);
			if (playerHeading.Length() > 0)
				playerHeading.Normalize();
			player.MoveTowards(playerHeading, true);
			inputHandler.Mouse.HandleEvents(totalGameTime, 0, manager.IsActive);

			// Green special thirds entity update delta, but not player's
			TimeSpan dt = timeStep;
			// 5 ms instead of 15 ms: 150,000 ticks / 3 = 50,000.
			if (player.Special && player.Mode == PlayerMode.Green) dt = TimeSpan.FromTicks(dt.Ticks / 3); // TotalMilliseconds isn't a cheap call.

			// The player and its own bullets keep the full step, so only the rest of the room
			// slows down. AI runs for every entity first, then collisions, then the movement
			// steps.
			foreach (Entity ent in Entities.Values) {
				if (ent == player || (ent is Bullet && (ent as Bullet).Owner == player))
					ent.UpdateAI(timeStep);
				else
					ent.UpdateAI(dt);
			}
			CheckCollisions();
			foreach (Entity ent in Entities.Values) {
				if (ent == player || (ent is Bullet && (ent as Bullet).Owner == player))
					ent.Step(timeStep);
				else
					ent.Step(dt);
			}
		}

		/// <summary>
		/// Tests every ordered pair, each entity with itself included, so 10 entities make 100
		/// calls and every pair is seen from both sides.
		/// </summary>
		private void CheckCollisions() {
			foreach (Entity ent in Entities.Values) {
				foreach (Entity ent2 in Entities.Values) {
					ent.CheckCollision(ent2);
				}
			}
		}

		private void Interpolate(float alpha) {
			foreach (Entity ent in Entities.Values) {
				ent.Interpolate(alpha);
			}
		}

		/// <summary>
		/// The green special advances actualGameTime by a third of the real frame time, e.g. a 30
		/// ms frame adds 10 ms.
		/// </summary>
		public override void Draw(TimeSpan totalGameTime) {
			if (player.Special && player.Mode == PlayerMode.Green) actualGameTime += TimeSpan.FromTicks((totalGameTime - actualGameLastTime).Ticks / 3); // TotalMilliseconds isn't a cheap call.
			else actualGameTime += TimeSpan.FromTicks((totalGameTime - actualGameLastTime).Ticks);
			actualGameLastTime = totalGameTime;

			post.Parameters["Time"].SetValue((float)actualGameTime.TotalSeconds);

			Vector2 roomOffset = Vector2.Zero;
			Vector2 nextRoomOffset = Vector2.Zero;

			Color clearColor = room.Color;

			// During a zone transition the clear colour blends from the old room's colour to the
			// new one as zoneSwitch progresses.
			if (nextRoom != null) {
				zoneSwitch.SetTime(totalGameTime);
				clearColor = room.Color.Mix(nextRoom.Color, zoneSwitch.Progress);
				// Finishing a transition puts the player one pixel inside the edge it enters
				// through: X = 1 when moving right, or nextRoom.Width - player.Width - 1 when
				// moving left. The room swap, the zoning flag and Unpause all happen here, in
				// Draw.
				if (zoneSwitch.Progress >= 1) {
					Vector2 newPos = player.GetPosition();
					if (room.X < nextRoom.X) {
						newPos.X = 1;
					}
					else if (room.X > nextRoom.X) {
						newPos.X = nextRoom.Width - player.Width - 1;
					}
					if (room.Y < nextRoom.Y) {
						newPos.Y = 1;
					}
					else if (room.Y > nextRoom.Y) {
						newPos.Y = nextRoom.Height - player.Height - 1;
					}

					player.SetPosition(newPos);
					room = nextRoom;
					nextRoom = null;

					zoning = false;
					Unpause();
				}
				else {
					// Otherwise both rooms slide together. Moving right with Modifier 0.25, the
					// old room sits at -0.25 × ScreenWidth and the new one at 0.75 × ScreenWidth,
					// so their edges meet.
					if (room.X < nextRoom.X) {
						roomOffset.X -= zoneSwitch.Modifier * Engine.ScreenWidth;
						nextRoomOffset.X = (1 - zoneSwitch.Modifier) * Engine.ScreenWidth;
					}
					else if (room.X > nextRoom.X) {
						roomOffset.X += zoneSwitch.Modifier * Engine.ScreenWidth;
						nextRoomOffset.X = (1 - zoneSwitch.Modifier) * -Engine.ScreenWidth;
					}
					if (room.Y < nextRoom.Y) {
						roomOffset.Y -= zoneSwitch.Modifier * Engine.ScreenHeight;
						nextRoomOffset.Y = (1 - zoneSwitch.Modifier) * Engine.ScreenHeight;
					}
					else if (room.Y > nextRoom.Y) {
						roomOffset.Y += zoneSwitch.Modifier * Engine.ScreenHeight;
						nextRoomOffset.Y = (1 - zoneSwitch.Modifier) * -Engine.ScreenHeight;
					}

					// The next room is drawn to its own target. DrawRoom skips entities while
					// nextRoom is set, so only the backgrounds and exit arrows slide.
					GraphicsDevice.SetRenderTarget(nextScreen);

					DrawRoom(nextRoom, actualGameTime);

					GraphicsDevice.RestoreDefaultTarget();
				}
			}

			GraphicsDevice.SetRenderTarget(screen);
			DrawRoom(room, actualGameTime);
			GraphicsDevice.RestoreDefaultTarget();

			GraphicsDevice.Viewport = manager.Viewport;
			Vector2 effectOffset = Vector2.Zero;
			// Screen shake shifts both room images opposite to the shake vector, scaled by 3.
			if (player.Shake != null) {
				effectOffset = -player.Shake.Vector * 3;
			}
			if (!IsFullscreen)
				GraphicsDevice.Clear(clearColor);
			else
				GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

			// The post effect is used only when the manager's TVEffect option is on. Both room
			// images are tinted 10% toward their room colour.
			Effect eff = post;
			if (!((Manager)manager).TVEffect)
				eff = null;

			spriteBatch.Begin(SpriteSortMode.Immediate, effect: eff);

			spriteBatch.Draw(screen, roomOffset + effectOffset, Microsoft.Xna.Framework.Color.White.Mix(room.Color, .1f));
			if(nextRoom != null)
				spriteBatch.Draw(nextScreen, nextRoomOffset + effectOffset, Microsoft.Xna.Framework.Color.White.Mix(nextRoom.Color, .1f));

			spriteBatch.End();

			// The minimap and HUD are hidden during transitions. The map is 131 px wide because
			// six cells of 16 px plus 5 px padding, and one more padding, make 6 × 21 + 5 = 131.
			// The HUD starts 32 px below that width, at y = 163.
			if (nextRoom == null) {
				int mapsize = 131;
				DrawMinimap(Room.DefaultWidth + (Engine.ScreenWidth - Room.DefaultWidth - mapsize) / 2, 15, 16, 5, actualGameTime);
				DrawGUI(Room.DefaultWidth, mapsize + 32, Engine.ScreenWidth - Room.DefaultWidth, actualGameTime);
			}
			// Win Screens/Text Drawing
			if (winFadeTimeOut != null || winBounceTimeOut != null || winWaitTimeOut != null) {
				// For the bounce, the banner's y runs from -height at Modifier 0 to the centred
				// position at Modifier 1.
				spriteBatch.Begin(SpriteSortMode.Immediate, null);
				if (winBounceTimeOut != null) // Draw positioned by bouncy timeout
					spriteBatch.Draw(youWin, new Vector2((Engine.ScreenWidth - youWin.Width) / 2, ((Engine.ScreenHeight - youWin.Height) / 2 + youWin.Height) * winBounceTimeOut.Modifier - youWin.Height));
				else if (winWaitTimeOut != null) // Draw at full alpha from wait timeout
					spriteBatch.Draw(youWin, new Vector2((Engine.ScreenWidth - youWin.Width) / 2, (Engine.ScreenHeight - youWin.Height) / 2));
				else // Draw with fade progress
					spriteBatch.Draw(youWin, new Vector2((Engine.ScreenWidth - youWin.Width) / 2, (Engine.ScreenHeight - youWin.Height) / 2), Microsoft.Xna.Framework.Color.White * (1f - winFadeTimeOut.Progress));
				spriteBatch.End();
			}

			GUI.Render();

			spriteBatch.Begin();
			// Each flash starts at 10% opacity and fades linearly to zero over 0.5 s; at age 0.25
			// s it draws at 0.05. Ages grow by the real time since the previous Draw, and entries
			// that reach 0.5 s are removed after drawing.
			var flashTiming = TimeSpan.FromSeconds(.5);
			var flashDelta = totalGameTime - flashTime;
			for (int i = 0; i < flashColors.Count; i++) {
				var col = flashColors[i];
				var time = col.Key + flashDelta;
				spriteBatch.Draw(fill, new Microsoft.Xna.Framework.Rectangle(0, 0, Engine.ScreenWidth, Engine.ScreenHeight), col.Value * (.1f - (float)Math.Min(time.TotalSeconds / flashTiming.TotalSeconds, 1f) * .1f));
				flashColors[i] = new KeyValuePair<TimeSpan, Color>(time, col.Value);
			}
			flashTime = totalGameTime;
			spriteBatch.End();
			for (int i = flashColors.Count - 1; i >= 0; i--) {
				if (flashColors[i].Key >= flashTiming)
					flashColors.RemoveAt(i);
			}

			base.Draw(totalGameTime);
		}

		/// <summary>
		/// Draws one room into the current render target: a background half-mixed with grey, then
		/// side-panel circuitry with a glow in the room colour, and exit arrows once the room is
		/// cleared. After that come the entities, the player's face and shield, and the gear icons.
		/// The parameter shadows the room field, but the entity part tests the field nextRoom, so
		/// only the background and arrows are drawn during a transition.
		/// </summary>
		private void DrawRoom(Room room, TimeSpan totalGameTime) {
			GraphicsDevice.Clear(room.Color.Mix(Microsoft.Xna.Framework.Color.Gray, .5f));

			spriteBatch.Begin();
			spriteBatch.Draw(circuitry, new Vector2(Engine.ScreenWidth - circuitry.Width, 0), Microsoft.Xna.Framework.Color.White);
			spriteBatch.Draw(circuitGlow, new Microsoft.Xna.Framework.Rectangle(Room.DefaultWidth, 0, (Engine.ScreenWidth - Room.DefaultWidth) / 2, Engine.ScreenHeight), room.Color * .25f);
			spriteBatch.End();

			if (room.Enemies.Count == 0) {
				spriteBatch.Begin();
				foreach (var c in path.Grid[room.X, room.Y].Connections) {
					var col = Microsoft.Xna.Framework.Color.White;
					// Arrow opacity pulses between 0.125 and 0.375.
					col *= (float)Math.Sin(totalGameTime.TotalSeconds * 4) / 8 + .25f;
					switch (c) {
						case CellConnection.Right:
							spriteBatch.Draw(bigArrow, new Vector2(room.Width * .95f - bigArrow.Width, (room.Height - bigArrow.Height) / 2), col);
							break;
						case CellConnection.Left:
							spriteBatch.Draw(bigArrow, new Vector2(room.Width * .05f, (room.Height - bigArrow.Height) / 2), null, col, 0, Vector2.Zero, 1, SpriteEffects.FlipHorizontally, 0);
							break;
						case CellConnection.Down:
							// The Down and Up arrows are the same texture rotated ±90° about its
							// centre.
							spriteBatch.Draw(bigArrow, new Vector2((room.Width - bigArrow.Height / 2) / 2, room.Height * .95f - bigArrow.Width / 2), null, col, (float)Math.PI / 2, new Vector2(bigArrow.Width / 2, bigArrow.Height / 2), 1, SpriteEffects.None, 0);
							break;
						case CellConnection.Up:
							spriteBatch.Draw(bigArrow, new Vector2((room.Width - bigArrow.Height / 2) / 2, room.Height * .05f + bigArrow.Width / 2), null, col, -(float)Math.PI / 2, new Vector2(bigArrow.Width / 2, bigArrow.Height / 2), 1, SpriteEffects.None, 0);
							break;
					}
				}
				spriteBatch.End();
			}

			if (nextRoom == null) {
				spriteBatch.Begin(SpriteSortMode.Texture, tint);
				foreach (Entity ent in room.Entities.Values)
					ent.Draw(spriteBatch);
				spriteBatch.End();

				spriteBatch.Begin(SpriteSortMode.Immediate, null);
				if (room.Entities.Values.Contains(player)) { //Player is in room, not in middle of zoning
					if (room.Enemies.Count == 0)
						player.Face = player.HappyFace;
					else
						player.Face = player.FlatFace;
					player.DrawFace(spriteBatch, lookAt, totalGameTime, true, true, !paused);
					// The shield bubble's opacity pulses between 0.3 and 0.5.
					if (player.Special && player.Mode == PlayerMode.Blue) {
						spriteBatch.DrawCentered(CenterOptions.Both, shieldBubble, player.BoundingBox, Microsoft.Xna.Framework.Color.White * (float)((Math.Sin(totalGameTime.TotalSeconds * 5) * .1f + .4f)));
					}
				}
				foreach (Entity ent in room.Entities.Values) {
					if (ent is Gear)
						((Gear)ent).DrawGearType(spriteBatch);
				}
				spriteBatch.End();
			}
		}

		/// <summary>
		/// Stacks the HUD down the side panel from y: the life header, hit point icons, the energy
		/// header and three power bars, then the equipment grid.
		/// </summary>
		private void DrawGUI(int x, int y, int w, TimeSpan totalGameTime) {
			int gutter = 8;

			spriteBatch.Begin();
			spriteBatch.DrawCentered(CenterOptions.Horizontal, life, new Rectangle(x, y, w, 1));
			y += life.Height + gutter;

			float hpDraw = 0;
			int xadd = gutter;
			int yadd = y;
			int add = 30;
			// Each icon fills from the bottom by the share of a hit point it covers. With 2.5 of 4
			// hit points, icons 0 and 1 are full, icon 2 shows its lower half, and icon 3 shows
			// only the dim 30% backdrop. Icons sit 30 px apart and wrap to a new row 32 px down
			// when the next one would pass the panel width.
			for (; hpDraw < player.MaxHitPoints; hpDraw += 1) {
				float dif = Calc.Clamp(player.HitPoints - hpDraw, 0f, 1f);
				int clip = Calc.Floor(dif * hitPoint.Height);
				spriteBatch.Draw(hitPoint, new Vector2(x + xadd, yadd), Color.White * .3f);
				spriteBatch.Draw(hitPoint, new Vector2(x + xadd, yadd + hitPoint.Height - clip), new Rectangle(0, hitPoint.Height - clip, hitPoint.Width, clip), Color.White);

				xadd += add;
				if (xadd + add + gutter >= w) {
					yadd += 32;
					xadd = gutter;
				}
			}

			// Space for exactly two icon rows is reserved, whatever the hit point count.
			y += hitPoint.Texture.Height * 2 + gutter;
			spriteBatch.DrawCentered(CenterOptions.Horizontal, energy, new Rectangle(x, y, w, 1));
			y += energy.Height + gutter;

			// Each bar has a half-white backdrop and is inset by 3 px. The power value scales both
			// the drawn width and the source width, so the texture is cropped to the filled part
			// rather than squeezed.
			int dm = 3;
			spriteBatch.Draw(fill, new Rectangle(x + gutter, y, w - gutter * 2, redBar.Height), Microsoft.Xna.Framework.Color.White * .5f);
			spriteBatch.Draw(redBar, new Rectangle(x + gutter + dm, y + dm, (int)Math.Round((w - (gutter * 2) - (dm * 2)) * player.RedPower), redBar.Height - dm * 2), new Rectangle(0, 0, (int)Math.Round(redBar.Width * player.RedPower), redBar.Height), Microsoft.Xna.Framework.Color.White);
			if(player.Special && player.Mode == PlayerMode.Red) // Glow
				spriteBatch.Draw(fill, new Rectangle(x + gutter + dm, y + dm, (int)Math.Round((w - (gutter * 2) - (dm * 2)) * player.RedPower), redBar.Height - dm * 2), Color.White * (float)((Math.Sin(actualGameTime.TotalSeconds * 8) * .2f + .33f)));
			y += redBar.Height + gutter;

			spriteBatch.Draw(fill, new Rectangle(x + gutter, y, w - gutter * 2, greenBar.Height), Microsoft.Xna.Framework.Color.White * .5f);
			spriteBatch.Draw(greenBar, new Rectangle(x + gutter + dm, y + dm, (int)Math.Round((w - (gutter * 2) - (dm * 2)) * player.GreenPower), greenBar.Height - dm * 2), new Rectangle(0, 0, (int)Math.Round(greenBar.Width * player.GreenPower), greenBar.Height), Microsoft.Xna.Framework.Color.White);
			// The green glow pulses three times as fast as the red and blue ones.
			if(player.Special && player.Mode == PlayerMode.Green) // Glow
				spriteBatch.Draw(fill, new Rectangle(x + gutter + dm, y + dm, (int)Math.Round((w - (gutter * 2) - (dm * 2)) * player.GreenPower), greenBar.Height - dm * 2), Color.White * (float)((Math.Sin(actualGameTime.TotalSeconds * 8 * 3) * .2f + .25)));
			y += greenBar.Height + gutter;

			spriteBatch.Draw(fill, new Rectangle(x + gutter, y, w - gutter * 2, blueBar.Height), Microsoft.Xna.Framework.Color.White * .5f);
			spriteBatch.Draw(blueBar, new Rectangle(x + gutter + dm, y + dm, (int)Math.Round((w - (gutter * 2) - (dm * 2)) * player.BluePower), blueBar.Height - dm * 2), new Rectangle(0, 0, (int)Math.Round(blueBar.Width * player.BluePower), blueBar.Height), Microsoft.Xna.Framework.Color.White);
			if(player.Special && player.Mode == PlayerMode.Blue) // Glow
				spriteBatch.Draw(fill, new Rectangle(x + gutter + dm, y + dm, (int)Math.Round((w - (gutter * 2) - (dm * 2)) * player.BluePower), blueBar.Height - dm * 2), Color.White * (float)((Math.Sin(actualGameTime.TotalSeconds * 8) * .2f + .4f)));
			y += blueBar.Height + gutter;

			y += gutter;
			spriteBatch.DrawCentered(CenterOptions.Horizontal, equipment, new Rectangle(x, y, w, 1));
			y += equipment.Height + gutter;

			// Four 64 px slots per row with five equal gaps: xm = (w - 256) / 5, e.g. 12.8 px for
			// a 320 px panel. After every fourth slot, y moves down by a slot plus the truncated
			// gap and x resets.
			int size = 64;
			float xo = x;
			float xm = (w - size * 4) / 5f;
			for (int i = 0; i < player.Gear.Length; i++) {
				xo += xm;
				spriteBatch.Draw(fill, new Rectangle((int)Math.Round(xo), y, size, size), Microsoft.Xna.Framework.Color.White * .5f);
				Gear gear = player.Gear[i];
				if (gear != null)
					gear.DrawEquipment(spriteBatch, new Vector2((int)Math.Round(xo), y));
				xo += size;
				if (((i + 1) % 4) == 0) {
					y += size + (int)xm;
					xo = x;
				}
			}

			spriteBatch.End();
		}

		/// <summary>
		/// Draws the grid as roomSize squares with padding between them over a half-white backdrop;
		/// rows follow Y and columns follow X. The boss room gets a 2 px red border drawn beneath
		/// its square, and the current room blinks to full white whenever sin(10t) is above 0.5.
		/// Connections are drawn as 1 px black lines.
		/// </summary>
		private void DrawMinimap(int x, int y, int roomSize, int padding, TimeSpan totalGameTime, bool drawConnections = true) {
			spriteBatch.Begin();
			spriteBatch.Draw(fill, new Rectangle(x, y, (rooms.GetLength(0) * (roomSize + padding)) + padding, (rooms.GetLength(1) * (roomSize + padding)) + padding), Microsoft.Xna.Framework.Color.White * .5f);
			for (int row = 0; row < rooms.GetLength(1); row++) {
				for (int col = 0; col < rooms.GetLength(0); col++) {
					int tx = x + padding + col * (roomSize + padding);
					int ty = y + padding + row * (roomSize + padding);
					// Finish room
					if (path.To.X == col && path.To.Y == row) {
						spriteBatch.Draw(fill, new Rectangle(tx - 2, ty - 2, roomSize + 4, roomSize + 4), Microsoft.Xna.Framework.Color.Red);
					}
					// Room
					if (col == room.X && row == room.Y) {
						spriteBatch.Draw(fill, new Rectangle(tx, ty, roomSize, roomSize), rooms[col, row].Color.Mix(Microsoft.Xna.Framework.Color.White, ((float)Math.Sin(totalGameTime.TotalSeconds * 10) > .5f) ? 1 : 0));
					}
					else {
						spriteBatch.Draw(fill, new Rectangle(tx, ty, roomSize, roomSize), rooms[col,row].Color);
					}
				}
			}
			if (drawConnections) {
				for (int row = 0; row < rooms.GetLength(1); row++) {
					for (int col = 0; col < rooms.GetLength(0); col++) {
						int tx = x + padding + col * (roomSize + padding);
						int ty = y + padding + row * (roomSize + padding);

						foreach (var c in path.Grid[col, row].Connections) {
							switch (c) {
								// Draw line from left edge of room
								case CellConnection.Right:
									// Each line starts at the cell centre and is roomSize +
									// padding long, which is exactly the distance to the
									// neighbour's centre: 21 px with the 16 and 5 that Draw
									// passes.
									spriteBatch.Draw(fill, new Rectangle(tx + roomSize / 2, ty + roomSize / 2, roomSize + padding, 1), Microsoft.Xna.Framework.Color.Black);
									break;
								// Draw line from right edge of room
								case CellConnection.Left:
									spriteBatch.Draw(fill, new Rectangle(tx + roomSize / 2 - roomSize - padding, ty + roomSize / 2, roomSize + padding, 1), Microsoft.Xna.Framework.Color.Black);
									break;
								// Draw line from top edge of room
								case CellConnection.Down:
									spriteBatch.Draw(fill, new Rectangle(tx + roomSize / 2, ty + roomSize / 2, 1, roomSize + padding), Microsoft.Xna.Framework.Color.Black);
									break;
								// Draw line from bottom edge of room
								case CellConnection.Up:
									spriteBatch.Draw(fill, new Rectangle(tx + roomSize / 2, ty + roomSize / 2 - roomSize - padding, 1, roomSize + padding), Microsoft.Xna.Framework.Color.Black);
									break;
							}
						}
					}
				}
			}
			spriteBatch.End();
		}
	}
}
