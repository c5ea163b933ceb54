/*
 * Builds the game at a fixed 1280x720 size, adds a frames-per-second counter, loads the GUI font
 * and options menu, starts on the title screen, and cleans up audio after every frame's update.
 */
#region Using

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Indigo.Framework.Xna;
using Indigo.Framework.Xna.GUI;
using Indigo.Framework.Xna.GUI.Widgets;
using Indigo.Framework.Xna.Fonts;
using TextureFontLib;

#endregion

namespace PixelCrash
{
    public class Manager : GameManager
    {
		#region Constants

		// Override these parameters with different arguments
        private const int screenWidth = 1280;
        /// <summary>
        /// Both constants feed the base constructor and Engine, so the window and the engine always
        /// agree on size.
        /// </summary>
        private const int screenHeight = 720;

		#endregion

		#region Variables

        private FPS fps;
		private bool tVEffect;

		#endregion

		#region Constructor

		/// <summary>
        /// Initializes a new instance of the Manager class
        /// </summary>
        public Manager():
            base(screenWidth, screenHeight, false, true, true, FullscreenMode.Stretch, Keys.F12)
        {
			TVEffect = true; // True gives old-fashioned television flair

			Engine.ScreenWidth = screenWidth;
			Engine.ScreenHeight = screenHeight;

            // The counter refreshes over one-second spans and is added to Components so the game
            // runs it each frame.
            fps = new FPS(this, false, false, TimeSpan.FromSeconds(1), Content.Load<SpriteFont>("FPSfont"));
            Components.Add(fps);

			// One font family is registered with four faces, regular, bold, italic and
			// bold-italic, each built from an info asset and its texture.
			InitializeGUI(new Font("Bitstream Vera Sans",
	new TextureFont(Content.Load<TextureFontInfo>("Bitstream Vera Sans Info"), Content.Load<Texture2D>("Bitstream Vera Sans")),
	new TextureFont(Content.Load<TextureFontInfo>("Bitstream Vera Sans Bold Info"), Content.Load<Texture2D>("Bitstream Vera Sans Bold")),
	new TextureFont(Content.Load<TextureFontInfo>("Bitstream Vera Sans Italic Info"), Content.Load<Texture2D>("Bitstream Vera Sans Italic")),
	new TextureFont(Content.Load<TextureFontInfo>("Bitstream Vera Sans BoldItalic Info"), Content.Load<Texture2D>("Bitstream Vera Sans BoldItalic"))));

			// Initialize GUI
			PixelCrash.GUI.Options.CreateMenu(GUI, Content, this, KeybindRequested);
        }

		/// <summary>
		/// Activates the title screen.
		/// </summary>
		protected override void ActivateDefaultMode()
		{
			SwitchMode(new GameModes.TitleScreen(this));
		}

		#endregion

		#region XNA

		protected override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			// Runs after base.Update, once per frame.
			Audio.CleanUp();
		}

		#endregion

		#region Accessors

		public bool TVEffect
		{
			get { return tVEffect; }
			set { tVEffect = value; }
		}

		/// <summary>
		/// Reads and writes the counter's Enabled flag, so it relies on fps being created in the
		/// constructor.
		/// </summary>
		public bool ShowFps
		{
			get { return fps.Enabled; }
			set { fps.Enabled = value; }
		}

		#endregion
	}
}
