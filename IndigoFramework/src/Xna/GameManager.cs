/*
 * Runs the game: owns the graphics settings, one active GameMode and key-binding capture, and
 * forwards Update and Draw to that mode. The constructor creates the GraphicsDeviceManager through
 * SetResolution; Initialize pushes the vsync choice and runs the base setup, whose LoadContent
 * builds the sprite batch and screenshot target and calls the ActivateDefaultMode hook. SwitchMode
 * only records the next mode, which Update swaps in, so a mode must be active before Update and
 * Draw reach it. Graphics changes pass through ApplyGraphicsChanges, which keeps a snapshot of the
 * applied parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Indigo.Framework.Xna.Input;
using Indigo.Framework.Xna.Desktop;
using Indigo.Framework.Xna.Fonts;
using Indigo.Framework.Xna.GUI;
using Indigo.Framework.Xna.GUI.Widgets;
using Indigo.Framework.IO;
using Indigo.Framework.Imaging;

namespace Indigo.Framework.Xna
{
    public class GameManager : Game
    {
        GraphicsDeviceManager graphics;
        GameMode currentMode;
        /// <summary>
        /// Set by SwitchMode and consumed at the start of the next Update.
        /// </summary>
        bool switchingModes;
        GameMode nextMode;

        RenderTarget2D defaultTarget;
        RenderTarget2D screenshotTarget;

        SpriteBatch spriteBatch;
        /// <summary>
        /// Whether the game was active after the last base.Update; it decides whether base.Update
        /// runs before or after the mode's update.
        /// </summary>
        bool wasActive = false;

        //Global resolution stuff; putting here to easily share between modes
        bool vSync;
        bool mouseVisible;
        int screenWidth;
        int screenHeight;
        Viewport viewport;
        FullscreenMode fullscreenMode;
        /// <summary>
        /// Desktop width over height to one decimal, so 1920x1080 gives 1.8; fullscreen modes must
        /// match it.
        /// </summary>
        double aspectRatio;
        TimeSpan doubleClickTime;

        //GUI stuff
        GUIManager gui;

        IKeybinder keybinder;
        bool bindingKey;
        /// <summary>
        /// Inputs that cannot be bound; starts with the screenshot key.
        /// </summary>
        List<ButtonOrKey> reservedKeys;
        Keys screenshotKey;

        /// <summary>
        /// Desktop size at startup, used when leaving fullscreen and for centering the window.
        /// </summary>
        Point desktopResolution;
        /// <summary>
        /// Copy of the device parameters from the last applied change; null until the first apply.
        /// </summary>
        PresentationParameters presentationParameters;

        /// <summary>
        /// Cleared only by an Update that finds the game inactive, and that Update is then skipped.
        /// </summary>
        bool firstRun = true;

        public GameManager(int screenWidth, int screenHeight, bool vSync = true,
            bool mouseVisible = false, bool fullscreen = false, 
            FullscreenMode fullscreenMode = FullscreenMode.PillarBox,
            Keys screenshotKey = Keys.F12)
            : base()
        {
            Content.RootDirectory = "Content";

            this.vSync = vSync;
            this.mouseVisible = mouseVisible;
            this.screenWidth = screenWidth;
            this.screenHeight = screenHeight;
            this.fullscreenMode = fullscreenMode;
            this.screenshotKey = screenshotKey;

            desktopResolution = new Point(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width, 
                GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height);
            aspectRatio = Math.Round((double)GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width / 
                GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height, 1);
            // SDL exposes no double-click time; 500 ms is the Windows default.
            doubleClickTime = TimeSpan.FromMilliseconds(500);

            // Applied here, so the GraphicsDevice exists for a subclass constructor's content.
            SetResolution(fullscreen);

            reservedKeys = new List<ButtonOrKey>();
            reservedKeys.Add(new ButtonOrKey(screenshotKey));
        }

        /// <summary>
        /// The target state is read before anything changes. Once parameters are known, leaving
        /// fullscreen first applies a fullscreen mode at the desktop size, then toggles and applies
        /// the windowed size; entering just toggles and lets SetResolution pick a fullscreen mode.
        /// </summary>
        public void ToggleFullscreen()
        {
            bool willBeFullscreen = !IsFullscreen;
            
            if (!willBeFullscreen && presentationParameters != null)
            {
                graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
                graphics.PreferredBackBufferWidth = desktopResolution.X;
                graphics.PreferredBackBufferHeight = desktopResolution.Y;
                graphics.IsFullScreen = true;

                ApplyGraphicsChanges();
            }

            graphics.ToggleFullScreen();
            SetResolution(willBeFullscreen);
        }

        /// <summary>
        /// Each apply refreshes the snapshot, so IsFullscreen reports what was applied rather than
        /// pending preferences.
        /// </summary>
        private void ApplyGraphicsChanges()
        {
            graphics.ApplyChanges();
            presentationParameters = GraphicsDevice.PresentationParameters.Clone();
        }

        public void ToggleVsync()
        {
            SetVsync(!vSync);
        }

        public void SetVsync(bool val, bool apply = true)
        {
            // An unchanged value returns early only when applying, so Initialize can push the
            // stored value into the device manager with apply false.
            if (vSync == val && apply)
                return;

            vSync = val;
            graphics.SynchronizeWithVerticalRetrace = vSync;
            // The fixed time step is tied to vsync and targets one frame per display refresh,
            // taken as 60 Hz (MonoGame reports no refresh rate): 10,000,000 / 60 ≈ 166,667 ticks.
            IsFixedTimeStep = vSync;
            TargetElapsedTime = TimeSpan.FromTicks(
                Calc.Round((double)TimeSpan.FromSeconds(1).Ticks / 60));
            if (apply)
                ApplyGraphicsChanges();
        }

        /// <summary>
        /// Looks for a supported colour mode with the desktop aspect ratio: first one of exactly
        /// the logical size, then for Stretch one as wide and at least as tall, for PillarBox one
        /// as tall and at least as wide, then any mode at least as large. The first match in
        /// adapter order wins, and with none the logical size is used; windowed mode always uses
        /// the logical size.
        /// </summary>
        protected virtual void SetResolution(bool fullscreen, bool applyChanges = true)
        {
            Point resolution = new Point(screenWidth, screenHeight);

            if (fullscreen)
            {
                Point? newResolution = null;

                foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes[SurfaceFormat.Color])
                {
                    if (mode.Width == screenWidth && mode.Height == screenHeight && Math.Round((double)mode.Width / mode.Height, 1) == aspectRatio)
                    {
                        newResolution = new Point(mode.Width, mode.Height);
                        break;
                    }
                }

                if (!newResolution.HasValue)
                {
                    if (fullscreenMode == FullscreenMode.Stretch)
                    {
                        foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes[SurfaceFormat.Color])
                        {
                            if (mode.Width == screenWidth && mode.Height >= screenHeight && Math.Round((double)mode.Width / mode.Height, 1) == aspectRatio)
                            {
                                newResolution = new Point(mode.Width, mode.Height);
                                break;
                            }
                        }
                    }
                    else if (fullscreenMode == FullscreenMode.PillarBox)
                    {
                        foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes[SurfaceFormat.Color])
                        {
                            if (mode.Width >= screenWidth && mode.Height == screenHeight && Math.Round((double)mode.Width / mode.Height, 1) == aspectRatio)
                            {
                                newResolution = new Point(mode.Width, mode.Height);
                                break;
                            }
                        }
                    }
                    
                    if (!newResolution.HasValue)
                    {
                        foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes[SurfaceFormat.Color])
                        {
                            if (mode.Width >= screenWidth && mode.Height >= screenHeight && Math.Round((double)mode.Width / mode.Height, 1) == aspectRatio)
                            {
                                newResolution = new Point(mode.Width, mode.Height);
                                break;
                            }
                        }
                    }
                }

                if (newResolution.HasValue)
                {
                    resolution.X = newResolution.Value.X;
                    resolution.Y = newResolution.Value.Y;
                }
            }

            if (graphics == null)
            {
                // Created once, on the first call from the constructor.
                graphics = new GraphicsDeviceManager(this);
            }
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;
            graphics.PreferredBackBufferWidth = resolution.X;
            graphics.PreferredBackBufferHeight = resolution.Y;
            graphics.IsFullScreen = fullscreen;

            // The viewport keeps the logical size centered in the back buffer: 1280x720 in a
            // 1920x1080 mode sits at (320, 180); windowed, it sits at the origin.
            viewport = new Viewport((resolution.X - screenWidth) / 2, (resolution.Y - screenHeight) / 2, 
                screenWidth, screenHeight);

            if (gui != null)
                gui.Resize(screenWidth, screenHeight);

            if (applyChanges)
            {
                ApplyGraphicsChanges();
            }

            // The mode is notified whether or not the changes were applied.
            if (currentMode != null)
            {
                currentMode.ResolutionChanged();
            }
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Sized to the viewport when content loads; resolution changes here do not resize it.
            screenshotTarget = new RenderTarget2D(GraphicsDevice,
                GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height,
                false, SurfaceFormat.Color, DepthFormat.Depth24,
                0, RenderTargetUsage.PreserveContents);

            GraphicsDevice.SetDefaultTarget(defaultTarget);

            ActivateDefaultMode();
        }

        protected override void UnloadContent()
        {
            currentMode.UnloadContent();
        }

        /// <summary>
        /// base.Initialize also runs LoadContent, so the snapshot below is taken after the default
        /// mode hook.
        /// </summary>
        protected override void Initialize()
        {
            IsMouseVisible = mouseVisible;
            SetVsync(vSync, false);

            base.Initialize();

            presentationParameters = GraphicsDevice.PresentationParameters.Clone();
        }

        public void InitializeGUI(Font defaultFont)
        {
            gui = new GUIManager(this, defaultFont);
        }

        /// <summary>
        /// Only records the mode; a second call before the next Update replaces the first.
        /// </summary>
        public void SwitchMode(GameMode mode)
        {
            switchingModes = true;
            nextMode = mode;
        }

        protected virtual void ActivateDefaultMode()
        {
        }

        /// <summary>
        /// Unloads the old mode, loads and starts the new one with the current game time, then
        /// centers a windowed form on the desktop: 1920x1080 with a 1296x759 form gives (312, 160).
        /// </summary>
        private void ActivateMode(TimeSpan currentTime)
        {
            if (currentMode != null)
                currentMode.UnloadContent();

            currentMode = nextMode;
            
            currentMode.LoadContent(currentTime);
            switchingModes = false;

            currentMode.Start(currentTime);

            if (!IsFullscreen)
            {
                Window.SetPosition(new Point(
                  (desktopResolution.X - Window.GetForm().Width) / 2,
                  (desktopResolution.Y - Window.GetForm().Height) / 2));
            }
        }

        /// <summary>
        /// Asks the mode's input handler to send the next input to AnyKey, and keeps the requester
        /// until that input is resolved.
        /// </summary>
        protected virtual void KeybindRequested(IKeybinder keybinder)
        {
            bindingKey = true;
            this.keybinder = keybinder;
            currentMode.inputHandler.AnyKey(AnyKey);
        }

        /// <summary>
        /// Escape cancels even when reserved; another reserved input re-registers the callback and
        /// keeps waiting; any other input is bound. A cancel, a bind or a null binder all end
        /// binding mode.
        /// </summary>
        private void AnyKey(TimeSpan totalGameTime, ButtonOrKey input)
        {
            if (bindingKey)
            {
                if (keybinder != null)
                {
                    if (input.Key == Keys.Escape)
                    {
                        keybinder.CancelBind();
                    }
                    else if (!reservedKeys.Contains(input))
                    {
                        keybinder.BindKey(input);
                    }
                    else
                    {
                        currentMode.inputHandler.AnyKey(AnyKey);
                        return;
                    }
                }
                bindingKey = false;
                keybinder = null;
            }
        }

        protected override void Update(GameTime gameTime)
        {
            bool handledEvents = false;

            // A mode can ask for its key bindings to be rebuilt; that runs once here, before any
            // mode switch.
            if (currentMode != null && currentMode.rebindKeys)
            {
                currentMode.BindKeys();
                currentMode.rebindKeys = false;
            }

            if (switchingModes)
                ActivateMode(gameTime.TotalGameTime);

            if (!IsActive && firstRun)
            {
                firstRun = false;
                return;
            }

            if (wasActive)
            {
                //We do this in case the game is deactivated without losing focus, and then updated through here
                base.Update(gameTime);

                wasActive = IsActive;
                handledEvents = true;
            }

            // During key binding, keyboard and mouse events are pumped straight into the mode's
            // handlers, passing whether the game is active.
            if (bindingKey)
                currentMode.inputHandler.Keyboard.HandleEvents(gameTime.TotalGameTime, 0, IsActive);

            if (bindingKey)
                currentMode.inputHandler.Mouse.HandleEvents(gameTime.TotalGameTime, 0, IsActive);

            currentMode.Update(gameTime.TotalGameTime);

            // handledEvents stops a second base.Update in the same frame.
            if (!wasActive && !handledEvents)
            {
                base.Update(gameTime);
                wasActive = IsActive;
            }
        }

        public void Quit()
        {
            Exit();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.RestoreDefaultTarget();

            currentMode.Draw(gameTime.TotalGameTime);
            
            // If the mode left a render target bound, it is unbound and its first texture is
            // stretched over the whole viewport.
            RenderTargetBinding[] previousTarget = GraphicsDevice.GetRenderTargets();
            if (previousTarget != null && previousTarget.Length > 0)
            {
                GraphicsDevice.SetRenderTarget(null);
                spriteBatch.Begin();
                spriteBatch.Draw((RenderTarget2D)previousTarget[0].RenderTarget, new Rectangle(0, 0,
                    GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height), Color.White);
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }

        public void SetHardwareCursor(SourceTexture texture, Point? hotSpot = null)
        {
            SetHardwareCursor(texture.Texture, hotSpot);
        }
        /// <summary>
        /// A missing hot spot means the top-left pixel; setting a cursor also makes the mouse
        /// visible, whatever the constructor chose.
        /// </summary>
        public void SetHardwareCursor(Texture2D texture, Point? hotSpot = null)
        {
            if (!hotSpot.HasValue)
                hotSpot = Point.Zero;
            Mouse.SetCursor(MouseCursor.FromTexture2D(texture, hotSpot.Value.X, hotSpot.Value.Y));
            IsMouseVisible = true;
        }

        public bool VSync
        {
            get
            {
                return vSync;
            }
        }

        public RenderTarget2D DefaultTarget
        {
            get { return defaultTarget; }
        }

        public RenderTarget2D ScreenshotTarget
        {
            get { return screenshotTarget; }
        }

        public Keys ScreenshotKey
        {
            get
            {
                return screenshotKey;
            }
        }

        /// <summary>
        /// The live list, so inputs that callers add are refused by AnyKey too.
        /// </summary>
        public List<ButtonOrKey> ReservedKeys
        {
            get
            {
                return reservedKeys;
            }
        }

        public Viewport Viewport
        {
            get { return viewport; }
            protected set { viewport = value; }
        }

        public bool IsFullscreen
        {
            get
            {
                // Before the first snapshot this reports the requested setting, and after it the
                // applied one.
                if (presentationParameters == null)
                    return graphics.IsFullScreen;
                return presentationParameters.IsFullScreen;
            }
        }

        public GUIManager GUI
        {
            get
            {
                return gui;
            }
        }

        public TimeSpan DoubleClickTime
        {
            get { return doubleClickTime; }
        }
    }
}
