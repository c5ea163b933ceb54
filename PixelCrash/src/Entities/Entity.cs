/*
 * A game object moving on a fixed-step, interpolated scheme: Step copies nextState into prevState
 * and Move advances nextState. Interpolate then blends the two into state, which drawing, X, Y and
 * BoundingBox read. Accelerate integrates the thrust direction, target, into heading, a velocity
 * in units per second capped at maxSpeed. A position that leaves the room rectangle raises
 * OnOutOfBounds and is clamped back inside.
 */
using System;
using Indigo.Framework.Xna;
using Indigo.Framework.Random;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PixelCrash.Graphics;
using PixelCrash.Maps;
using PixelCrash.AI;

namespace PixelCrash.Entities
{
    public class Entity
    {
        private EntityState state;
        protected EntityState nextState, prevState;
        protected Vector2 target; // normalized vector the entity is moving / thrusting towards
        protected Vector2 heading; // normalized vector the entity is currently moving in
        private float _maxSpeed;
        protected virtual float maxSpeed { get { return _maxSpeed; } set { _maxSpeed = value; } }
        private float _acceleration;
        protected virtual float acceleration { get { return _acceleration; } set { _acceleration = value; } }

        private long id;
        private BaseAI ai;
        private ISprite sprite;
        private Color color;
        private float rotation;
        private bool boundsCheck;

        private OutOfBoundsEventHandler onOutOfBoundsEvent;
        /// <summary>
        /// Holds the box's offset and size relative to the entity; the BoundingBox getter adds the
        /// current interpolated position.
        /// </summary>
        private Rectangle boundingBox;

        public event OutOfBoundsEventHandler OnOutOfBounds
        {
            add { onOutOfBoundsEvent += value; }
            remove { onOutOfBoundsEvent -= value; }
        }

        public float X { get { return state.Position.X; } }
        public float Y { get { return state.Position.Y; } }

        public virtual float Width
        {
            get { return sprite.Width; }
            set { }
        }
        public virtual float Height
        {
            get { return sprite.Height; }
            set { }
        }

        public long ID { get { return id; } }

        public Color Color { get { return color; } set { color = value; } }
        public ISprite Sprite { get { return sprite; } set { sprite = value; } }

        public float Rotation { get { return rotation; } set { rotation = value; } }
        public Vector2 Target { get { return target; } }
        public bool Moving
        {
            // Reports whether a thrust direction is set, not whether velocity remains, so an
            // entity coasting to a halt after Stop reads as not moving.
            get { return target != Vector2.Zero || target.Length() > .001f; }
        }

        public bool BoundsCheck { get { return boundsCheck; } set { boundsCheck = value; } }

        public BaseAI AI { get { return ai; } set { ai = value; } }

        public virtual Rectangle BoundingBox
        {
            get { return new Rectangle((int)X + boundingBox.X, (int)Y + boundingBox.Y, boundingBox.Width, boundingBox.Height); }
            protected set { boundingBox = value; }
        }

        public Entity(long? id, ISprite sprite, Vector2 pos, Vector2 target,
            float maxSpeed, float accel)
        {
            boundsCheck = true;
            // A null id takes the next value from Engine.GetID; a given id is used as is and does
            // not advance the counter.
            if(!id.HasValue)
                this.id = Engine.GetID();
            else
                this.id = id.Value;

            state = new EntityState();
            this.maxSpeed = maxSpeed;
            acceleration = accel;
            this.target = target;
            heading = Vector2.Zero;
            this.sprite = sprite;

            ai = null;

            Color = Color.White;

            // Width and Height are virtual and read the sprite here, so the sprite must be
            // non-null, and any override runs before a subclass constructor body.
            BoundingBox = new Rectangle(0, 0, (int)Math.Round(Width), (int)Math.Round(Height));

            // All three states start at the spawn position, so the first interpolation does not
            // blend from the origin.
            nextState.Position = pos;
            prevState = nextState;
            state = nextState;
        }

        public virtual void Draw(SpriteBatch batch)
        {
            sprite.Draw(batch, state.Position, Color, (int)Width, (int)Height, rotation);
        }


        /// <summary>
        /// Runs once per fixed step before Interpolate. prevState is captured before Move so the
        /// blend goes from the last step's position to the new one.
        /// </summary>
        public virtual void Step(TimeSpan stepTime)
        {
            prevState = nextState;
            Move(stepTime);
        }
        public void Interpolate(float alpha)
        {
            state.Interpolate(prevState, nextState, alpha);
        }
        public virtual void UpdateAI(TimeSpan elapsed)
        {
            if (ai != null)
                ai.Update(elapsed);
        }

        /// <summary>
        /// Position advances by heading times elapsed seconds, so heading acts as a velocity.
        /// Bounds are then checked on the new nextState.
        /// </summary>
        protected virtual void Move(TimeSpan elapsed)
        {
            Accelerate(elapsed);

            // move towards whatever direction we're currently facing
            nextState.Position += heading * (float)elapsed.TotalSeconds;

            CheckOutOfBounds(elapsed);
        }

        protected void CheckOutOfBounds(TimeSpan elapsed)
        {
            if (!BoundsCheck)
                return;
            Rectangle nextBounds;

            // Uses nextState, the position just simulated, rather than the interpolated state read
            // by the BoundingBox property.
            nextBounds = new Rectangle((int)nextState.Position.X + boundingBox.X, (int)nextState.Position.Y + boundingBox.Y, boundingBox.Width, boundingBox.Height);
            if (nextBounds.X < 0 || nextBounds.Y < 0 || nextBounds.X + nextBounds.Width > Room.DefaultWidth
                || nextBounds.Y + nextBounds.Height > Room.DefaultHeight)
            {
                if (onOutOfBoundsEvent != null)
                {
                    onOutOfBoundsEvent(this, nextState.Position);
                }

                OutOfBounds(elapsed);
            }
        }

        protected virtual void OutOfBounds(TimeSpan elapsed)
        {
            if(nextState.Position.X < 0)
                nextState.Position.X = 0;
            if (nextState.Position.Y < 0)
                nextState.Position.Y = 0;

            // Clamping uses the sprite's Width and Height rather than the stored box, so an entity
            // 32 wide is held at an X no greater than Room.DefaultWidth - 32.
            if (nextState.Position.X + Width > Room.DefaultWidth)
                nextState.Position.X = Room.DefaultWidth - Width;
            if (nextState.Position.Y + Height > Room.DefaultHeight)
                nextState.Position.Y = Room.DefaultHeight - Height;
        }

        protected virtual void Accelerate(TimeSpan elapsed)
        {
            if (target.Length() > 0)
            {
                // Thrust adds target * seconds * acceleration. With maxSpeed 100 and Mobile's
                // acceleration of 1000, a 1/60 s step adds about 16.7, reaching the cap after six
                // steps.
                heading += target * (float)elapsed.TotalSeconds * acceleration;
            }
            else // if target is 0,0, decelerate
            {
                if (heading.Length() > 0)
                {
                    // decel in opposite direction
                    Vector2 decel = -heading;

                    if (decel.Length() > 0)
                        decel.Normalize();

                    // Braking that would overshoot sets heading to zero instead of reversing it.
                    // For example, a heading length of 10 against a 16.7 braking step stops at
                    // once.
                    if ((decel * (float)elapsed.TotalSeconds * acceleration).Length() >= heading.Length())
                        heading = Vector2.Zero;
                    else
                        heading += decel * (float)elapsed.TotalSeconds * acceleration;
                }
            }

            // A maxSpeed of zero or less disables the cap.
            if (heading.Length() > maxSpeed && maxSpeed > 0)
            {
                heading.Normalize();
                heading = heading * maxSpeed;
            }
        }
        public virtual void MoveTowards(Vector2 position, bool relative = false)
        {
            // An absolute position is made relative to nextState, the latest simulated position.
            // Either way, target is normalized unless it is zero.
            if (relative)
                target = position;
            else
                target = position - nextState.Position;

            if(target.Length() > 0)
                target.Normalize();
        }
        /// <summary>
        /// Clears only the thrust direction; Accelerate then brakes heading to zero over the
        /// following steps.
        /// </summary>
        public void Stop()
        {
            target = Vector2.Zero;
        }

        public virtual bool CheckCollision(Entity entity)
        {
            if (entity.BoundingBox.Intersects(BoundingBox))
            {
                return true;
            }

            return false;
        }

        public Vector2 GetPosition() { return state.Position; }
        /// <summary>
        /// Sets all three states, so the move is not blended with the old position on the next
        /// Interpolate.
        /// </summary>
        public void SetPosition(Vector2 position)
        {
            state.Position = position;
            nextState.Position = position;
            prevState.Position = position;
        }
        public Vector2 GetCenter()
        {
            return GetPosition() + new Vector2(Width / 2, Height / 2);
        }

        /// <summary>
        /// Lets subclasses raise OnOutOfBounds, since the event's backing field is private to
        /// Entity.
        /// </summary>
        protected virtual void InvokeOnOutOfBounds(Entity entity, Vector2 position)
        {
            if (onOutOfBoundsEvent != null)
                onOutOfBoundsEvent(entity, position);
        }

    }
}
