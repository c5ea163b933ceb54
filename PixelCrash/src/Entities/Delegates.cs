/*
 * Event handler signatures for a mobile taking damage, dying or firing, and for an entity leaving
 * bounds at a given position.
 */
using Microsoft.Xna.Framework;

namespace PixelCrash.Entities
{
	public delegate void DamageEventHandler(Mobile mobile, float damage);
	public delegate void DeathEventHandler(Mobile mobile);
	public delegate void FireEventHandler(Mobile mobile);
	public delegate void OutOfBoundsEventHandler(Entity entity, Vector2 position);
}
