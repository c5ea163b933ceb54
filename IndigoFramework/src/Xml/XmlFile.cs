using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Indigo.Framework.Xml
{
    public static class XmlFile
    {
        /// <summary>
        /// Writes root as the file's root element. With trimEmptyAttributes, attributes with empty
        /// values are left out.
        /// </summary>
        public static void SaveToFile(string file, XElement root, bool trimEmptyAttributes = false)
        {
            if (trimEmptyAttributes)
                root = TrimEmptyAttributes(new XElement(root));
            root.Save(file);
        }

        /// <summary>
        /// Returns null when the file is missing. Otherwise the file's root element comes inside a
        /// new parent element, so callers find it by name with Element.
        /// </summary>
        public static XElement LoadFromFile(string file, bool trimEmptyAttributes = false)
        {
            if (!File.Exists(file))
                return null;
            XElement root = XElement.Load(file);
            if (trimEmptyAttributes)
                TrimEmptyAttributes(root);
            return new XElement("XmlFile", root);
        }

        private static XElement TrimEmptyAttributes(XElement root)
        {
            root.DescendantsAndSelf().Attributes().Where(a => a.Value.Length == 0).Remove();
            return root;
        }
    }
}
