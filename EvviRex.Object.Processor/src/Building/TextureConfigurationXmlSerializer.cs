/*
 * Reads and writes a TextureConfiguration as plain XML: a TextureConfiguration root holds one
 * Group element per group, each with a Name element and one BuildingTexture element per texture.
 * Each texture element has one child per public property, named after that property and holding
 * its text; window rectangles are stored as Item children. Loading maps child names back to
 * properties by reflection, so elements with no matching public property are ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Xml;

using EvviRex.Object.DataModel;
using EvviRex.Utils;

namespace EvviRex.Object.Processor.Building
{
	public class TextureConfigurationXmlSerializer : BaseXmlSerializer
	{
		public void Save(TextureConfiguration textureConfiguration, string filename)
		{
			// A fresh document is made on each save, so each file gets exactly one root.
			_xmlDocument = new XmlDocument();
			ToXml(textureConfiguration);
			_xmlDocument.Save(filename);
		}

		public TextureConfiguration Load(string filename)
		{
			TextureConfiguration textureConfiguration = new TextureConfiguration();

			XmlNode baseNode = Initialize(filename, "TextureConfiguration");
			foreach (XmlNode group in baseNode.ChildNodes)
			{
				// Every group element needs a Name child: SelectSingleNode otherwise returns null
				// and reading InnerText throws.
				string groupName = group.SelectSingleNode("Name").InnerText;

				foreach (XmlNode subNode in group.ChildNodes)
				{
					// Only BuildingTexture children are read, so the Name element is passed over
					// here.
					if (subNode.Name == "BuildingTexture")
					{
						textureConfiguration.AddTexture(ReadBuildingTexture(subNode), groupName);
					}
				}
			}

			return textureConfiguration;
		}

		private BuildingTexture ReadBuildingTexture(XmlNode textureNode)
		{
			// Built with the constructor, so properties missing from the file keep its defaults.
			BuildingTexture texture = new BuildingTexture();

			Type buildingTexture = typeof(BuildingTexture);
			foreach (XmlNode property in textureNode.ChildNodes)
			{
				// GetProperty finds only public properties, so private members such as
				// EmissiveTextureInternal are never set by name.
				PropertyInfo propertyInfo = texture.GetType().GetProperty(property.Name);
				if (propertyInfo != null)
				{
					if(propertyInfo.PropertyType == typeof(List<RectangleF>))
					{
						List<RectangleF> list = ReadListRectangleF(property);
						propertyInfo.SetValue(texture, list);
					}
					else
					{
						object propertyValue = GetNodeObject(buildingTexture, property.Name, property.InnerText);

						propertyInfo.SetValue(texture, propertyValue);
					}
				}
			}

			return texture;
		}

		private static List<RectangleF> ReadListRectangleF(XmlNode property)
		{
			List<RectangleF> rectangles = new List<RectangleF>();

			foreach (XmlNode item in property.ChildNodes)
			{
				// Each Item holds the text that RectangleF.ToString produced in
				// WriteRectangleFList.
				rectangles.Add(RectangleUtils.FromStringF(item.InnerText));
			}
			
			return rectangles;
		}

		private void ToXml(TextureConfiguration textureConfiguration)
		{
			XmlNode root = _xmlDocument.CreateNode(XmlNodeType.Element, "TextureConfiguration", null);
			foreach(var kvp in textureConfiguration.Textures)
			{
				XmlNode groupNode = AddChildNode(root, "Group", null);
				AddChildNode(groupNode, "Name", kvp.Key);
				foreach(BuildingTexture texture in kvp.Value)
				{
					groupNode.AppendChild(ToXml(texture));
				}
			}

			_xmlDocument.AppendChild(root);
		}

		private XmlNode ToXml(BuildingTexture texture)
		{
			XmlNode newNode = _xmlDocument.CreateNode(XmlNodeType.Element, "BuildingTexture", null);
			foreach (PropertyInfo prop in texture.GetType().GetProperties())
			{
				// Null values, such as an unset File or EmissiveTexture, are left out and come
				// back as defaults on load.
				if (prop.GetValue(texture) != null)
				{
					// SizeX, SizeY, OffsetX and OffsetY are skipped because Size and Offset
					// already hold them; DiffuseTexture and the two window-offset parts are still
					// written.
					if (prop.Name == "SizeX") continue;
					if (prop.Name == "SizeY") continue;
					if (prop.Name == "OffsetX") continue;
					if (prop.Name == "OffsetY") continue;

					if (prop.GetValue(texture) is List<RectangleF>)
					{
						WriteRectangleFList(newNode, prop.Name, prop.GetValue(texture) as List<RectangleF>);
					}
					else
					{
						// Other values are written with ToString, so a PointF appears as text in
						// its "{X=…, Y=…}" form.
						AddChildNode(newNode, prop.Name, prop.GetValue(texture).ToString());
					}
				}
			}

			return newNode;
		}

		private void WriteRectangleFList(XmlNode textureNode, string propertyName, List<RectangleF> list)
		{
			var pointNode = AddChildNode(textureNode, propertyName, null);
			foreach (RectangleF rect in list)
			{
				AddChildNode(pointNode, "Item", rect.ToString());
			}
		}
	}
}
