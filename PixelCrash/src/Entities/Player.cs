/*
 * The player entity: a Mobile that is always in one of three colour modes, each changing its
 * bullets, damage taken, stun length and speed. SpecialOn starts a special state that Step drains
 * from the current mode's power bar until it hits zero and calls SpecialOff. While special, red
 * mode fires twice as often. Eight gear slots add bonuses, which Fire, CreateBullet, TakeDamage,
 * Step and the maxSpeed getter look up through HasGear. Draw and DrawFace render the body, tinted
 * by the remaining power, and an animated face on top of it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Indigo.Framework;
using Microsoft.Xna.Framework.Graphics;
using Indigo.Framework.Xna;
using PixelCrash.Graphics;
using PixelCrash.AI;
using Indigo.Framework.Random;

namespace PixelCrash.Entities
{
    public class Player
        : Mobile
    {
        /// <summary>
        /// baseFireInterval is the fixed reference; fireInterval is the live value, halved while
        /// red special is on and put back when it ends or the mode leaves red.
        /// </summary>
        private TimeSpan baseFireInterval = TimeSpan.FromSeconds(0.25);
        private TimeSpan fireInterval = TimeSpan.FromSeconds(0.25);

        /// <summary>
        /// Starting as blinking with blinkTime at zero means the first DrawFace call with blink set
        /// toggles the eyes to open.
        /// </summary>
        private bool blinking = true;
        private TimeSpan blinkTime = TimeSpan.Zero;

        private PlayerMode mode;
        private TimeSpan lastFire;
        private MersenneTwister random;
        private bool special;
        /// <summary>
        /// Fixed at eight slots; AddGear fills the first null slot.
        /// </summary>
        private Gear[] gear;
        /// <summary>
        /// How long a full power bar of 1 lasts while special is on.
        /// </summary>
        private TimeSpan powerLength = TimeSpan.FromSeconds(10);

        public static SourceTexture[] Textures
        {
            get;
            set;
        }

        public BulletPattern BulletPattern
        {
            get;
            set;
        }

        public SourceTexture Eyes { get; set; }
        public SourceTexture SadFace { get; set; }
        public SourceTexture FlatFace { get; set; }
        public SourceTexture HappyFace { get; set; }
        public SourceTexture OhFace { get; set; }

        public SourceTexture Face { get; set; }

        public float RedPower { get; set; }
        public float GreenPower { get; set; }
        public float BluePower { get; set; }

        public Sound SpecialOnSound { get; set; }
        public Sound SpecialOffSound { get; set; }

        public Player(long? id, Vector2 pos, float maxSpeed = 250, Vector2? target = null)
            : base(id, new MobileSprite(Textures), pos, maxSpeed, target.HasValue ? target.Value : Vector2.Zero, 10)
        {
            // The bullet pattern gets its own generator with a fixed seed, separate from the
            // unseeded one used for blink timing.
            this.BulletPattern = new BulletPattern(new MersenneTwister(0));
            this.mode = PlayerMode.Blue;
            this.random = new MersenneTwister();
            this.RedPower = 1f;
            this.BluePower = 1f;
            this.GreenPower = 1f;
            this.gear = new Gear[8];
        }

        public override void Step(TimeSpan stepTime)
        {
            base.Step(stepTime);
            if (special)
            {
                // Fraction of a bar used this step: a 1/60 s step over 10 s drains about 0.00167.
                // The green and blue gear scale this by 0.75, so a full bar lasts about 13.3 s;
                // red has no such gear.
                float change = (float)(stepTime.TotalSeconds / powerLength.TotalSeconds);
                switch (mode)
                {
                    case PlayerMode.Red:
                        RedPower -= change;
                        if (RedPower < 0)
                        {
                            RedPower = 0;
                            SpecialOff();
                        }
                        break;
                    case PlayerMode.Green:
                        if (HasGear(typeof(GearGreen)))
                            change *= 0.75f;
                        GreenPower -= change;
                        if (GreenPower < 0)
                        {
                            GreenPower = 0;
                            SpecialOff();
                        }
                        break;
                    case PlayerMode.Blue:
                        if (HasGear(typeof(GearBlue)))
                            change *= 0.75f;
                        BluePower -= change;
                        if (BluePower < 0)
                        {
                            BluePower = 0;
                            SpecialOff();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Linear scan of all slots. IsInstanceOfType returns false for null, so empty slots never
        /// match.
        /// </summary>
        private bool HasGear(Type type)
        {
            foreach (Gear g in gear)
                if (type.IsInstanceOfType(g))
                    return true;
            return false;
        }

        public void DrawFace(SpriteBatch batch, Vector2 lookAt, TimeSpan totalGameTime, bool eyes=true, bool mouth=true, bool blink=true)
        {
            // Eyes stay open for a random 0 to 10 s, then close for 0.1 s. With blink false the
            // state is not toggled, but blinkTime is still moved forward.
            if (totalGameTime >= blinkTime)
            {
                if(blink)
                    blinking=!blinking;
                if (!blinking)
                    blinkTime = totalGameTime + TimeSpan.FromSeconds(random.NextDouble() * 10);
                else
                    blinkTime = totalGameTime + TimeSpan.FromSeconds(0.1);
            }

            Vector2 pos = this.GetPosition();
            Vector2 center = this.GetCenter();
            // The look target becomes an offset from the centre, clamped to 3 pixels; an offset of
            // (30,40) becomes (1.8,2.4).
            lookAt -= center;
            if (lookAt.Length() > 3)
            {
                lookAt.Normalize();
                lookAt *= 3;
            }

            Vector2 shake = this.GetShakeOffset();

            // Texture indexes 2 and 3 pick the flat and sad faces; any other index keeps whatever
            // Face was last set. Any shake overrides both with the sad face.
            if (this.Sprite.TextureIndex == 2)
                this.Face = FlatFace;
            else if (this.Sprite.TextureIndex == 3)
                this.Face = SadFace;

            if (shake != Vector2.Zero)
                this.Face = SadFace;
            if(!blinking)
                if (eyes)
                    batch.Draw(Eyes, pos + shake + lookAt, Color.White);
            if (mouth)
                batch.Draw(Face, pos+shake + lookAt,Color.White);

        }

        public bool Fire(Vector2 target, TimeSpan time)
        {
            TimeSpan gearBonus = TimeSpan.Zero;
            // Rate gear removes a quarter of the base interval, so 0.25 s becomes 0.1875 s, but
            // not during red special, which already halves the interval.
            if (HasGear(typeof(GearRate)) && !(special && mode == PlayerMode.Red))
                gearBonus = TimeSpan.FromTicks((baseFireInterval.Ticks * 0.25f).Round());
            if (time >= lastFire + fireInterval - gearBonus)
            {
                BulletPattern.Fire(this, target);

                if (!(special && mode == PlayerMode.Red) && HasGear(typeof(GearThreeWay)))
                {
                    // The side shots are built from the target as an offset from the centre,
                    // rotated by plus and minus 22.5 degrees, while the main shot gets the raw
                    // target.
                    target -= GetCenter();
                    Vector2 p = target;
                    p = Vector2Extensions.Rotate(p, (float)Math.PI / 8);
                    BulletPattern.Fire(this, p, true);
                    p = target;
                    p = Vector2Extensions.Rotate(p, (float)-Math.PI / 8);
                    BulletPattern.Fire(this, p, true);
                }
                // Only a shot that fires moves lastFire, so the gap is measured from the last real
                // shot.
                lastFire = time;
                return true;
            }
            return false;
        }

        public void SpecialOn()
        {
            // Turns on only when not already special and the current mode still has power; any
            // other call just plays the off sound.
            if (!special && ((mode == PlayerMode.Red && RedPower > 0) || (mode == PlayerMode.Green && GreenPower > 0) || (mode == PlayerMode.Blue && BluePower > 0)))
            {
                SpecialOnSound.Play();
                special = true;
                if (mode == PlayerMode.Red && special)
                    this.fireInterval = TimeSpan.FromTicks(baseFireInterval.Ticks / 2);
            }
            else
                SpecialOffSound.Play();
        }

        public void SpecialOff()
        {
            if(special)
                SpecialOffSound.Play();
            // Clears special even when it was already off. Only red mode has a changed fire
            // interval to put back.
            special = false;
            if (mode == PlayerMode.Red)
                this.fireInterval = baseFireInterval;
        }

        protected override Bullet CreateBullet(Vector2 target, BulletPattern pattern, Vector2 pos)
        {
            // Base stats are damage 1, speed 10000 and radius 500. Red doubles damage, and damage
            // gear then adds 0.5, giving 2.5. Green raises radius to 625 and speed to 12500.
            float dmg = 1;
            float speed = 10000;
            float radius = 500;

            if (mode == PlayerMode.Red)
            {
                dmg *= 2;
            }
            if (mode == PlayerMode.Green)
            {
                radius *= 1.25f;
                speed *= 1.25f;
            }
            if (HasGear(typeof(GearDamage)))
                dmg += 0.5f;

            PlayerBullet bullet = new PlayerBullet(this, pattern, null, pos, target, radius, speed, dmg);

            bullet.Color = this.Color;

            // Only red bullets carry the special flag; special red bullets turn white and can get
            // the larger radius from red gear.
            if (mode == PlayerMode.Red)
            {
                bullet.Special = special;
                if (special)
                {
                    bullet.Color = Color.White;
                    if (HasGear(typeof(GearRed)))
                        bullet.IncreasedRadius = true;
                }

            }

            return bullet;
        }

        public void SwitchMode(PlayerMode mode)
        {
            switch (mode)
            {
                case PlayerMode.Red: this.Color = new Color(0.9f, 0.0f, 0.0f); break;
                case PlayerMode.Green: this.Color = new Color(0.0f, 0.75f, 0.0f); break;
                case PlayerMode.Blue: this.Color = new Color(0.1f, 0.1f, 0.9f); break;
            }

            // Restoring the interval before the mode changes, then halving it after, keeps special
            // running across a switch: it then drains the new mode's bar and only changes the rate
            // when red is involved.
            if (this.mode == PlayerMode.Red && special)
                this.fireInterval = baseFireInterval;
            this.mode = mode;
            if (this.mode == PlayerMode.Red && special)
                this.fireInterval = TimeSpan.FromTicks(baseFireInterval.Ticks / 2);
        }

        public override void TakeDamage(float dmg)
        {
            // Blue halves damage and cancels it during special. Defense gear then takes off 0.25
            // and the result is clamped at zero, so a blue hit of 1 becomes 0.25.
            if (mode == PlayerMode.Blue)
            {
                if (special)
                    dmg = 0;
                dmg /= 2;
            }
            if (HasGear(typeof(GearDefense)))
                dmg -= 0.25f;

            dmg = Math.Max(0, dmg);
            base.TakeDamage(dmg);
        }

        public override void Draw(SpriteBatch batch)
        {
            // Mixes toward gray with weight 0.25 plus 0.75 times the power: a full bar shows the
            // full mode colour and an empty one 0.25 of it. The colour is restored afterwards, so
            // the stored Color stays the mode colour.
            Color orig = this.Color;
            switch (mode)
            {
                case PlayerMode.Green: this.Color = Color.Gray.Mix(Color, (GreenPower * 0.75f) + 0.25f); break;
                case PlayerMode.Red: this.Color = Color.Gray.Mix(Color, (RedPower * 0.75f) + 0.25f); break;
                case PlayerMode.Blue: this.Color = Color.Gray.Mix(Color, (BluePower * 0.75f) + 0.25f); break;
            }
            base.Draw(batch);
            this.Color = orig;
        }

        public void AddGear(Gear gear)
        {
            // Does nothing when all eight slots are full.
            for (int i = 0; i < this.gear.Length; i++)
            {
                if (this.gear[i] == null)
                {
                    this.gear[i] = gear;
                    break;
                }
            }
        }

        public void IncreaseHP(int amount)
        {
            // Raises current hit points by the same amount as the maximum, so a new maximum is not
            // left unfilled.
            this.maxHitPoints += amount;
            this.hitPoints += amount;
        }

        public PlayerMode Mode
        {
            get
            {
                return mode;
            }
        }

        protected override TimeSpan stunDuration
        {
            get
            {
                // Blue mode halves whatever stun the base class holds; the setter stores the
                // unhalved value.
                if(mode == PlayerMode.Blue)
                    return TimeSpan.FromSeconds(base.stunDuration.TotalSeconds / 2);
                else return base.stunDuration;
            }
            set
            {
                base.stunDuration = value;
            }
        }

        protected override float maxSpeed
        {
            get
            {
                // Green adds 0.5 and speed gear adds 0.25, so both together give 1.75 times the
                // base: 250 becomes 437.5.
                float multiplier = 1;
                if(this.mode == PlayerMode.Green)
                    multiplier+=0.5f;
                if (HasGear(typeof(GearSpeed)))
                    multiplier += 0.25f;
                return base.maxSpeed * multiplier;
            }
            set
            {
                base.maxSpeed = value;
            }
        }

        public bool Special
        {
            get { return special; }
            // The setter writes the flag directly, with no sound and no fire-interval change,
            // unlike SpecialOn and SpecialOff.
            set { special = value; }
        }

        public Gear[] Gear
        {
            // Returns the live slot array, so callers see and can change the same slots that
            // HasGear reads.
            get { return gear; }
        }
    }
}
