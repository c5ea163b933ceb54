using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace Indigo.Framework.Xml
{
	/// <summary>
	/// Serializes IEnumerable objects to Xml.
	/// </summary>
	public static class IEnumerableToXml
	{
		/// <summary>
		/// Serializes an IEnumerable to Xml using its XmlSerializable interface members.
		/// </summary>
		/// <typeparam name="T">The type of items in the collection. Must implement IXmlSerializable{T}.</typeparam>
		/// <param name="collection">The collection to serialize.</param>
		/// <param name="name">The name to give to the collection.</param>
		/// <returns></returns>
		public static XElement ToXml<T>(this IEnumerable<T> collection, string name = null) where T : IXmlSerializable<T>
		{
			// The element type name is recorded so that readers know how to parse the children.
			// The name is added last, through AddNameTo.
			var ele = new XElement("Enumeration", new XAttribute("valueType", typeof(T).Name));
			foreach (var item in collection)
			{
				ele.Add(item.ToXml());
			}
			ele.AddNameTo(name);
			return ele;
		}

		/// <summary>
		/// Stores an enumeration of Ints.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static XElement ToXml(this IEnumerable<int> collection, string name = null)
		{
			// These overloads mirror the generic one for primitives and write the CLR type name
			// that matches each element type. An empty collection still yields an Enumeration
			// element with no children.
			var ele = new XElement("Enumeration", new XAttribute("valueType", "Int32"));
			foreach (int i in collection)
			{
				ele.Add(IntegralToXml.ToXml(i));
			}
			ele.AddNameTo(name);
			return ele;
		}

		/// <summary>
		/// Stores an enumeration of Longs.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static XElement ToXml(this IEnumerable<long> collection, string name = null)
		{
			var ele = new XElement("Enumeration", new XAttribute("valueType", "Int64"));
			foreach (long l in collection)
			{
				ele.Add(IntegralToXml.ToXml(l));
			}
			ele.AddNameTo(name);
			return ele;
		}

		/// <summary>
		/// Stores an enumeration of Floats.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static XElement ToXml(this IEnumerable<float> collection, string name = null)
		{
			var ele = new XElement("Enumeration", new XAttribute("valueType", "Single"));
			foreach (float f in collection)
			{
				ele.Add(IntegralToXml.ToXml(f));
			}
			ele.AddNameTo(name);
			return ele;
		}

		/// <summary>
		/// Stores an enumeration of Doubles.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static XElement ToXml(this IEnumerable<double> collection, string name = null)
		{
			var ele = new XElement("Enumeration", new XAttribute("valueType", "Double"));
			foreach (double d in collection)
			{
				ele.Add(IntegralToXml.ToXml(d));
			}
			ele.AddNameTo(name);
			return ele;
		}

		/// <summary>
		/// Stores an enumeration of Bools.
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static XElement ToXml(this IEnumerable<bool> collection, string name = null)
		{
			var ele = new XElement("Enumeration", new XAttribute("valueType", "Boolean"));
			foreach (bool b in collection)
			{
				ele.Add(IntegralToXml.ToXml(b));
			}
			ele.AddNameTo(name);
			return ele;
		}
	}
}
