using System.Xml.Linq;

namespace Indigo.Framework.Xml
{
    public static class XElementIntegralAttributeToValue
    {
        /// <summary>
        /// Returns defaultValue when the attribute is missing.
        /// </summary>
        public static int AttributeToInt(this XElement ele, string name, int defaultValue)
        {
            return ele.AttributeToInt(name) ?? defaultValue;
        }
    }
}
