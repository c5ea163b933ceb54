using System.Xml.Linq;

using Indigo.Framework.Xml;

namespace Indigo.Framework.Xna
{
    /// <summary>
    /// 2D vector of doubles.
    /// </summary>
    public struct Vector2D : Xml.IXmlSerializable<Vector2D>
    {
        public double X;
        public double Y;

        public Vector2D(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// The element name is always "Vector2D", which XmlExtensions.Parse dispatches on.
        /// </summary>
        public XElement ToXml(string name = null)
        {
            var el = new XElement("Vector2D",
                                  new XAttribute("x", X),
                                  new XAttribute("y", Y));
            el.AddNameTo(name);
            return el;
        }

        /// <summary>
        /// Like Vector2I.FromXml: a missing attribute leaves that component unchanged.
        /// </summary>
        public Vector2D FromXml(XElement xml)
        {
            xml.AttributeToDouble("x", ref X);
            xml.AttributeToDouble("y", ref Y);
            return this;
        }
    }
}
