using System.Xml.Linq;

namespace Indigo.Framework.Xml
{
    /// <summary>
    /// A value that writes itself to an element and reads itself back from one.
    /// </summary>
    public interface IXmlSerializable<T>
    {
        XElement ToXml(string name = null);

        /// <summary>
        /// Returns the value read; callers use the return value.
        /// </summary>
        T FromXml(XElement xml);
    }
}
