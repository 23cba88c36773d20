/*
 * Reads and writes a BuildingDefinition as XML, matching child element names to public property
 * names by reflection. Saving builds a fresh document under a BuildingDefinition root. It writes
 * one BuildingPolygon element per polygon, then one element per feature named after its runtime
 * type. Loading walks the root's children and dispatches BuildingPolygon, Dormer and Chimney to
 * readers that create the object, set each recognised property from the element text and add it to
 * the definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using EvviRex.Geometry;
using EvviRex.Utils;

namespace EvviRex.Object.Building;

/// <summary>
/// Summary description for BuildingDefinitionXmlSerializer.
/// </summary>
public class BuildingDefinitionXmlSerializer : BaseXmlSerializer
{
	public void Save(BuildingDefinition definition, string filename)
	{
		// A new document per call keeps nodes from an earlier save out of this one; ToXml builds
		// into this field, so it must be assigned first.
		_xmlDocument = new XmlDocument();
		ToXml(definition);
		_xmlDocument.Save(filename);
	}

	public BuildingDefinition Load(string filename)
	{
		BuildingDefinition buildingDefinition = new BuildingDefinition();

		XmlNode root = Initialize(filename, "BuildingDefinition");
		foreach (XmlNode node in root.ChildNodes)
		{
			switch (node.Name)
			{
				case "BuildingPolygon":
					ReadBuildingPolygon(buildingDefinition, node);
					break;
				case "Dormer":
					ReadDormer(buildingDefinition, node);
					break;
				case "Chimney":
					ReadChimney(buildingDefinition, node);
					break;
				// Unknown root-level elements throw, unlike unknown children inside a polygon or
				// feature, which the readers skip.
				default:
					throw new NotSupportedException("Element " + node.Name + " is not supported.");
			}
		}

		return buildingDefinition;
	}

	private static void ReadBuildingPolygon(BuildingDefinition buildingDefinition, XmlNode polygonNode)
	{
		BuildingPolygon polygon = new BuildingPolygon();

		foreach (XmlNode node in polygonNode.ChildNodes)
		{
			// EdgeProperties is matched by name before reflection because it holds a nested list
			// of EdgeProperty elements rather than a single value.
			if (node.Name == "EdgeProperties")
			{
				ReadEdgeProperties(node, polygon);
			}
			else
			{
				PropertyInfo info = polygon.GetType().GetProperty(node.Name);

				if (info != null)
				{
					// Vertex lists are rebuilt through AddVertex one vertex at a time instead of
					// assigning the property.
					if (info.PropertyType == typeof(List<Vector3D>))
						ReadListVertex(node, polygon);
					else
					{
						object value = GetNodeObject(typeof(BuildingPolygon), node.Name, node.InnerText);
						info.SetValue(polygon, value);
					}
				}
			}
		}

		buildingDefinition.AddPolygon(polygon);
	}

	private static void ReadDormer(BuildingDefinition buildingDefinition, XmlNode dormerNode)
	{
		Dormer dormer = new Dormer();

		foreach (XmlNode node in dormerNode.ChildNodes)
		{
			PropertyInfo info = dormer.GetType().GetProperty(node.Name);

			if (info != null)
			{
				// Vector3D properties are parsed from comma-separated text by ReadVector; all
				// other types go through the base class's GetNodeObject.
				if (info.PropertyType == typeof(Vector3D))
				{
					Vector3D value = ReadVector(node);
					info.SetValue(dormer, value);
				}
				else
				{
					object value = GetNodeObject(typeof(Dormer), node.Name, node.InnerText);
					info.SetValue(dormer, value);
				}
			}
		}

		buildingDefinition.AddFeature(dormer);
	}

	private static void ReadChimney(BuildingDefinition buildingDefinition, XmlNode chimneyNode)
	{
		Chimney chimney = new Chimney();

		foreach (XmlNode node in chimneyNode.ChildNodes)
		{
			PropertyInfo info = chimney.GetType().GetProperty(node.Name);

			if (info != null)
			{
				if (info.PropertyType == typeof(Vector3D))
				{
					Vector3D value = ReadVector(node);
					info.SetValue(chimney, value);
				}
				else
				{
					object value = GetNodeObject(typeof(BuildingPolygon), node.Name, node.InnerText);
					info.SetValue(chimney, value);
				}
			}
		}

		buildingDefinition.AddFeature(chimney);
	}

	private static void ReadEdgeProperties(XmlNode properties, BuildingPolygon polygon)
	{
		// Edge properties are matched to edges by position: the nth EdgeProperty element updates
		// polygon.GetEdgeProperties(n), so the file must list them in edge order. ToXml writes
		// EdgeProperties after every other polygon element, so in saved files the vertices are
		// already added when this runs.
		int index = 0;

		// Read each individual edge property and put it in the given
		// property container.
		foreach (XmlNode propertyNode in properties.ChildNodes)
		{
			ReadEdgeProperty(propertyNode, polygon, index);
			index++;
		}
	}

	private static void ReadEdgeProperty(XmlNode propertyNode, BuildingPolygon polygon, int index)
	{
		foreach (XmlNode node in propertyNode.ChildNodes)
		{
			PropertyInfo info = typeof(EdgeProperties).GetProperty(node.Name);

			// Unrecognised child names are ignored, so extra elements inside an EdgeProperty do
			// not fail the load.
			if (info != null)
			{
				object value = GetNodeObject(typeof(EdgeProperties), node.Name, node.InnerText);
				info.SetValue(polygon.GetEdgeProperties(index), value);
			}
		}
	}

	private static void ReadListVertex(XmlNode vertices, BuildingPolygon polygon)
	{
		// Each child holds one vertex as "x,y,z" text; no closing copy of the first vertex is
		// appended here.
		foreach (XmlNode node in vertices.ChildNodes)
			polygon.AddVertex(new Vertex(ReadVector(node)));
	}

	private static Vector3D ReadVector(XmlNode vertex)
	{
		string[] parts = vertex.InnerText.Split(',');
		return new Vector3D(Convert.ToDouble(parts[0]), Convert.ToDouble(parts[1]), Convert.ToDouble(parts[2]));
	}

	private void ToXml(BuildingDefinition definition)
	{
		XmlNode rootNode = _xmlDocument.CreateNode(XmlNodeType.Element, "BuildingDefinition", null);

		// Polygons are written before features; Load accepts them in any order because it
		// dispatches on each element's name.
		for (int i = 0; i < definition.NumberOfPolygons(); i++)
			rootNode.AppendChild(ToXml(definition.GetPolygon(i)));

		foreach (BuildingFeature feature in definition.GetFeatures())
			rootNode.AppendChild(ToXml(feature));

		_xmlDocument.AppendChild(rootNode);
	}

	private XmlNode ToXml(BuildingPolygon polygon)
	{
		XmlNode polygonNode = _xmlDocument.CreateNode(XmlNodeType.Element, "BuildingPolygon", null);

		foreach (PropertyInfo info in polygon.GetType().GetProperties())
		{
			// NumberOfVertices and Edges are not written, and null values are skipped before
			// ToString is called on them.
			if (info.Name == "NumberOfVertices" ||
				info.Name == "Edges" ||
				info.GetValue(polygon) == null)
				continue;

			// Vertex lists become one child element per vertex; every other property is written as
			// its ToString text, which GetNodeObject must be able to convert back on load.
			if (info.GetValue(polygon) is List<Vector3D>)
				WriteListVector3D(polygonNode, info.Name, info.GetValue(polygon) as List<Vector3D>);
			else
				AddChildNode(polygonNode, info.Name, info.GetValue(polygon).ToString());
		}

		WriteEdgeProperties(polygonNode, polygon.GetEdgeProperties());

		return polygonNode;
	}

	private XmlNode ToXml(BuildingFeature feature)
	{
		// The element name is the runtime type name, so only Dormer and Chimney features produce
		// names that Load accepts.
		XmlNode featureNode = _xmlDocument.CreateNode(XmlNodeType.Element, feature.GetType().Name, null);

		foreach (PropertyInfo info in feature.GetType().GetProperties())
		{
			// These three properties are never written, so loading never sets them from the file.
			if (info.Name =="RenderClosed" ||
				info.Name == "PerpendicularDirection" ||
				info.Name == "CenterPosition" ||
				info.GetValue(feature) == null)
				continue;

			AddChildNode(featureNode, info.Name, info.GetValue(feature).ToString());
		}

		return featureNode;
	}

	private void WriteEdgeProperties(XmlNode node, IList<EdgeProperties> edgeProperties)
	{
		XmlNode propertiesNode = AddChildNode(node, "EdgeProperties", null);

		foreach (EdgeProperties properties in edgeProperties)
			WriteEdgeProperties(propertiesNode, properties);
	}

	private void WriteEdgeProperties(XmlNode node, EdgeProperties edgeProperties)
	{
		XmlNode propertyNode = AddChildNode(node, "EdgeProperty", null);

		// Every public property is written under its own name, which is the name ReadEdgeProperty
		// looks up.
		foreach (PropertyInfo info in edgeProperties.GetType().GetProperties())
			AddChildNode(propertyNode, info.Name, info.GetValue(edgeProperties).ToString());
	}

	private void WriteListVector3D(XmlNode node, string propertyName, List<Vector3D> list)
	{
		XmlNode vertexNode = AddChildNode(node, propertyName, null);

		// Polygon.Vertices repeats the first vertex at the end; that closing copy is not written.
		for (int i = 0; i < list.Count-1; i++)
			AddChildNode(vertexNode, "Vertex", list[i].ToString());
	}
}
