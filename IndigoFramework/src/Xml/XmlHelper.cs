/*
 * Adds a "name" attribute only for a non-null, non-empty name, so unnamed objects serialize
 * without one.
 */
using System;
using System.Xml.Linq;

namespace Indigo.Framework.Xml
{
    public static class XmlHelper
    {
        public static void AddNameTo(this XElement ele, string name)
        {
            if (!String.IsNullOrEmpty(name))
            {
                ele.Add(new XAttribute("name", name));
            }
        }
    }
}
