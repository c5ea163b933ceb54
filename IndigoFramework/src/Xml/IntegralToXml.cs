/*
 * Numbers and booleans make a round trip through XML here. Each ToXml overload passes its CLR type
 * name to Element, which builds the element and hands the name to AddNameTo. The To* extension
 * methods read the value attribute back through the matching AttributeTo* readers.
 */
using System.Xml.Linq;

namespace Indigo.Framework.Xml
{
    /// <summary>
    /// Writes a primitive as an element named after its CLR type, the names XmlExtensions.Parse
    /// reads, with the value in a value attribute; the To* readers read it back.
    /// </summary>
    public static class IntegralToXml
    {
        private static XElement Element(string type, object value, string name)
        {
            // XAttribute formats the value with XmlConvert, so numbers do not depend on the
            // culture (1.5, never 1,5) and booleans come out as lowercase true or false.
            var el = new XElement(type, new XAttribute("value", value));
            el.AddNameTo(name);
            return el;
        }

        public static XElement ToXml(int value, string name = null)
        {
            return Element("Int32", value, name);
        }

        public static XElement ToXml(long value, string name = null)
        {
            return Element("Int64", value, name);
        }

        public static XElement ToXml(float value, string name = null)
        {
            return Element("Single", value, name);
        }

        public static XElement ToXml(double value, string name = null)
        {
            return Element("Double", value, name);
        }

        public static XElement ToXml(bool value, string name = null)
        {
            return Element("Boolean", value, name);
        }

        public static int ToInt(this XElement ele)
        {
            // The element's name is not checked, only its value attribute. When the reader gives
            // null, .Value throws InvalidOperationException instead of returning a default.
            return ele.AttributeToInt("value").Value;
        }

        public static long ToLong(this XElement ele)
        {
            return ele.AttributeToLong("value").Value;
        }

        public static float ToFloat(this XElement ele)
        {
            return ele.AttributeToFloat("value").Value;
        }

        public static double ToDouble(this XElement ele)
        {
            return ele.AttributeToDouble("value").Value;
        }

        public static bool ToBool(this XElement ele)
        {
            return ele.AttributeToBool("value").Value;
        }
    }
}
