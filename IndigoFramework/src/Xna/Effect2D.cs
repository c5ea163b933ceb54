using Microsoft.Xna.Framework.Graphics;

namespace Indigo.Framework.Xna
{
    /// <summary>
    /// An effect for SpriteBatch, cloned from a loaded one so that its parameters are its own.
    /// </summary>
    public class Effect2D : Effect
    {
        public Effect2D(Effect effect)
            : base(effect)
        {
        }
    }
}
