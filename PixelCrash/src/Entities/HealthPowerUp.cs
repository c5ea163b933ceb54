/*
 * A yellow power-up that, when a player picks it up, first runs the base pickup logic, then
 * flashes the screen yellow and heals the player by amount.
 */
using Microsoft.Xna.Framework;

namespace PixelCrash.Entities
{
    public class HealthPowerUp : PowerUp
    {
        public HealthPowerUp(long? id) : base(id, null, Vector2.Zero, 1f)
        {
            Color = new Color(1f, 1f, 0f);
        }

        protected override void PickedUp(Player player)
        {
            base.PickedUp(player);
            Engine.FlashScreen(Color);
            player.Heal(amount);
        }
    }
}
