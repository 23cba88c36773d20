using System.Reflection;
using System.Xml;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.Object.Processor;

/// <summary>
/// The XML serializer to load and save a material processor profile 
/// </summary>
public class MaterialConverterProfileXmlSerializer : BaseXmlSerializer
{
    /// <summary>
    /// Saves to material conversion profile to a new XML.
    /// </summary>
    /// <param name="profile">The profile to save</param>
    /// <param name="filename">The filename to save to.</param>
    public void Save(MaterialConverterProfile profile, string filename)
    {
        // A fresh document per save, so the serializer can be reused without old nodes carrying
        // over.
        _xmlDocument = new XmlDocument();
        ToXml(profile);
        _xmlDocument.Save(filename);
    }

    /// <summary>
    /// Loads the material converter profile from the file.
    /// </summary>
    /// <param name="filename">The filename for the new material profile.</param>
    /// <returns>The loaded material profile.</returns>
    public MaterialConverterProfile Load(string filename)
    {
        var profile = new MaterialConverterProfile();
        // The root element is expected to be "MaterialConverterProfile".
        var docElement = Initialize(filename, "MaterialConverterProfile");
        var childNodes = docElement.ChildNodes;
        foreach (XmlNode node in childNodes)
        {
            switch (node.Name)
            {
                case "Name":
                    profile.Name = node.InnerText;
                    break;
                case "TextureLayoutStyle":
                    profile.TextureLayoutStyle = Enum.Parse<TextureLayoutStyle>(node.InnerText);
                    break;
                case "IsPbrMaterial":
                    profile.IsPbrMaterial = Convert.ToBoolean(node.InnerText);
                    break;
                case "TexturedMaterialWhiteColor":
                    profile.TexturedMaterialWhiteColor = Convert.ToBoolean(node.InnerText);
                    break;
                case "MaterialConverterTexture":
                    ReadMaterialConverterTexture(profile, node);
                    break;
                // Any unknown element aborts the whole load, unlike the texture and channel
                // readers, which skip unknown names.
                default:
                    throw new NotSupportedException("Element " + node.Name + " is not supported.");
            }
        }

        return profile;
    }

    /// <summary>
    /// Reads the material converter texture and put it in the profile.
    /// </summary>
    /// <param name="profile">The material converter profile.</param>
    /// <param name="textureNode">The texture node in the file.</param>
    private static void ReadMaterialConverterTexture(MaterialConverterProfile profile, XmlNode textureNode)
    {
        var texture = new MaterialConverterTexture();

        foreach (XmlNode childNode in textureNode.ChildNodes)
        {
            // Channel elements are handled first, because their values are nested nodes rather
            // than plain text.
            if (childNode.Name == "RedChannel")
            {
                texture.SetChannel(TextureChannel.R, ReadMaterialConverterTextureChannel(childNode));
            }
            else if (childNode.Name == "GreenChannel")
            {
                texture.SetChannel(TextureChannel.G, ReadMaterialConverterTextureChannel(childNode));
            }
            else if (childNode.Name == "BlueChannel")
            {
                texture.SetChannel(TextureChannel.B, ReadMaterialConverterTextureChannel(childNode));
            }
            else if (childNode.Name == "AlphaChannel")
            {
                texture.SetChannel(TextureChannel.A, ReadMaterialConverterTextureChannel(childNode));
            }
            else
            {
                // Other child elements set a texture property by reflection; names that match no
                // property are skipped quietly.
                var property = texture.GetType().GetProperty(childNode.Name);
                if (property != null)
                {
                    var value = GetNodeObject(
                        typeof(MaterialConverterTexture), childNode.Name, childNode.InnerText);
                    property.SetValue(texture, value);
                }
            }
        }

        // The texture is added even if some channels were absent, so later channel lookups on that
        // texture can throw a missing-key error.
        profile.AddTexture(texture);
    }

    /// <summary>
    /// Read the channel node and parse the value.
    /// </summary>
    /// <param name="channelNode">The channel node where to read the values.</param>
    /// <returns>The new converter texture channel.</returns>
    private static MaterialConverterTextureChannel ReadMaterialConverterTextureChannel(XmlNode channelNode)
    {
        var channel = new MaterialConverterTextureChannel();
        foreach (XmlNode childNode in channelNode.ChildNodes)
        {
            // Channel properties are matched by element name; elements with unknown names are
            // skipped.
            var property = channel.GetType().GetProperty(childNode.Name);
            if (property != null)
            {
                var value = GetNodeObject(
                    typeof(MaterialConverterTextureChannel), childNode.Name, childNode.InnerText);
                property.SetValue(channel, value);
            }
        }

        return channel;
    }

    /// <summary>
    /// Write the material profile to XML.
    /// </summary>
    /// <param name="profile">The profile to write.</param>
    private void ToXml(MaterialConverterProfile profile)
    {
        var node = _xmlDocument.CreateNode(XmlNodeType.Element, "MaterialConverterProfile", null);
        AddChildNode(node, "Name", profile.Name);
        AddChildNode(node, "TextureLayoutStyle", profile.TextureLayoutStyle.ToString());
        AddChildNode(node, "IsPbrMaterial", profile.IsPbrMaterial.ToString());
        AddChildNode(node, "TexturedMaterialWhiteColor", profile.TexturedMaterialWhiteColor.ToString());

        // Index access stays below NumberOfTextures, so the wrap-around in GetTexture never comes
        // into play here.
        for (var i = 0; i < profile.NumberOfTextures; i++)
        {
            node.AppendChild(ToXml(profile.GetTexture(i)));
        }

        _xmlDocument.AppendChild(node);
    }

    /// <summary>
    /// Write the material profile to XML.
    /// </summary>
    /// <param name="texture">The texture to write.</param>
    private XmlNode ToXml(MaterialConverterTexture texture)
    {
        var node = _xmlDocument.CreateNode(XmlNodeType.Element, "MaterialConverterTexture", null);

        // Every public property is written, and the four channel properties become nested
        // elements.
        foreach (var property in texture.GetType().GetProperties())
        {
            if (property.GetValue(texture) != null)
            {
                // A texture whose channel was never set throws when that property is read, because
                // the getter indexes the dictionary.
                if (property.GetValue(texture) is MaterialConverterTextureChannel)
                {
                    WriteMaterialConverterTextureChannel(
                        node, property.Name, property.GetValue(texture) as MaterialConverterTextureChannel);
                }
                else
                {
                    AddChildNode(node, property.Name, property.GetValue(texture).ToString());
                }
            }
        }

        return node;
    }

    /// <summary>
    /// Write the material profile texture channel to XML.
    /// </summary>
    /// <param name="node">The root node of the material profile texture channel.</param>
    /// <param name="propertyName">The texture channel name.</param>
    /// <param name="channel">The texture channel to write.</param>
    private void WriteMaterialConverterTextureChannel(
        XmlNode node, string propertyName, MaterialConverterTextureChannel channel)
    {
        var accessor = AddChildNode(node, propertyName, null);
        foreach (PropertyInfo info in channel.GetType().GetProperties())
        {
            object value = info.GetValue(channel);
            if (value != null)
            {
                var t = info.PropertyType;
                // Values equal to the type's default (false, 0, the first enum value) are left out
                // to keep files short; on load a missing element leaves that same default.
                if (t.IsValueType)
                {
                    object def = Activator.CreateInstance(t);
                    if (value.Equals(def))
                    {
                        continue;
                    }
                }
                else if (t == typeof(string))
                {
                    // An empty AlternativeAttribute is skipped, matching its initial empty value
                    // on load.
                    if (((string)value).Length == 0)
                    {
                        continue;
                    }
                }

                AddChildNode(accessor, info.Name, info.GetValue(channel).ToString());
            }
        }
    }
}
