/*
 * Reads a named attribute of an XElement as a nullable int, long, float, double, bool or string,
 * returning null when the attribute is absent. Numeric and bool text is converted with the
 * invariant culture, so the same file reads the same under any locale. Text that is present but
 * not convertible throws from Convert rather than yielding null.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;

namespace Indigo.Framework.Xml
{
	public static class XElementIntegralAttributeToNullable
	{
		public static Nullable<int> AttributeToInt(this XElement ele, string name)
		{
			if (ele.Attribute(name) != null)
				return Convert.ToInt32(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
			else
				return null;
		}

		public static Nullable<long> AttributeToLong(this XElement ele, string name)
		{
			if (ele.Attribute(name) != null)
				return Convert.ToInt64(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
			else
				return null;
		}

		public static Nullable<float> AttributeToFloat(this XElement ele, string name)
		{
			if (ele.Attribute(name) != null)
				return Convert.ToSingle(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
			else
				return null;
		}

		public static Nullable<double> AttributeToDouble(this XElement ele, string name)
		{
			if (ele.Attribute(name) != null)
				return Convert.ToDouble(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
			else
				return null;
		}

		public static Nullable<bool> AttributeToBool(this XElement ele, string name)
		{
			if (ele.Attribute(name) != null)
				return Convert.ToBoolean(ele.Attribute(name).Value, CultureInfo.InvariantCulture);
			else
				return null;
		}

		/// <summary>
		/// Returns the raw attribute text, so a present but empty attribute gives an empty string
		/// while a missing one gives null.
		/// </summary>
		public static string AttributeToString(this XElement ele, string name)
		{
			if (ele.Attribute(name) != null)
				return ele.Attribute(name).Value;
			else
				return null;
		}
	}
}
