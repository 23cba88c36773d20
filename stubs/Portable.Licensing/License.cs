// Stand-in for Portable.Licensing: reads the fields of an XML licence file (Type, Expiration, Customer, ProductFeatures,
// LicenseAttributes). It cannot verify a signature, so Validate()...Signature(key) always reports a failure and no
// licence is ever valid.
using System.Globalization;
using System.Xml.Linq;
using Portable.Licensing.Validation;

namespace Portable.Licensing
{
    public enum LicenseType
    {
        Trial,
        Standard
    }

    public class Customer
    {
        public string Name { get; set; }
        public string Email { get; set; }
    }

    /// <summary>Named values of one licence section; Get returns null for a name that is absent.</summary>
    public class LicenseAttributes
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal LicenseAttributes(XElement section, string itemName)
        {
            if (section == null) return;
            foreach (XElement item in section.Elements(itemName))
                values[(string)item.Attribute("name") ?? string.Empty] = item.Value;
        }

        public string Get(string name)
        {
            return values.TryGetValue(name, out string value) ? value : null;
        }
    }

    public class License
    {
        public LicenseType Type { get; private set; }
        public DateTime Expiration { get; private set; }
        public Customer Customer { get; private set; }
        public LicenseAttributes ProductFeatures { get; private set; }
        public LicenseAttributes AdditionalAttributes { get; private set; }

        /// <summary>Reads a licence file: a License element holding the fields as child elements.</summary>
        public static License Load(Stream stream)
        {
            XElement root = XDocument.Load(stream).Root;
            if (root == null || root.Name.LocalName != "License") throw new FormatException("Not a licence file.");
            XElement customer = root.Element("Customer");
            string expiration = (string)root.Element("Expiration");
            return new License
            {
                Type = (LicenseType)Enum.Parse(typeof(LicenseType), (string)root.Element("Type") ?? nameof(LicenseType.Trial), true),
                Expiration = expiration == null ? DateTime.MaxValue : DateTime.Parse(expiration, CultureInfo.InvariantCulture),
                Customer = new Customer { Name = (string)customer?.Element("Name"), Email = (string)customer?.Element("Email") },
                ProductFeatures = new LicenseAttributes(root.Element("ProductFeatures"), "Feature"),
                AdditionalAttributes = new LicenseAttributes(root.Element("LicenseAttributes"), "Attribute")
            };
        }

        public ValidationChain Validate()
        {
            return new ValidationChain(this);
        }
    }
}
