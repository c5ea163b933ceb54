/*
 * Converts XNA and System.Drawing values, and TimeSpan, to and from XElements. Parse picks a
 * reader from the element's local name and pairs the result with the element's name attribute, and
 * ParseElements gathers those pairs into a dictionary. Each value type has a ToXml writer and up
 * to three readers. The nullable reader returns null when a required attribute is missing, the
 * default-value overload substitutes its argument, and the ref overload leaves the caller's
 * variable unchanged.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

using Indigo.Framework.Integration;
using Indigo.Framework.Xna;

using Microsoft.Xna.Framework;

namespace Indigo.Framework.Xml
{
    public static class XmlExtensions
    {
        /// <summary>
        /// Each child must carry a name attribute, because a missing one gives a null key, which
        /// the Dictionary indexer rejects. When two children share a name, the later one overwrites
        /// the earlier one.
        /// </summary>
        public static Dictionary<string, object> ParseElements(this XElement root)
        {
            var map = new Dictionary<string, object>();
            if (!root.HasElements)
                return map;

            foreach (XElement ele in root.Elements())
            {
                var prop = ele.Parse();
                map[prop.Key] = prop.Value;
            }
            return map;
        }

        /// <summary>
        /// The key is null when the element has no name attribute. Readers that return a nullable
        /// are boxed, so missing attributes give a null value rather than an exception. For
        /// example, &lt;Vector2 name="pos" x="1" y="2"/&gt; yields ("pos", Vector2(1, 2)), and an
        /// unrecognised element name returns the XElement itself for the caller to handle.
        /// </summary>
        public static KeyValuePair<string, object> Parse(this XElement ele)
        {
            string name = null;
            if (ele.HasAttributes)
            {
                XAttribute attrib = ele.Attribute("name");
                if (attrib != null)
                {
                    name = attrib.Value;
                }
            }

            switch (ele.Name.LocalName)
            {
                case "Rectangle":
                    return new KeyValuePair<string, object>(name, ele.ToRectangle());
                case "Vector2":
                    return new KeyValuePair<string, object>(name, ele.ToVector2());
                case "Int32":
                    return new KeyValuePair<string, object>(name, ele.ToInt());
                case "Int64":
                    return new KeyValuePair<string, object>(name, ele.ToLong());
                case "Single":
                    return new KeyValuePair<string, object>(name, ele.ToFloat());
                case "Double":
                    return new KeyValuePair<string, object>(name, ele.ToDouble());
                case "Boolean":
                    return new KeyValuePair<string, object>(name, ele.ToBool());
                case "Vector2I":
                    // Vector2I.FromXml keeps the existing coordinate when an attribute is absent,
                    // so a missing x or y reads as 0 here.
                    return new KeyValuePair<string, object>(name, (new Vector2I()).FromXml(ele));
                case "Vector2D":
                    return new KeyValuePair<string, object>(name, (new Vector2D()).FromXml(ele));
                case "TimeSpan":
                    return new KeyValuePair<string, object>(name, ele.ToTimeSpan());
                default:
                    return new KeyValuePair<string, object>(name, ele);
            }
        }

        #region Extensions for Microsoft.Xna.Framework.Vector2

        /// <summary>
        /// Writes the element that ToVector2 reads back; applying the optional name is left to
        /// XmlHelper.AddNameTo.
        /// </summary>
        public static XElement ToXml(this Vector2 vector, string name = null)
        {
            var el = new XElement("Vector2",
                                  new XAttribute("x", vector.X),
                                  new XAttribute("y", vector.Y));

            XmlHelper.AddNameTo(el, name);

            return el;
        }

        /// <summary>
        /// Both x and y must be present; an element with only x returns null rather than a partial
        /// vector.
        /// </summary>
        public static Vector2? ToVector2(this XElement ele)
        {
            if (ele.Attribute("x") != null && ele.Attribute("y") != null)
            {
                return new Vector2(ele.AttributeToFloat("x").Value, ele.AttributeToFloat("y").Value);
            }
            return null;
        }

        /// <summary>
        /// For example, &lt;Vector2 x="3"/&gt; lacks y, so defaultValue is returned unchanged.
        /// </summary>
        public static Vector2 ToVector2(this XElement ele, Vector2 defaultValue)
        {
            Vector2? v = ele.ToVector2();
            if (v.HasValue)
                return v.Value;

            return defaultValue;
        }

        /// <summary>
        /// Lets a caller read an element over a value it already holds, keeping that value when the
        /// attributes are absent.
        /// </summary>
        public static void ToVector2(this XElement ele, ref Vector2 value)
        {
            Vector2? v = ele.ToVector2();
            if (v.HasValue)
                value = v.Value;
        }

        #endregion

        #region Rectangle Extensions

        /// <summary>
        /// X and Y are written as left and top. The XNA and System.Drawing overloads write
        /// identical elements, so either one reads back through ToRectangle.
        /// </summary>
        public static XElement ToXml(this Microsoft.Xna.Framework.Rectangle rect, string name = null)
        {
            var el = new XElement("Rectangle",
                                  new XAttribute("left", rect.X),
                                  new XAttribute("top", rect.Y),
                                  new XAttribute("width", rect.Width),
                                  new XAttribute("height", rect.Height));
            XmlHelper.AddNameTo(el, name);

            return el;
        }

        public static XElement ToXml(this System.Drawing.Rectangle rect, string name = null)
        {
            var el = new XElement("Rectangle",
                                  new XAttribute("left", rect.X),
                                  new XAttribute("top", rect.Y),
                                  new XAttribute("width", rect.Width),
                                  new XAttribute("height", rect.Height));
            XmlHelper.AddNameTo(el, name);

            return el;
        }

        /// <summary>
        /// All four attributes are required. For example, left="10" top="20" width="30" height="40"
        /// gives Rect(10, 20, 30, 40).
        /// </summary>
        public static Rect? ToRectangle(this XElement ele)
        {
            if (ele.Attribute("left") != null && ele.Attribute("top") != null && ele.Attribute("width") != null &&
                ele.Attribute("height") != null)
            {
                return
                    new Rect(ele.AttributeToInt("left").Value, ele.AttributeToInt("top").Value, ele.AttributeToInt("width").Value,
                                                  ele.AttributeToInt("height").Value);
            }
            return null;
        }


        /// <summary>
        /// Returning the XNA Rectangle default as a Rect relies on a conversion between the two
        /// types.
        /// </summary>
        public static Rect ToRectangle(this XElement ele, Microsoft.Xna.Framework.Rectangle defaultValue)
        {
            Rect? v = ele.ToRectangle();
            if (v.HasValue)
                return v.Value;

            return defaultValue;
        }

        public static Rect ToRectangle(this XElement ele, System.Drawing.Rectangle defaultValue)
        {
            Rect? v = ele.ToRectangle();
            if (v.HasValue)
                return v.Value;

            return defaultValue;
        }

        /// <summary>
        /// Assigning the Rect result to the ref Rectangle also goes through a conversion, and the
        /// value is left as it was when an attribute is missing.
        /// </summary>
        public static void ToRectangle(this XElement ele, ref Microsoft.Xna.Framework.Rectangle value)
        {
            Rect? v = ele.ToRectangle();
            if (v.HasValue)
                value = v.Value;
        }

        public static void ToRectangle(this XElement ele, ref System.Drawing.Rectangle value)
        {
            Rect? v = ele.ToRectangle();
            if (v.HasValue)
                value = v.Value;
        }

        #endregion

        #region TimeSpan Extensions

        /// <summary>
        /// A null format with the invariant culture gives TimeSpan's constant form, for example 90
        /// minutes becomes "01:30:00", so it parses back the same on any machine.
        /// </summary>
        public static XElement ToXml(this System.TimeSpan time, string name = null)
        {
            var el = new XElement("TimeSpan",
                                  new XAttribute("duration",
                                                 time.ToString(null, CultureInfo.InvariantCulture)));
            XmlHelper.AddNameTo(el, name);
            return el;
        }

        /// <summary>
        /// Null comes back only when duration is absent. A present but malformed value makes
        /// TimeSpan.Parse throw a FormatException instead.
        /// </summary>
        public static System.TimeSpan? ToTimeSpan(this XElement ele)
        {
            if (ele.Attribute("duration") != null)
            {
                return System.TimeSpan.Parse(ele.AttributeToString("duration"), CultureInfo.InvariantCulture);
            }

            return null;
        }

        public static System.TimeSpan ToTimeSpan(this XElement ele, System.TimeSpan defaultValue)
        {
            System.TimeSpan? time = ele.ToTimeSpan();
            if (time.HasValue)
                return time.Value;

            return defaultValue;
        }

        /// <summary>
        /// Leaves value untouched when the element has no duration attribute.
        /// </summary>
        public static void ToTimeSpan(this XElement ele, ref System.TimeSpan value)
        {
            System.TimeSpan? time = ele.ToTimeSpan();
            if (time.HasValue)
                value = time.Value;
        }

        #endregion
    }
}
