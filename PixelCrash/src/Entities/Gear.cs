/*
 * Gear is a pickup that adds itself to the player's gear when collected. It draws three sprites: a
 * shared black-tinted body from Gear.Texture, a type icon centered over it, and an equipment image
 * at a caller-given position. Each subclass hides Texture with its own static property and passes
 * it in as the type icon, along with its EquipmentTexture. Every texture the subclasses read must
 * be assigned before any gear is constructed.
 */
using PixelCrash.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Indigo.Framework.Xna;

namespace PixelCrash.Entities
{
	public class Gear : PowerUp
	{
		/// <summary>
		/// Type icon, drawn centered on the gear by DrawGearType.
		/// </summary>
		protected BasicSprite typeSprite;
		/// <summary>
		/// Image drawn by DrawEquipment at whatever position the caller supplies.
		/// </summary>
		protected BasicSprite equipSprite;

		/// <summary>
		/// Shared body texture for every subclass. Inside a subclass, the unqualified Texture
		/// refers to the subclass's own property instead.
		/// </summary>
		public static SourceTexture Texture { get; set; }

		public Gear(long? id, BasicSprite typeSprite, BasicSprite equipSprite)
			: base(id, new BasicSprite(Texture), Vector2.Zero, 0)
		{
			// Passes zero as the amount to the base and turns seeking off.
			seeking = false;
			Color = Color.Black;

			this.typeSprite = typeSprite;
			this.equipSprite = equipSprite;
		}

		public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch batch)
		{
			// Uses the entity's Color, which the constructor sets to black, while the other two
			// draws are untinted.
			Sprite.Draw(batch, GetPosition(), Color, (int)Width, (int)Height, Rotation);
		}

		public virtual void DrawGearType(Microsoft.Xna.Framework.Graphics.SpriteBatch batch)
		{
			Vector2 center = GetCenter();
			// Each size is cast to int before halving, so odd sizes round down. A 15-pixel icon
			// shifts by 7.
			center.X -= (int)typeSprite.Width / 2;
			center.Y -= (int)typeSprite.Height / 2;
			typeSprite.Draw(batch, center, Color.White, (int)typeSprite.Width, (int)typeSprite.Height, 0);
		}

		public virtual void DrawEquipment(Microsoft.Xna.Framework.Graphics.SpriteBatch batch, Vector2 pos)
		{
			equipSprite.Draw(batch, pos, Color.White, (int)equipSprite.Width, (int)equipSprite.Height, 0);
		}

		protected override void PickedUp(Player player)
		{
			base.PickedUp(player);
			// Runs after the base pickup logic, which receives the player first.
			player.AddGear(this);
		}
	}

	public class GearThreeWay : Gear
	{ 
		/// <summary>
		/// Type icon for this gear, separate from the shared Gear.Texture body.
		/// </summary>
		public static SourceTexture Texture { get; set; }
		public static SourceTexture EquipmentTexture { get; set; }

		public GearThreeWay(long? id = null) : base(id, new BasicSprite(Texture), new BasicSprite(EquipmentTexture)) { }
	}

	public class GearDefense : Gear
	{
		public static SourceTexture Texture { get; set; }
		public static SourceTexture EquipmentTexture { get; set; }

		public GearDefense(long? id = null) : base(id, new BasicSprite(Texture), new BasicSprite(EquipmentTexture)) { }
	}

	public class GearSpeed : Gear
	{
		public static SourceTexture Texture { get; set; }
		public static SourceTexture EquipmentTexture { get; set; }

		public GearSpeed(long? id = null) : base(id, new BasicSprite(Texture), new BasicSprite(EquipmentTexture)) { }
	}

	public class GearRate : Gear
	{
		public static SourceTexture Texture { get; set; }
		public static SourceTexture EquipmentTexture { get; set; }

		public GearRate(long? id = null) : base(id, new BasicSprite(Texture), new BasicSprite(EquipmentTexture)) { }
	}

	public class GearDamage : Gear
	{
		public static SourceTexture Texture { get; set; }
		public static SourceTexture EquipmentTexture { get; set; }

		public GearDamage(long? id = null) : base(id, new BasicSprite(Texture), new BasicSprite(EquipmentTexture)) { }
	}

	public class GearGreen : Gear
	{
		public static SourceTexture Texture { get; set; }
		public static SourceTexture EquipmentTexture { get; set; }

		public GearGreen(long? id = null) : base(id, new BasicSprite(Texture), new BasicSprite(EquipmentTexture)) { }
	}

	public class GearRed : Gear
	{
		public static SourceTexture Texture { get; set; }
		public static SourceTexture EquipmentTexture { get; set; }

		public GearRed(long? id = null) : base(id, new BasicSprite(Texture), new BasicSprite(EquipmentTexture)) { }
	}

	public class GearBlue : Gear
	{
		public static SourceTexture Texture { get; set; }
		public static SourceTexture EquipmentTexture { get; set; }

		public GearBlue(long? id = null) : base(id, new BasicSprite(Texture), new BasicSprite(EquipmentTexture)) { }
	}
}
