/*
 * Runs the title screen, where a scripted scene of the player and a DeadPixel plays behind the
 * main menu and logo. The scene is a chain of TimeOut phases in timeOuts: a 2 s pause, a bouncing
 * drop, a 3 s confused look, then endless 7 s walks across the screen. Update advances them and
 * starts the next phase when one reaches progress 1; Draw reads their progress to place the
 * actors, then drops finished ones. The actors step on a fixed 15 ms clock with interpolation.
 * Story Mode fades to black before switching to MainGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Indigo.Framework;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.GUI;
using Indigo.Framework.Xna.GUI.Widgets;
using Indigo.Framework.Xna.Input;
using Indigo.Framework.Random;
using Indigo.Framework.Time;
using Indigo.Framework.Easing;
using PixelCrash.Entities;
using PixelCrash.Graphics;
using PixelCrash.GUI;
using PixelCrash.AI;

namespace PixelCrash.GameModes
{
    public class TitleScreen : GameMode
    {
        private SpriteBatch batch;
        private SourceTexture logo;
        private SourceTexture mainMenuTexture;
        private Texture2D fill;
        private Effect2D post;
        private Effect2D tint;
        private RenderTarget2D screen;
        private Player player;
        private DeadPixel enemy;
        /// <summary>
        /// Running tweens. Draw removes finished ones but the phase fields keep pointing at them,
        /// so the code tests Contains to know whether a phase is still active.
        /// </summary>
        private List<TimeOut> timeOuts;
        private TimeOut startPause;
        private TimeOut dropTime;
        private TimeOut afterDropPause;
        private TimeOut walkTime;
        private TimeOut menuDrop;
        private TimeOut enterOptionsTime;
        private TimeOut exitOptionsTime;
        private TimeOut fadeOutTime;
        /// <summary>
        /// Off-screen point the player walks to; a positive X means the current walk heads right.
        /// </summary>
        private Vector2 curTarget;
        private TimeSpan timeStep;
        private TimeSpan lastTime;
        /// <summary>
        /// Time left over after whole fixed steps, always less than timeStep after Update's loop.
        /// </summary>
        private TimeSpan accumulator;
        private Random random;
        private MainMenu mainMenu;
        /// <summary>
        /// Logo scale when an options tween starts, so a tween interrupted halfway continues from
        /// where the logo is.
        /// </summary>
        private float logoScaleStart = 1f;
        private float logoScale = 1f;

        public TitleScreen(GameManager manager)
            : base(manager)
        {
            this.screenshotName = "PixelCrash";
            // A 15 ms fixed step gives about 67 actor steps per second.
            this.timeStep = TimeSpan.FromMilliseconds(15d);
        }
        public override void BindKeys()
        {
            base.BindKeys();
            this.inputHandler.Bind(Keys.Escape, 0, KeyboardEvent.Pressed, Cancel);
        }
        public override void LoadContent(TimeSpan totalGameTime)
        {
            base.LoadContent(totalGameTime);
            // Back-buffer sized, 4x multisampled target that the scene is drawn into when the TV
            // effect is on.
            this.screen = new RenderTarget2D(this.GraphicsDevice, this.GraphicsDevice.PresentationParameters.BackBufferWidth, this.GraphicsDevice.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.Depth24, 4, RenderTargetUsage.PreserveContents);
            this.batch = new SpriteBatch(this.GraphicsDevice);
            this.logo = this.Content.LoadTexture("logo");
            this.mainMenuTexture = this.Content.LoadTexture("mainmenu");
            this.post = this.Content.LoadEffect2D("post");
            this.tint = this.Content.LoadEffect2D("tint");

            var playerTextures = new[] {
                    new SourceTexture(Content.Load<Texture2D>("pixel")),
                    new SourceTexture(Content.Load<Texture2D>("pixel_cr_s")),
                    new SourceTexture(Content.Load<Texture2D>("pixel_cr_m")),
                    new SourceTexture(Content.Load<Texture2D>("pixel_cr_l"))
                };

            var deadTextures = new SourceTexture[] {
                    new SourceTexture(Content.Load<Texture2D>("deadpixel")),
                    new SourceTexture(Content.Load<Texture2D>("deadpixel_cr_s")),
                    new SourceTexture(Content.Load<Texture2D>("deadpixel_cr_m")),
                    new SourceTexture(Content.Load<Texture2D>("deadpixel_cr_l"))
                };

            // Set before the Player and DeadPixel below are constructed.
            Player.Textures = playerTextures;
            DeadPixel.Textures = deadTextures;

            this.player = new Player(null, Vector2.Zero, 250f);
            // Starts outside the screen at (-64, -64) and is only drawn while the player wears the
            // sad face.
            this.enemy = new DeadPixel(null, new Vector2(-64, -64), 250f, 0, 32);
            this.player.Eyes = new SourceTexture(Content.Load<Texture2D>("pixel_eyes"));
            this.player.OhFace = new SourceTexture(Content.Load<Texture2D>("pixel_ohface"));
            this.player.SadFace = new SourceTexture(Content.Load<Texture2D>("pixel_sadface"));
            this.player.HappyFace = new SourceTexture(Content.Load<Texture2D>("pixel_happyface"));
            this.player.FlatFace = new SourceTexture(Content.Load<Texture2D>("pixel_flatface"));
            this.player.Face = this.player.HappyFace;
            this.player.Color = new Color(0.4f, 0.4f, 0.55f);
            // The scene places both actors past the screen edges.
            this.player.BoundsCheck = false;
            this.enemy.BoundsCheck = false;

            // 1x1 white texture stretched over the screen and tinted black for the fade-out.
            this.fill = new Texture2D(this.GraphicsDevice, 1, 1);
            this.fill.SetData(new Color[] { Color.White });
        }
        public override void ResolutionChanged()
        {
            base.ResolutionChanged();
            // The TV-effect target follows the back buffer, which a change to or from fullscreen resizes.
            this.screen.Dispose();
            this.screen = new RenderTarget2D(this.GraphicsDevice, this.GraphicsDevice.PresentationParameters.BackBufferWidth, this.GraphicsDevice.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.Depth24, 4, RenderTargetUsage.PreserveContents);
        }
        public override void UnloadContent()
        {
            base.UnloadContent();
            this.screen.Dispose();
            this.batch.Dispose();
            this.fill.Dispose();
        }
        public override void Start(TimeSpan totalGameTime)
        {
            base.Start(totalGameTime);
            this.GUI.Clear(false);

            this.lastTime = totalGameTime;
            this.timeOuts = new List<TimeOut>();
            // The first phase; everything else in the scene is chained from its completion in
            // Update.
            this.startPause = new TimeOut(totalGameTime, TimeSpan.FromSeconds(2d));
            this.timeOuts.Add(this.startPause);

            // A fixed seed makes the walk modes and faces repeat in the same order every time the
            // screen starts.
            this.random = new MersenneTwister(64);

            // Any key press drops the main menu in through ShowMenu.
            this.inputHandler.AnyKey(ShowMenu);

            this.GUI.Add(this.mainMenu = new MainMenu(this.mainMenuTexture, this.GUI.DefaultFont, new PCSound(this.Content.LoadSound("select"), SoundType.Sfx), new PCSound(this.Content.LoadSound("click"), SoundType.Sfx)));
            this.mainMenu.Quit.OnClick += new ClickEventHandler(Quit_OnClick);
            this.mainMenu.StoryMode.OnClick += new ClickEventHandler(StoryMode_OnClick);
            this.mainMenu.Options.OnClick += new ClickEventHandler(Options_OnClick);
            this.mainMenu.ImportImage.OnClick += new ClickEventHandler(ImportImage_OnClick);
            this.mainMenu.Credits.OnClick += new ClickEventHandler(Credits_OnClick);

            this.GUI.Add(PixelCrash.GUI.Options.Menu);
            // Centred horizontally, with its bottom about 10% of its own height above the screen
            // bottom; a 200-pixel menu sits at ScreenHeight - 220.
            PixelCrash.GUI.Options.Menu.SetPosition((Engine.ScreenWidth - PixelCrash.GUI.Options.Menu.Width) / 2, Engine.ScreenHeight - Calc.Round(PixelCrash.GUI.Options.Menu.Height * 1.1f));
        }

        private void Cancel(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            // In the options menu, Escape goes back to the main menu, reversing the logo tween and
            // saving options. Otherwise it quits once the main menu is more than half faded in.
            if (PixelCrash.GUI.Options.Menu.Visible)
            {
                this.mainMenu.Show();
                PixelCrash.GUI.Options.Menu.Hide();
                this.exitOptionsTime = new TimeOut(totalGameTime, TimeSpan.FromSeconds(.5), new CubicEase());
                this.logoScaleStart = this.logoScale;
                this.timeOuts.Add(this.exitOptionsTime);
                // Dropping the enter tween leaves exitOptionsTime as the only writer of logoScale
                // in Update.
                this.timeOuts.Remove(this.enterOptionsTime);
                PixelCrash.GUI.Options.Save();
            }
            else if (this.mainMenu.Visible && this.mainMenu.Opacity > .5f)
            {
                Quit_OnClick(null);
            }
        }
        
        private void Credits_OnClick(Widget source)
        {
        }

        private void ImportImage_OnClick(Widget source)
        {
        }

        private void OptionChanged(GameOption option)
        {
        }

        private void Options_OnClick(Widget source)
        {
            // Click handlers get no time, so the tween starts at lastTime, which Update sets
            // before running the GUI.
            this.enterOptionsTime = new TimeOut(this.lastTime, TimeSpan.FromSeconds(.5), new CubicEase());
            this.timeOuts.Add(this.enterOptionsTime);
            this.mainMenu.Hide();
            PixelCrash.GUI.Options.Menu.Show();
            this.logoScaleStart = this.logoScale;
            this.timeOuts.Remove(this.exitOptionsTime);
            PixelCrash.GUI.Options.Load();
        }

        private void StoryMode_OnClick(Widget source)
        {
            // While fadeOutTime is in timeOuts, Update stops GUI and input handling, and Draw
            // switches to MainGame once it completes.
            this.fadeOutTime = new TimeOut(this.lastTime, TimeSpan.FromSeconds(.25), new ExponentialEase(4, EaseMode.In));
            this.timeOuts.Add(this.fadeOutTime);
        }

        private void Quit_OnClick(Widget source)
        {
            manager.Quit();
        }

        private void ShowMenu(TimeSpan totalGameTime, ButtonOrKey input)
        {
            // Drives the menu's slide towards y = 326 in Draw.
            this.menuDrop = new TimeOut(totalGameTime, TimeSpan.FromSeconds(.66d), new BackEase(amplitude: .5, mode: EaseMode.In));
            this.timeOuts.Add(this.menuDrop);
            // Loads and plays the select sound on every call.
            new PCSound(this.Content.LoadSound("select"), SoundType.Sfx).Play();
            this.mainMenu.Show();
        }

        public override void Update(TimeSpan totalGameTime)
        {
            base.Update(totalGameTime);

            TimeSpan elapsed = totalGameTime - this.lastTime;
            // Clamping to 0.25 s caps a stall's catch-up at 16 fixed steps (0.25 / 0.015).
            if (elapsed.TotalSeconds > .25)
                elapsed = TimeSpan.FromSeconds(.25);
            this.lastTime = totalGameTime;

            this.accumulator += elapsed;

            // In this fixed-step loop, a 40 ms frame runs two steps and leaves 10 ms in the
            // accumulator.
            while (this.accumulator >= this.timeStep)
            {
                this.player.Step(this.timeStep);
                this.enemy.Step(this.timeStep);
                this.accumulator -= this.timeStep;
            }

            // Blend factor between the last two steps; 10 ms left over gives 10 / 15 ≈ 0.67.
            this.player.Interpolate((float)(this.accumulator.TotalSeconds / this.timeStep.TotalSeconds));
            this.enemy.Interpolate((float)(this.accumulator.TotalSeconds / this.timeStep.TotalSeconds));

            if (!this.timeOuts.Contains(this.fadeOutTime))
            {
                this.GUI.Update(totalGameTime);
                this.inputHandler.Keyboard.HandleEvents(totalGameTime, 0, this.IsActive);
                this.inputHandler.Mouse.HandleEvents(totalGameTime, 0, this.IsActive);
            }

            // Runs after input, so tweens created by this frame's clicks and keys are also set to
            // the current time.
            foreach (TimeOut time in this.timeOuts)
                time.SetTime(totalGameTime);

            // Each phase is created once, guarded by its field being null, when the previous phase
            // reaches progress 1.
            if (this.startPause.Progress == 1 && this.dropTime == null) //pause finished
            {
                this.dropTime = new TimeOut(totalGameTime, TimeSpan.FromSeconds(1.5d), new BounceEase(3, 7, EaseMode.In));
                this.timeOuts.Add(this.dropTime);
            }

            if (this.dropTime != null && this.dropTime.Progress == 1 && this.afterDropPause == null) //drop finished
            {
                this.afterDropPause = new TimeOut(totalGameTime, TimeSpan.FromSeconds(3d));
                this.timeOuts.Add(this.afterDropPause);
                // The first walk goes right, to half a screen past the right edge.
                this.curTarget = new Vector2(Engine.ScreenWidth * 1.5f, this.player.Y);
            }

            if (this.afterDropPause != null && this.afterDropPause.Progress == 1 && this.walkTime == null) //finished looking confused
            {
                this.walkTime = new TimeOut(totalGameTime, TimeSpan.FromSeconds(7d));
                this.timeOuts.Add(this.walkTime);
            }

            // Each finished walk rolls a new mode and face, and the actors re-enter from the edge
            // they just walked off and head back.
            if (this.walkTime != null && this.walkTime.Progress == 1) //change direction and mode and continue walking
            {
                // Rerolls until the mode differs from the current one, choosing among the first
                // three PlayerMode values.
                int mode;
                do
                    mode = this.random.Next(3);
                while (mode == (int)this.player.Mode);
                this.player.SwitchMode((PlayerMode)mode);

                // The sad face also makes the enemy appear and chase in Draw.
                if (this.random.NextDouble() < .5)
                    this.player.Face = this.player.SadFace;
                else
                    this.player.Face = this.player.HappyFace;

                if (this.curTarget.X > 0)
                {
                    this.curTarget.X = -.5f * Engine.ScreenWidth;
                    this.player.SetPosition(new Vector2(Engine.ScreenWidth + this.player.Width, this.player.Y));
                    // The enemy trails 96 pixels behind the player, on the side it is walking away
                    // from.
                    this.enemy.SetPosition(new Vector2(this.player.X + this.player.Width + 96, this.player.Y));
                }
                else
                {
                    this.curTarget.X = 1.5f * Engine.ScreenWidth;
                    this.player.SetPosition(new Vector2(-this.player.Width, this.player.Y));
                    this.enemy.SetPosition(new Vector2(this.player.X - this.enemy.Width - 96, this.player.Y));
                }

                this.walkTime = new TimeOut(totalGameTime, TimeSpan.FromSeconds(7d));
                this.timeOuts.Add(this.walkTime);
            }

            if (this.enterOptionsTime != null && this.timeOuts.Contains(this.enterOptionsTime))
            {
                // Eases from logoScaleStart toward 0.5: Modifier 0 gives logoScaleStart and 1
                // gives 0.5, so from 1 at Modifier 0.5 the scale is 0.75.
                float amount = this.logoScaleStart - 0.5f;
                this.logoScale = (1 - this.enterOptionsTime.Modifier) * amount + 0.5f;
            }

            if (this.exitOptionsTime != null && this.timeOuts.Contains(this.exitOptionsTime))
            {
                // Eases back from logoScaleStart to 1: Modifier 0 keeps the start, 1 gives full
                // size.
                float amount = 1 - this.logoScaleStart;
                this.logoScale = this.exitOptionsTime.Modifier * amount + this.logoScaleStart;
            }
        }
        public override void Draw(TimeSpan totalGameTime)
        {
            this.post.Parameters["Time"].SetValue((float)totalGameTime.TotalSeconds);
            // With the TV effect on, the scene and GUI go to the offscreen target and are copied
            // to the screen through the post shader further down.
            if (((Manager)this.manager).TVEffect)
                this.GraphicsDevice.SetRenderTarget(this.screen);
            // The scene and the GUI are drawn in the game's area, centred on a larger screen.
            this.GraphicsDevice.Viewport = this.manager.Viewport;

            this.GraphicsDevice.Clear(new Color(0, 128, 128));
            this.batch.Begin(SpriteSortMode.Immediate, this.tint);
            
            if (this.timeOuts.Contains(this.dropTime))
            {
                // During the drop the player falls at x = 100 to y = Modifier × 450.
                this.player.SetPosition(new Vector2(100, this.dropTime.Modifier * 450));
            }
            // The player is created at Vector2.Zero; until the drop moves it, nothing here is
            // drawn.
            if (this.player.GetPosition() != Vector2.Zero)
            {
                this.player.Draw(this.batch);
                if (this.player.Face == this.player.SadFace)
                    this.enemy.Draw(this.batch);

                if (this.timeOuts.Contains(this.walkTime))
                {
                    // The enemy chases the same target only while it is drawn with the sad face.
                    this.player.MoveTowards(this.curTarget, false);
                    if (this.player.Face == this.player.SadFace)
                        this.enemy.MoveTowards(this.curTarget, false);
                }

                if (this.timeOuts.Contains(this.afterDropPause))
                {
                    // Face script over the 3 s pause. From 1.2 s to 1.65 s the blinking face
                    // flickers with sin(progress × 50), and until 2.25 s it stays blinking. After
                    // that the face is drawn with game time.
                    if (this.afterDropPause.Progress > 0.4 && this.afterDropPause.Progress < 0.55) //frame one
                    {
                        if (Math.Sin(this.afterDropPause.Progress * 50) > 0)
                            this.player.DrawFace(this.batch, this.curTarget, TimeSpan.Zero, true, blink: true);
                    }
                    else if (this.afterDropPause.Progress >= 0.55 && this.afterDropPause.Progress < 0.75)
                        this.player.DrawFace(this.batch, this.curTarget, TimeSpan.Zero, true, blink: true);
                    else if (this.afterDropPause.Progress >= 0.75)
                        this.player.DrawFace(this.batch, this.curTarget, totalGameTime, true, true, true);

                }
                else if (!this.timeOuts.Contains(this.dropTime))
                {
                    // Outside the pause and the drop, the face is drawn with the same arguments as
                    // the pause's final part.
                    this.player.DrawFace(this.batch, this.curTarget, totalGameTime, true, true, true);
                }
            }

            this.batch.End();

            // The menu's top slides to y = round(326 × Modifier), for example 163 at Modifier 0.5.
            if (this.timeOuts.Contains(this.menuDrop))
                this.mainMenu.SetPosition((Engine.ScreenWidth - this.mainMenu.Width) / 2, Calc.Round(326f * this.menuDrop.Modifier));

            this.GUI.Render();

            if (((Manager)this.manager).TVEffect)
            {
                this.GraphicsDevice.RestoreDefaultTarget();
                this.batch.Begin(SpriteSortMode.Immediate, this.post);
                this.batch.Draw(this.screen, Vector2.Zero, Color.White);
                this.batch.End();
                // The viewport is set again after restoring the default target, before the logo is
                // drawn.
                this.GraphicsDevice.Viewport = this.manager.Viewport;
            }

            // The logo and the fade are drawn after the post pass, so the TV shader does not touch
            // them.
            this.batch.Begin();
            // Drawn around its centre with y = 24 + half height × scale, so its top stays 24
            // pixels down at any scale.
            this.batch.Draw(this.logo, new Vector2(Engine.ScreenWidth / 2, 24 + this.logo.Height / 2 * this.logoScale), null, Color.White, 0, new Vector2(this.logo.Width / 2, this.logo.Height / 2), this.logoScale, SpriteEffects.None, 0);
            // Black overlay whose opacity follows fadeOutTime's Modifier.
            if (this.timeOuts.Contains(this.fadeOutTime))
                this.batch.Draw(this.fill, new Rectangle(0, 0, Engine.ScreenWidth, Engine.ScreenHeight), Color.Black * this.fadeOutTime.Modifier);
            this.batch.End();

            base.Draw(totalGameTime);
            
            // Walks backwards so RemoveAt does not skip entries; a finished fade-out switches to
            // MainGame.
            for (int i = this.timeOuts.Count - 1; i >= 0; i--)
            {
                TimeOut to = this.timeOuts[i];
                if (to.Progress == 1)
                {
                    this.timeOuts.RemoveAt(i);
                    if (this.fadeOutTime != null && to == this.fadeOutTime)
                        manager.SwitchMode(new MainGame(manager));
                }
            }
        }
    }
}
