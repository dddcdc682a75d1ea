using System;
using System.Xml;

namespace QualeLio.HelperClasses.XML
{
    public static class XmlHelper
    {
        /// <summary>
        /// The text of the element childName inside parentName, names matched without regard to case: parentName
        /// is the node itself when it bears that name, else the first element of that name within it (in document
        /// order) that holds such a child. "" when there is none.
        /// </summary>
        public static string GetNodeValue(string parentName, string childName, XmlNode node)
        {
            if (node == null)
                return "";
            XmlNode child = FindChild(node, childName);
            if (string.Equals(node.LocalName, parentName, StringComparison.OrdinalIgnoreCase) && child != null)
                return child.InnerText;
            foreach (XmlNode inner in node.ChildNodes)
            {
                if (inner.NodeType != XmlNodeType.Element)
                    continue;
                string value = GetNodeValue(parentName, childName, inner);
                if (value.Length > 0 || (string.Equals(inner.LocalName, parentName, StringComparison.OrdinalIgnoreCase) && FindChild(inner, childName) != null))
                    return value;
            }
            return "";
        }

        private static XmlNode FindChild(XmlNode node, string name)
        {
            foreach (XmlNode child in node.ChildNodes)
                if (child.NodeType == XmlNodeType.Element && string.Equals(child.LocalName, name, StringComparison.OrdinalIgnoreCase))
                    return child;
            return null;
        }
    }
}
