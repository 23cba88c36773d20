// Stand-in for FlightToolkit.SimProp: reads SimProp documents in their XML form. Set and property names match
// case-insensitively, with or without a "Namespace." prefix. The binary form (.spb) is not read: Load throws
// NotSupportedException for it.
using System.Xml.Linq;

namespace FlightToolkit.SimProp
{
    /// <summary>The property definitions folder (PropDefs) that names the sets and properties of a document.</summary>
    public class Symbols
    {
        private Symbols(string folder)
        {
            Folder = folder;
        }

        internal string Folder { get; }

        public static Symbols Load(string propDefsFolder)
        {
            if (!Directory.Exists(propDefsFolder))
                throw new DirectoryNotFoundException(propDefsFolder);
            return new Symbols(propDefsFolder);
        }
    }

    public class Property
    {
        internal Property(string value)
        {
            String = value;
        }

        public string String { get; }
    }

    public class PropertySet
    {
        private readonly XElement _element;

        private PropertySet(XElement element)
        {
            _element = element;
        }

        /// <summary>Loads a document and returns its top set (the first set inside SimBase.Document).</summary>
        public static PropertySet Load(Symbols symbols, string fileName)
        {
            if (string.Equals(Path.GetExtension(fileName), ".spb", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Binary SimProp files are not read: " + fileName);
            XElement root = XDocument.Load(fileName).Root;
            if (Matches(root, "SimBase.Document"))
                root = root.Elements().FirstOrDefault(e => e.HasElements) ?? root;
            return new PropertySet(root);
        }

        public PropertySet GetChildSet(string name)
        {
            return GetChildSets(name).FirstOrDefault();
        }

        public IEnumerable<PropertySet> GetChildSets(string name)
        {
            return _element.Elements().Where(e => Matches(e, name)).Select(e => new PropertySet(e));
        }

        /// <summary>A property is a child element holding text, or an attribute; null when the set has neither.</summary>
        public Property GetChildProperty(string name)
        {
            XElement element = _element.Elements().FirstOrDefault(e => Matches(e, name));
            if (element != null)
                return new Property(element.Value.Trim());
            XAttribute attribute = _element.Attributes().FirstOrDefault(a => NameMatches(a.Name.LocalName, name));
            return attribute == null ? null : new Property(attribute.Value);
        }

        private static bool Matches(XElement element, string name) => NameMatches(element.Name.LocalName, name);

        private static bool NameMatches(string actual, string name) =>
            string.Equals(actual, name, StringComparison.OrdinalIgnoreCase) ||
            actual.EndsWith("." + name, StringComparison.OrdinalIgnoreCase);
    }
}
