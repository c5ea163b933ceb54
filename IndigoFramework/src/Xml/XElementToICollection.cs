/*
 * Fills collections from the child elements of an XElement, one item per child in document order.
 * A child becomes either a new T read through its own FromXml, or an int, long, float, double or
 * bool from the matching element conversion. Items are appended and the collection is never
 * cleared first, so any existing contents stay.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Indigo.Framework.Integration;
using Indigo.Framework.Xna;

using Microsoft.Xna.Framework;

namespace Indigo.Framework.Xml
{
    public static class XElementToICollection
    {
        /// <summary>
        /// Activator.CreateInstance&lt;T&gt; needs T to have a public parameterless constructor.
        /// The value returned by FromXml is what gets added, not the fresh instance, so struct
        /// types such as Vector2I add their filled copy.
        /// </summary>
        public static void FromXml<T>(this ICollection<T> collection, XElement ele) where T : IXmlSerializable<T>
        {
            foreach (XElement item in ele.Elements())
            {
                collection.Add(Activator.CreateInstance<T>().FromXml(item));
            }
        }

        /// <summary>
        /// Only the target's element type picks the overload; the child element names themselves
        /// are never checked.
        /// </summary>
        public static void ToCollection(this XElement ele, ICollection<int> target)
        {
            foreach (XElement item in ele.Elements())
            {
                target.Add(item.ToInt());
            }
        }

        public static void ToCollection(this XElement ele, ICollection<long> target)
        {
            foreach (XElement item in ele.Elements())
            {
                target.Add(item.ToLong());
            }
        }

        public static void ToCollection(this XElement ele, ICollection<float> target)
        {
            foreach (XElement item in ele.Elements())
            {
                target.Add(item.ToFloat());
            }
        }

        public static void ToCollection(this XElement ele, ICollection<double> target)
        {
            foreach (XElement item in ele.Elements())
            {
                target.Add(item.ToDouble());
            }
        }

        public static void ToCollection(this XElement ele, ICollection<bool> target)
        {
            foreach (XElement item in ele.Elements())
            {
                target.Add(item.ToBool());
            }
        }
    }
}
