/*
 * Delegate signatures for adding or removing entities and for flashing the screen a color.
 */
using Microsoft.Xna.Framework;
using PixelCrash.Entities;

namespace PixelCrash
{
	public delegate void AddEntityDelegate(Entity ent);
	public delegate void DelEntityDelegate(Entity ent);
	public delegate void FlashScreenDelegate(Color color);
}
