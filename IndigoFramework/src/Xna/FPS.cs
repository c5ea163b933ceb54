using System;
using System.Globalization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna
{
    /// <summary>
    /// Frame counter: while Enabled, counts the frames drawn in each interval and draws the frames
    /// per second in the top left corner.
    /// </summary>
    public class FPS : DrawableGameComponent
    {
        private bool log;
        private TimeSpan interval;
        private SpriteFont font;
        private SpriteBatch batch;
        private TimeSpan elapsed;
        private int frames;
        private float fps;

        /// <param name="log">Also writes each figure through Dev.</param>
        public FPS(Game game, bool enabled, bool log, TimeSpan interval, SpriteFont font)
            : base(game)
        {
            Enabled = enabled;
            this.log = log;
            this.interval = interval;
            this.font = font;
        }

        public override void Update(GameTime gameTime)
        {
            elapsed += gameTime.ElapsedGameTime;
            if (elapsed >= interval)
            {
                fps = (float)(frames / elapsed.TotalSeconds);
                frames = 0;
                elapsed = TimeSpan.Zero;
                if (log)
                    Dev.WriteLine(IO.LogType.Info, "FPS: " + fps.ToString("0.0", CultureInfo.InvariantCulture));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Visible stays on: the counter is shown and hidden through Enabled alone.
            if (!Enabled)
                return;
            frames++;
            if (batch == null)
                batch = new SpriteBatch(GraphicsDevice);
            batch.Begin();
            batch.DrawString(font, fps.ToString("0", CultureInfo.InvariantCulture), new Vector2(4, 4), Color.White);
            batch.End();
        }
    }
}
