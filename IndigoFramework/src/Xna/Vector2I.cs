using System;
using System.Drawing;
using System.Globalization;
using System.Xml.Linq;

using Indigo.Framework.Xna;
using Indigo.Framework.Xml;

using Microsoft.Xna.Framework;

using XnaGame = Microsoft.Xna.Framework.Game;

namespace Indigo.Framework.Xna
{
    /// <summary>
    /// Whole-number 2D vector. It converts implicitly to and from both Point types and implicitly
    /// to Vector2D, but from Vector2 only explicitly, because float to int drops the fraction.
    /// </summary>
    public struct Vector2I : IEquatable<Vector2I>, Xml.IXmlSerializable<Vector2I>
    {
        public int X;
        public int Y;

        public Vector2I(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        public Vector2I(Microsoft.Xna.Framework.Vector2 vector)
        {
            // The cast truncates toward zero, so (2.9, -2.9) becomes (2, -2).
            this.X = (int) vector.X;
            this.Y = (int) vector.Y;
        }

        public Vector2I(Microsoft.Xna.Framework.Vector3 vector)
        {
            // Z is dropped.
            this.X = (int) vector.X;
            this.Y = (int) vector.Y;
        }

        #region Conversion Operators

        /// <summary>
        /// Values above 2^24 can lose precision in float: 16777217 becomes 16777216.
        /// </summary>
        public static explicit operator Microsoft.Xna.Framework.Vector2(Vector2I v)
        {
            return new Microsoft.Xna.Framework.Vector2(v.X, v.Y);
        }

        public static implicit operator Vector2D(Vector2I v)
        {
            return new Vector2D(v.X, v.Y);
        }

        public static explicit operator Vector2I(Microsoft.Xna.Framework.Vector2 v)
        {
            return new Vector2I((int) v.X, (int) v.Y);
        }

        public static implicit operator Microsoft.Xna.Framework.Point(Vector2I v)
        {
            return new Microsoft.Xna.Framework.Point(v.X, v.Y);
        }

        public static implicit operator Vector2I(Microsoft.Xna.Framework.Point v)
        {
            return new Vector2I(v.X, v.Y);
        }

        public static implicit operator System.Drawing.Point(Vector2I v)
        {
            return new System.Drawing.Point(v.X, v.Y);
        }

        public static implicit operator Vector2I(System.Drawing.Point v)
        {
            return new Vector2I(v.X, v.Y);
        }

        #endregion

        #region Comparison and Equality Operators

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Boxing a nullable gives null only when obj was not a Vector2I.
            Vector2I? p = obj as Vector2I?;
            if ((object) p == null)
            {
                return false;
            }
            return (this.X == p.Value.X) && (this.Y == p.Value.Y);
        }

        public bool Equals(Vector2I p)
        {
            if ((object) p == null)
            {
                return false;
            }
            return (this.X == p.X) && (this.Y == p.Y);
        }

        public static bool operator ==(Vector2I a, Vector2I b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (((object) a == null) || ((object) b == null))
            {
                return false;
            }
            // Equality is componentwise.
            return (a.X == b.X) && (a.Y == b.Y);
        }

        public static bool operator !=(Vector2I a, Vector2I b)
        {
            return !(a == b);
        }

        #endregion

        #region Math Operators

        /// <summary>
        /// Performs vector addition on <paramref name="v1"/> and <paramref name="v2"/>.
        /// </summary>
        /// <param name="v1">The first vector to add.</param>
        /// <param name="v2">The second vector to add.</param>
        /// <param name="result">The result of the vector addition.</param>
        public static void Add(ref Vector2I v1, ref Vector2I v2, out Vector2I result)
        {
            // In the default unchecked context, sums wrap: int.MaxValue + 1 becomes int.MinValue.
            result = new Vector2I (v1.X + v2.X, v1.Y + v2.Y);
        }

        /// <summary>
        /// Adds two vectors.
        /// </summary>
        /// <param name="v1">The first vector to add.</param>
        /// <param name="v2">The second vector to add.</param>
        /// <returns>The result of the vector addition.</returns>
        public static Vector2I Add(Vector2I v1, Vector2I v2)
        {
            return new Vector2I (v1.X + v2.X, v1.Y + v2.Y);
        }

        /// <summary>
        /// Inverts the direction of a vector.
        /// </summary>
        /// <param name="value">The source vector.</param>
        /// <param name="result">When the method completes, contains a vector facing in the opposite direction.</param>
        public static void Negate(ref Vector2I value, out Vector2I result)
        {
            result = new Vector2I ();
            // Negating int.MinValue gives int.MinValue again.
            result.X = -value.X;
            result.Y = -value.Y;
        }

        /// <summary>
        /// Inverts the direction of a vector.
        /// </summary>
        /// <param name="value">The source vector.</param>
        /// <returns>A vector facing in the opposite direction.</returns>
        public static Vector2I Negate(Vector2I value)
        {
            return new Vector2I
                       {
                           X = -value.X,
                           Y = -value.Y
                       };
        }

        /// <summary>
        /// Adds two vectors.
        /// </summary>
        /// <param name="v1">The first vector to add.</param>
        /// <param name="v2">The second vector to add.</param>
        /// <returns>The result of the vector addition.</returns>
        public static Vector2I operator +(Vector2I v1, Vector2I v2)
        {
            return new Vector2I
                       {
                           X = v1.X + v2.X,
                           Y = v1.Y + v2.Y
                       };
        }

        /// <summary>
        /// Inverts the direction of a vector.
        /// </summary>
        /// <param name="value">The source vector.</param>
        /// <returns>A vector facing in the opposite direction.</returns>
        public static Vector2I operator -(Vector2I value)
        {
            return new Vector2I
                       {
                           X = -value.X,
                           Y = -value.Y
                       };
        }

        /// <summary>
        /// Subtracts a vector from a vector.
        /// </summary>
        /// <param name="v1">The first vector to subtract.</param>
        /// <param name="v2">The second vector to subtract.</param>
        /// <returns>The result of the vector subtraction.</returns>
        public static Vector2I operator -(Vector2I v1, Vector2I v2)
        {
            return new Vector2I
                       {
                           X = v1.X - v2.X,
                           Y = v1.Y - v2.Y
                       };
        }

        #endregion

        #region Inherited Methods

        public override int GetHashCode()
        {
            // Any vector with X == Y hashes to 0, and (1,2) and (2,1) both hash to 3.
            return X ^ Y;
        }

        public override string ToString()
        {
            // The output depends on the current culture, for example its negative sign, so it is
            // not meant for parsing.
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            return
                string.Format(currentCulture, "{{X:{0} Y:{1}}}", new object[] {this.X.ToString(currentCulture),
                                                                               this.Y.ToString(currentCulture)});
        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// The element name is always "Vector2I", which XmlExtensions.Parse dispatches on. The name
        /// attribute is written only when name is non-empty.
        /// </summary>
        public XElement ToXml(string name = null)
        {
            var el = new XElement("Vector2I",
                                  new XAttribute("x", X),
                                  new XAttribute("y", Y));
            if (!string.IsNullOrEmpty(name))
                el.Add(new XAttribute("name", name));

            return el;
        }

        /// <summary>
        /// This mutates this copy and returns it, so callers must use the return value. A missing
        /// attribute leaves that component unchanged, which is 0 when called on new Vector2I().
        /// </summary>
        public Vector2I FromXml(XElement xml)
        {
            if (xml.Attribute("x") != null)
                X = XElementIntegralAttributeToValue.AttributeToInt(xml, "x", X);

            if (xml.Attribute("y") != null)
                Y = XElementIntegralAttributeToValue.AttributeToInt(xml, "y", Y);

            return this;
        }

        #endregion
    }
}
