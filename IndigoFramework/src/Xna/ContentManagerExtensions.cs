/*
 * Loads assets through XNA's ContentManager and wraps textures, sounds and effects in the
 * framework's own types.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna
{
    public static class ContentManagerExtensions
    {
        public static SourceTexture LoadTexture(this ContentManager content, string assetName)
        {
            return new SourceTexture(content.Load<Texture2D>(assetName));
        }

        /// <summary>
        /// The sound plays at its own pitch.
        /// </summary>
        public static Sound LoadSound(this ContentManager content, string assetName)
        {
            return new Sound(content.Load<SoundEffect>(assetName));
        }

        public static Effect LoadEffect(this ContentManager content, string assetName)
        {
            // ContentManager caches assets by name, so each call for one name returns the same
            // Effect and any parameter change is shared. LoadEffect2D gives each caller its own
            // clone instead.
            return content.Load<Effect>(assetName);
        }

        public static Effect2D LoadEffect2D(this ContentManager content, string assetName)
        {
            return new Effect2D(content.Load<Effect>(assetName));
        }
    }
}
