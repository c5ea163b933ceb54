using System;
using System.IO;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Indigo.Framework.Xna.GUI;
using Indigo.Framework.Xna.Input;

namespace Indigo.Framework.Xna
{
    /// <summary>
    /// A screen of the game run by GameManager: it owns its input bindings and takes screenshots.
    /// GameManager calls the old mode's UnloadContent, then LoadContent and Start, then Update and
    /// Draw each frame.
    /// </summary>
    public class GameMode
    {
        protected GameManager manager;
        public InputHandler inputHandler;
        /// <summary>When set, GameManager calls BindKeys at the top of the next Update.</summary>
        public bool rebindKeys;

        /// <summary>Screenshots are saved as this name plus a timestamp.</summary>
        protected string screenshotName = "Screenshot";
        /// <summary>PNG when true, JPEG otherwise.</summary>
        protected bool screenshotPng = true;
        private bool takingScreenshot;

        public GameMode(GameManager manager)
        {
            this.manager = manager;
            inputHandler = new InputHandler(manager.DoubleClickTime);
            inputHandler.Viewport = manager.Viewport;
        }

        /// <summary>Clears the binds and binds the screenshot key; overrides add theirs after.</summary>
        public virtual void BindKeys()
        {
            inputHandler.ClearBinds();
            inputHandler.Bind(manager.ScreenshotKey, 0, KeyboardEvent.Pressed, Screenshot);
        }

        public void RebindKeys()
        {
            rebindKeys = true;
        }

        public virtual void LoadContent(TimeSpan totalGameTime)
        {
        }

        public virtual void UnloadContent()
        {
        }

        /// <summary>Makes the first binds.</summary>
        public virtual void Start(TimeSpan totalGameTime)
        {
            BindKeys();
        }

        public virtual void Update(TimeSpan totalGameTime)
        {
        }

        /// <summary>
        /// Call last: a frame drawn while a screenshot is pending went into the screenshot target,
        /// which is saved here; GameManager then copies it to the screen.
        /// </summary>
        public virtual void Draw(TimeSpan totalGameTime)
        {
            if (!takingScreenshot)
                return;
            takingScreenshot = false;
            GraphicsDevice.SetDefaultTarget(manager.DefaultTarget);

            RenderTarget2D target = manager.ScreenshotTarget;
            string file = screenshotName + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss-fff") + (screenshotPng ? ".png" : ".jpg");
            using (Stream stream = File.Create(file))
            {
                if (screenshotPng)
                    target.SaveAsPng(stream, target.Width, target.Height);
                else
                    target.SaveAsJpeg(stream, target.Width, target.Height);
            }
        }

        public virtual void ResolutionChanged()
        {
            inputHandler.Viewport = manager.Viewport;
        }

        /// <summary>The next frame is drawn into the screenshot target and saved by Draw.</summary>
        private void Screenshot(TimeSpan totalGameTime, InputCombination input, object info, Enum eventType)
        {
            takingScreenshot = true;
            GraphicsDevice.SetDefaultTarget(manager.ScreenshotTarget);
        }

        public GUIManager GUI
        {
            get { return manager.GUI; }
        }

        public ContentManager Content
        {
            get { return manager.Content; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return manager.GraphicsDevice; }
        }

        public bool IsActive
        {
            get { return manager.IsActive; }
        }

        public bool IsFullscreen
        {
            get { return manager.IsFullscreen; }
        }
    }
}
