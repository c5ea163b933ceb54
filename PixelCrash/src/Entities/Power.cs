/*
 * Three pickups that each raise one of the player's colour power values by a fixed amount, capped
 * at 1. They differ only in tint and in which property they change. None passes a sprite to the
 * base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Indigo.Framework.Xna;

namespace PixelCrash.Entities
{
	public class BluePowerUp : PowerUp
	{
		public BluePowerUp(long? id, float amount)
			: base(id, null, Vector2.Zero, amount)
		{
			Color = new Color(0f, 0f, 1f);
		}

		protected override void PickedUp(Player player)
		{
			base.PickedUp(player);

			// set new value
			player.BluePower = System.Math.Min(player.BluePower + amount, 1);
		}
	}

	public class RedPowerUp : PowerUp
	{
		public RedPowerUp(long? id, float amount)
			: base(id, null, Vector2.Zero, amount)
		{
			Color = new Color(1f, 0f, 0f);
		}

		protected override void PickedUp(Player player)
		{
			base.PickedUp(player);

			// set new value
			player.RedPower = System.Math.Min(player.RedPower + amount, 1);
		}
	}

	public class GreenPowerUp : PowerUp
	{
		public GreenPowerUp(long? id, float amount)
			: base(id, null, Vector2.Zero, amount)
		{
			Color = new Color(0f, 1f, 0f);
		}

		protected override void PickedUp(Player player)
		{
			base.PickedUp(player);

			// set new value
			player.GreenPower = System.Math.Min(player.GreenPower + amount, 1);
		}
	}
}
