using System.ComponentModel;
using System.Xml;

namespace EvviRex.Utils
{
    /// <summary>
    /// Shared helpers of the XML settings serializers: the document being written or read, child
    /// elements, and reading a property value back from its element text.
    /// </summary>
    public class BaseXmlSerializer
    {
        protected XmlDocument _xmlDocument;

        /// <summary>
        /// Loads the file and returns its root element, which must carry the expected name.
        /// </summary>
        protected XmlNode Initialize(string filename, string rootName)
        {
            _xmlDocument = new XmlDocument();
            _xmlDocument.Load(filename);
            XmlNode root = _xmlDocument.DocumentElement;
            if (root == null || root.Name != rootName)
            {
                throw new XmlException($"{filename} has no {rootName} root element.");
            }
            return root;
        }

        /// <summary>
        /// Appends an element, with the text when it is not null, and returns it.
        /// </summary>
        protected XmlNode AddChildNode(XmlNode parent, string name, string value = null)
        {
            XmlNode node = _xmlDocument.CreateElement(name);
            if (value != null)
            {
                node.InnerText = value;
            }
            parent.AppendChild(node);
            return node;
        }

        /// <summary>
        /// Converts element text into the type of the named property of type (enums, numbers,
        /// bools, strings, ...). Numbers are read invariant first, then in the machine's culture,
        /// which ToString() wrote them in. A Point is read back from its ToString() form "{X=1,Y=2}".
        /// </summary>
        protected static object GetNodeObject(Type type, string propertyName, string text)
        {
            Type propertyType = type.GetProperty(propertyName).PropertyType;
            if (propertyType == typeof(Point))
            {
                text = text.Trim('{', '}').Replace("X=", "").Replace("Y=", "");
            }
            // PointF and RectangleF have no converter; their ToString() form is read back here.
            if (propertyType == typeof(PointF))
            {
                return PointUtils.FromStringF(text);
            }
            if (propertyType == typeof(RectangleF))
            {
                return RectangleUtils.FromStringF(text);
            }
            TypeConverter converter = TypeDescriptor.GetConverter(propertyType);
            try
            {
                return converter.ConvertFromInvariantString(text);
            }
            catch (Exception e) when (e is FormatException || e.InnerException is FormatException)
            {
                return converter.ConvertFromString(text);
            }
        }
    }
}
