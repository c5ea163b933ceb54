/*
 * Extension methods that read a named attribute into a caller's variable, converting with the
 * invariant culture. When the attribute is absent, the variable keeps its prior value, so callers
 * preload defaults.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Indigo.Framework.Xml
{
    public static class XElementIntegralAttributeByRef
    {
        public static void AttributeToInt(this XElement ele, string name, ref int value)
        {
            XAttribute att = ele.Attribute(name);
            // A missing attribute leaves value untouched. A present but unparsable or out-of-range
            // value throws from Convert rather than keeping the default.
            if (att != null)
            {
                value = Convert.ToInt32(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
            }
        }

        public static void AttributeToLong(this XElement ele, string name, ref long value)
        {
            XAttribute att = ele.Attribute(name);
            if (att != null)
            {
                value = Convert.ToInt64(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
            }
        }

        public static void AttributeToFloat(this XElement ele, string name, ref float value)
        {
            XAttribute att = ele.Attribute(name);
            if (att != null)
            {
                value = Convert.ToSingle(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
            }
        }

        public static void AttributeToDouble(this XElement ele, string name, ref double value)
        {
            XAttribute att = ele.Attribute(name);
            if (att != null)
            {
                // Invariant culture means a dot is always the decimal separator, so "1.5" parses
                // the same on every machine locale.
                value = Convert.ToDouble(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
            }
        }

        public static void AttributeToBool(this XElement ele, string name, ref bool value)
        {
            XAttribute att = ele.Attribute(name);
            if (att != null)
            {
                // Accepts "true" or "false" in any letter case; a string such as "1" throws
                // instead.
                value = Convert.ToBoolean(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
            }
        }

        public static void AttributeToString(this XElement ele, string name, ref string value)
        {
            XAttribute att = ele.Attribute(name);
            if (att != null)
            {
                // Copied as is, so an empty attribute overwrites the default with an empty string.
                value = ele.Attribute(name).Value;
            }
        }
    }
}
