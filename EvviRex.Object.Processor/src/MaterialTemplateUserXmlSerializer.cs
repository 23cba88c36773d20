using System.Drawing;
using System.Globalization;
using System.Xml;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.Object.Processor;

/// <summary>
/// The XML serializer to load and save a material template 
/// </summary>
public class MaterialTemplateUserXmlSerializer : BaseXmlSerializer
{
    public void Save(MaterialTemplateUser template, string filename)
    {
        _xmlDocument = new XmlDocument();
        ToXml(template);
        _xmlDocument.Save(filename);
    }

    /// <summary>
    /// Loads the material template from the file.
    /// </summary>
    /// <param name="filename">The filename of the material template.</param>
    /// <returns>The loaded material template.</returns>
    public MaterialTemplateUser Load(string filename)
    {
        var template = new MaterialTemplateUser();
        var docElement = Initialize(filename, "MaterialTemplateUser");
        var childNodes = docElement.ChildNodes;
        foreach (XmlNode node in childNodes)
        {
            switch (node.Name)
            {
                case "Name":
                    template.Name = node.InnerText;
                    break;
                case "Properties":
                    foreach (XmlNode child in node.ChildNodes)
                    {
                        AddProperty(template, child);
                    }

                    break;
                default:
                    throw new NotSupportedException("Element " + node.Name + " is not supported.");
            }
        }

        return template;
    }

    /// <summary>
    /// Add a material property into the template.
    /// </summary>
    /// <param name="template">The material template into which to add the new element.</param>
    /// <param name="property">The XML node with the property name and value.</param>
    private static void AddProperty(MaterialTemplateUser template, XmlNode property)
    {
        object value;
        // Keys ending in "ColorDrawing" hold a Color saved as hex ARGB text, for example FF0000FF
        // for opaque blue.
        if (property.Name.EndsWith("ColorDrawing"))
        {
            var hexColor = int.Parse(property.InnerText, NumberStyles.AllowHexSpecifier);
            value = System.Drawing.Color.FromArgb(hexColor);
        }
        else
        {
            // Other values are parsed by the type of the Material property with that name.
            value = GetNodeObject(typeof(Material), property.Name, property.InnerText);
        }

        template.AddProperty(property.Name, value);
    }

    /// <summary>
    /// Writes the material template into the XML document.
    /// </summary>
    /// <param name="template">The material template to write.</param>
    private void ToXml(MaterialTemplateUser template)
    {
        var node = _xmlDocument.CreateNode(XmlNodeType.Element, "MaterialTemplateUser", null);
        AddChildNode(node, "Name", template.Name);

        var accessor = AddChildNode(node, "Properties", null);
        foreach (var property in template.Properties)
        {
            if (property.Key.EndsWith("ColorDrawing"))
            {
                var colorDrawing = (System.Drawing.Color)property.Value;
                // Written as hex without a prefix so AddProperty can read it back with
                // AllowHexSpecifier.
                AddChildNode(accessor, property.Key, colorDrawing.ToArgb().ToString("X"));
            }
            else
            {
                AddChildNode(accessor, property.Key, property.Value.ToString());
            }
        }

        _xmlDocument.AppendChild(node);
    }
}
