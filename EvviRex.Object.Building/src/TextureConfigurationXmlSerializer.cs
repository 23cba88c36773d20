/*
 * Reads and writes a TextureConfiguration as XML through the BaseXmlSerializer helpers and the
 * shared _xmlDocument. Saving builds a TextureConfiguration root holding one Group element per
 * group, each with a Name and its BuildingTexture elements. Loading walks the same shape and fills
 * BuildingTexture properties by reflection, matching element names to property names. Lists of
 * TextureSemantic are written as Item elements holding Position and Type, and are read back the
 * same way.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using EvviRex.Utils;

namespace EvviRex.Object.Building;

public class TextureConfigurationXmlSerializer : BaseXmlSerializer
{
    public void Save(TextureConfiguration textureConfiguration, string filename)
    {
        // A fresh document for each save keeps earlier saves on this instance out of the output.
        _xmlDocument = new XmlDocument();
        ToXml(textureConfiguration);
        _xmlDocument.Save(filename);
    }

    public static bool IsValid(string filename)
    {
        try
        {
            XmlDocument document = new XmlDocument();
            document.Load(filename);
            // Any load or parse exception, including a missing file, counts as not valid; only the
            // root element name is checked, not the content.
            return document.DocumentElement?.Name == nameof(TextureConfiguration);
        }
        catch
        {
            return false;
        }
    }

    public TextureConfiguration Load(string filename)
    {
        TextureConfiguration textureConfiguration = new TextureConfiguration();
        XmlNode root = Initialize(filename, nameof(TextureConfiguration));
        foreach (XmlNode groupNode in root.ChildNodes)
        {
            // Each group element needs a Name child. A group with no BuildingTexture children is
            // not recreated, since groups only come into being through AddTexture.
            string groupName = groupNode.SelectSingleNode("Name").InnerText;
            foreach (XmlNode node in groupNode.ChildNodes)
            {
                // Skips the Name element and anything else not named BuildingTexture.
                if (node.Name == nameof(BuildingTexture))
                {
                    textureConfiguration.AddTexture(ReadBuildingTexture(node), groupName);
                }
            }
        }

        return textureConfiguration;
    }

    private static BuildingTexture ReadBuildingTexture(XmlNode textureNode)
    {
        BuildingTexture texture = new BuildingTexture();
        var type = typeof(BuildingTexture);
        foreach (XmlNode property in textureNode.ChildNodes)
        {
            // Windows holds bare rectangles that all become Window semantics in Semantics, and
            // WindowOffset is stored as SemanticOffset; both element names differ from the
            // properties they fill.
            if (property.Name == "Windows")
            {
                List<TextureSemantic> nodeObject = ReadListRectangleF(property);
                texture.GetType().GetProperty("Semantics")!.SetValue(texture, nodeObject);
            }
            else if (property.Name == "WindowOffset")
            {
                texture.GetType().GetProperty("SemanticOffset")!.SetValue(texture, PointUtils.FromStringF(property.InnerText));
            }
            else
            {
                // Element names with no matching public property are ignored. List properties use
                // the Item format, and every other property goes through GetNodeObject with the
                // element text.
                PropertyInfo propertyInfo = texture.GetType().GetProperty(property.Name);
                if (propertyInfo != null)
                {
                    if (propertyInfo.PropertyType == typeof(List<TextureSemantic>))
                    {
                        List<TextureSemantic> list = ReadListTextureSemantic(property);
                        propertyInfo.SetValue(texture, list);
                    }
                    else
                    {
                        object nodeObject = GetNodeObject(type, property.Name, property.InnerText);
                        propertyInfo.SetValue(texture, nodeObject);
                    }
                }
            }
        }

        return texture;
    }

    private static List<TextureSemantic> ReadListRectangleF(XmlNode property)
    {
        List<TextureSemantic> semantics = new List<TextureSemantic>();
        foreach (XmlNode child in property.ChildNodes)
        {
            semantics.Add(new TextureSemantic(RectangleUtils.FromStringF(child.InnerText), TextureSemanticType.Window));
        }

        return semantics;
    }

    private static List<TextureSemantic> ReadListTextureSemantic(XmlNode property)
    {
        List<TextureSemantic> list = new List<TextureSemantic>();
        foreach (XmlNode child in property.ChildNodes)
        {
            list.Add(ReadTextureSemantic(child));
        }

        return list;
    }

    private static TextureSemantic ReadTextureSemantic(XmlNode property)
    {
        XmlNode positionNode = property.SelectSingleNode(nameof(TextureSemantic.Position));
        XmlNode typeNode = property.SelectSingleNode(nameof(TextureSemantic.Type));
        // Both the Position and Type children must exist, and Type must be a TextureSemanticType
        // name.
        return new TextureSemantic(RectangleUtils.FromStringF(positionNode.InnerText), Enum.Parse<TextureSemanticType>(typeNode.InnerText));
    }

    private void ToXml(TextureConfiguration textureConfiguration)
    {
        XmlNode root = _xmlDocument.CreateNode(XmlNodeType.Element, nameof(TextureConfiguration), null);
        foreach (var group in textureConfiguration.Textures)
        {
            XmlNode groupNode = AddChildNode(root, "Group", null);
            AddChildNode(groupNode, "Name", group.Key);
            foreach (BuildingTexture buildingTexture in group.Value)
            {
                groupNode.AppendChild(ToXml(buildingTexture));
            }
        }

        // The root is attached only after all groups are built.
        _xmlDocument.AppendChild(root);
    }

    private XmlNode ToXml(BuildingTexture texture)
    {
        XmlNode textureNode = _xmlDocument.CreateNode(XmlNodeType.Element, nameof(BuildingTexture), null);

        PropertyInfo[] properties = texture.GetType().GetProperties();
        foreach (PropertyInfo property in properties)
        {
            // Null properties are not written, and neither are the size, offset and semantic
            // offset components.
            if (property.GetValue(texture) != null && property.Name != nameof(texture.SizeX) && property.Name != nameof(texture.SizeY) && property.Name != nameof(texture.OffsetX) && property.Name != nameof(texture.OffsetY) && property.Name != nameof(texture.SemanticOffsetX) && property.Name != nameof(texture.SemanticOffsetY))
            {
                if (property.GetValue(texture) is List<TextureSemantic>)
                {
                    WriteTextureSemanticList(textureNode, property.Name, property.GetValue(texture) as List<TextureSemantic>);
                }
                else
                {
                    // Other values are stored with ToString, so reading them back depends on
                    // GetNodeObject parsing that text.
                    AddChildNode(textureNode, property.Name, property.GetValue(texture).ToString());
                }
            }
        }

        return textureNode;
    }

    private void WriteTextureSemanticList(XmlNode textureNode, string propertyName, List<TextureSemantic> list)
    {
        XmlNode listNode = AddChildNode(textureNode, propertyName);
        foreach (TextureSemantic semantic in list)
        {
            WriteTextureSemantic(listNode, semantic);
        }
    }

    private void WriteTextureSemantic(XmlNode listNode, TextureSemantic semantic)
    {
        XmlNode semanticNode = AddChildNode(listNode, "Item");
        // Type is written as the enum name, which Enum.Parse reads back in ReadTextureSemantic.
        AddChildNode(semanticNode, nameof(semantic.Position), semantic.Position.ToString());
        AddChildNode(semanticNode, nameof(semantic.Type), semantic.Type.ToString());
    }
}
