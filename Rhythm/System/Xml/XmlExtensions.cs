/*
 * Reads an attribute by name. Returns null when the node has no attribute collection, as
 * non-element nodes do, or when that attribute is absent.
 */
using System.Xml;

namespace System.Xml
{
    public static class XmlExtensions
    {
        public static string GetAttributeValue(this XmlNode node, string name)
        {
            if (node.Attributes == null)
            {
                return null;
            }

            XmlAttribute attr = node.Attributes[name];
            if (attr != null)
            {
                return attr.Value;
            }

            return null;
        }
    }
}
