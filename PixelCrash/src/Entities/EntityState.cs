/*
 * Holds an entity's position as a value and blends two such states linearly by a fraction alpha.
 */
#region Using

using System.Linq;
using Microsoft.Xna.Framework;
using PixelCrash.Timing;

#endregion

namespace PixelCrash.Entities
{
	public struct EntityState : IInterpolatable<EntityState>
	{
		#region Variables

		public Vector2 Position;

		#endregion

		#region IInterpolatable<EntityState>

		public void Interpolate(EntityState from, EntityState to, float alpha)
		{
			// Alpha 0 gives from, 1 gives to; 0.5 between (0,0) and (10,4) gives (5,2).
			Position = from.Position + (to.Position - from.Position) * alpha;
		}

		#endregion
	}
}
