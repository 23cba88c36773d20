/*
 * Converts a TextureFilterChain to and from an XML document whose root holds Steps and Connectors,
 * plus TestImages and TestVectorData when they are non-empty. Steps are written by reflection over
 * each step's public properties, in elements named after their type. They are read back by
 * creating that type from this namespace and setting the properties whose names match. Connectors
 * are stored as index quadruples into the step list, so the step order on load must match the
 * order on save. Only the file names of test images are stored; TextureFilterChain handles the
 * image files themselves.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.IO;
using EvviRex.Utils;

namespace EvviRex.scenProc.DataModel.TextureFilter;

public class TextureFilterChainXmlSerializer : BaseXmlSerializer
{
	public void Save(TextureFilterChain textureFilter, String filename)
	{
		// A new document is created for each save, so the shared _xmlDocument field never keeps
		// nodes from an earlier call.
		_xmlDocument = new XmlDocument();
		ToXml(textureFilter);

		_xmlDocument.Save(filename);
	}

	public TextureFilterChain Load(String filename, String folderName = "textureFilter")
	{
		// The new chain already holds the default InputImage and OutputImage at indices 0 and 1,
		// and its constructor clears the temp folder.
		TextureFilterChain textureFilter = new TextureFilterChain(folderName);

		XmlNode documentRoot = Initialize(filename, "TextureFilterChain");
		
		// Children are handled in document order. Connectors index into the steps, so they resolve
		// only if Steps came earlier, which is how ToXml writes them.
		foreach (XmlNode element in documentRoot.ChildNodes)
		{
			switch (element.Name)
			{
				case "Steps":
					// Steps
					ReadSteps(textureFilter, element);

					break;
				case "Connectors":
					// Connectors
					ReadConnectors(textureFilter, element);

					break;
				case "TestImages":
					// TestImages
					foreach (XmlNode testImageNode in element.ChildNodes)
					{
						textureFilter.AddTestImage(testImageNode.InnerText, false);
					}

					break;

				case "TestVectorData":
					// TestVectorData
					foreach (XmlNode testImageNode in element.ChildNodes)
					{
						textureFilter.AddVectorData(testImageNode.InnerText);
					}

					break;
				default:
					// An unknown element aborts the load, and TextureFilterChain.Load turns this
					// into a null result.
					throw new NotSupportedException("Element " + element.Name + " is not supported.");
			}
		}

		return textureFilter;
	}

	private static void ReadConnectors(TextureFilterChain chain, XmlNode connectors)
	{
		foreach (XmlNode connector in connectors.ChildNodes)
		{
			// The text has the form written by AddInputConnectors: source step, target step,
			// source output, target input. For 0;2;0;1, input 1 of step 2 is fed from output 0 of
			// step 0.
			String[] values = connector.InnerText.Split(';');

			Int32 chainIndex = Int32.Parse(values[0]);
			Int32 outStepIndex = Int32.Parse(values[1]);
			Int32 connectorIndex = Int32.Parse(values[2]);
			Int32 inStepIndex = Int32.Parse(values[3]);

			chain.GetDetectionSteps()[outStepIndex].InputConnectors[inStepIndex].ConnectedOutputConnector =
				chain.GetDetectionSteps()[chainIndex].OutputConnectors[connectorIndex];
		}
	}

	private void ReadSteps(TextureFilterChain chain, XmlNode steps)
	{
		foreach (XmlNode step in steps.ChildNodes)
		{
			// The element name is the step's class name. A name not found in this namespace leaves
			// type null, and Activator.CreateInstance then throws.
			Type type = Type.GetType("EvviRex.scenProc.DataModel.TextureFilter." + step.Name);

			Step stepObject = Activator.CreateInstance(type) as Step;

			// A deprecated step that names a successor is replaced by a fresh instance of the
			// successor class. The saved properties below are applied to it by name, and names it
			// lacks are skipped.
			if (stepObject.Deprecated() && !String.IsNullOrEmpty(stepObject.ReplacedBy()))
			{
				// create object if this class was replaced by a different one
				type = Type.GetType("EvviRex.scenProc.DataModel.TextureFilter." + stepObject.ReplacedBy());
				stepObject = Activator.CreateInstance(type) as Step;
			}

			// iterate over properties
			foreach (XmlNode property in step.ChildNodes)
			{
				// Properties missing from the step type are ignored, so files with extra or
				// renamed properties still load.
				PropertyInfo propertyInfo = stepObject.GetType().GetProperty(property.Name);
				if (propertyInfo != null)
				{
					if (propertyInfo.PropertyType == typeof(List<String>))
					{
						List<String> values = ReadListString(property);
						propertyInfo.SetValue(stepObject, values);
					}
					else if (propertyInfo.PropertyType == typeof(List<Int32>))
					{
						List<Int32> values = ReadListInt(property);
						propertyInfo.SetValue(stepObject, values);
					}
					else if (propertyInfo.PropertyType == typeof(Dictionary<String, List<SamplePoint>>))
					{
						Dictionary<String, List<SamplePoint>> values = ReadDictListPoint(property);
						propertyInfo.SetValue(stepObject, values);
					}
					else if (propertyInfo.PropertyType == typeof(Color))
					{
						// Hex ARGB as written by ToXml. FFFF0000 parses to -65536, which is opaque
						// red.
						propertyInfo.SetValue(stepObject, Color.FromArgb(Int32.Parse(property.InnerText, NumberStyles.AllowHexSpecifier)));
					}
					else if (propertyInfo.PropertyType == typeof(float[]))
					{
						float[] values = ReadFloatArray(property);
						propertyInfo.SetValue(stepObject, values);
					}
					else
					{
						// Any other type is converted from text by the base class, using the step
						// type (the successor type if the step was replaced) and the property
						// name.
						dynamic propertyValue = GetNodeObject(type, property.Name, property.InnerText);
						propertyInfo.SetValue(stepObject, propertyValue);
					}
				}
			}

			AddStepToChain(chain, stepObject);
		}
	}

	/// <summary>
	/// Saved input and output steps are not added. Their position and name are copied onto the
	/// chain's defaults instead, so the loaded list keeps the saved order as long as the saved list
	/// also began with InputImage and OutputImage.
	/// </summary>
	private static void AddStepToChain(TextureFilterChain chain, Step step)
	{
		if (step is InputImage)
		{
			chain.InputImage.Position = step.Position;
			chain.InputImage.Name = step.Name;
		}
		else if (step is OutputImage)
		{
			chain.OutputImage.Position = step.Position;
			chain.OutputImage.Name = step.Name;
		}
		else
		{
			chain.AddDetectionStep(step);
		}
	}

	private static float[] ReadFloatArray(XmlNode property)
	{
		// Values are separated by semicolons, matching the String.Join in ToXml.
		String[] values = property.InnerText.Split(';');

		float[] imageArray = new float[values.Length];

		for (Int32 v_i = 0; v_i < values.Length; v_i++)
		{
			imageArray[v_i] = Single.Parse(values[v_i]);
		}

		return imageArray;
	}

	private static List<String> ReadListString(XmlNode property)
	{
		List<String> values = new List<string>();

		foreach (XmlNode item in property.ChildNodes)
		{
			values.Add(item.InnerText);
		}

		return values;
	}

	private static List<Int32> ReadListInt(XmlNode property)
	{
		List<Int32> values = new List<int>();

		foreach (XmlNode item in property.ChildNodes)
		{
			values.Add(Convert.ToInt32(item.InnerText));
		}

		return values;
	}

	/// <summary>
	/// Each child element's name is a dictionary key and holds SamplePoint children. A repeated key
	/// name makes Add throw.
	/// </summary>
	private static Dictionary<String, List<SamplePoint>> ReadDictListPoint(XmlNode property)
	{
		Dictionary<String, List<SamplePoint>> values = new Dictionary<string, List<SamplePoint>>();

		foreach (XmlNode item in property.ChildNodes)
		{
			String key = item.Name;

			values.Add(key, new List<SamplePoint>());

			foreach (XmlNode samplePointNode in item.ChildNodes)
			{
				values[key].Add(ReadSamplePoint(samplePointNode));
			}
		}

		return values;
	}

	/// <summary>
	/// Expects the X, Y and Class child elements written by WriteSamplePoint. If one is missing,
	/// SelectSingleNode returns null and the load fails.
	/// </summary>
	private static SamplePoint ReadSamplePoint(XmlNode item)
	{
		return new SamplePoint(
			Convert.ToInt32(item.SelectSingleNode("X").InnerText),
			Convert.ToInt32(item.SelectSingleNode("Y").InnerText),
			Convert.ToInt32(item.SelectSingleNode("Class").InnerText));
	}

	private void ToXml(TextureFilterChain textureFilter)
	{
		XmlNode documentRoot = _xmlDocument.CreateNode(XmlNodeType.Element, "TextureFilterChain", null);

		// Steps are written before Connectors because Load resolves connector indices against the
		// steps it has already read.
		XmlNode steps = base.AddChildNode(documentRoot, "Steps", null);

		foreach (Step detectionStep in textureFilter.GetDetectionSteps())
		{
			steps.AppendChild(this.ToXml(detectionStep));
		}

		XmlNode connectors = base.AddChildNode(documentRoot, "Connectors", null);

		AddInputConnectors(connectors, textureFilter);

		// TestImages and TestVectorData are written only when non-empty, and Load accepts their
		// absence.
		if (textureFilter.GetTestImages().Count > 0)
		{
			// add test images
			XmlNode testimages = base.AddChildNode(documentRoot, "TestImages", null);

			foreach (String testImage in textureFilter.GetTestImages())
			{
				// GetTestImages returns temp-folder paths, so only the file name is stored. On
				// load, AddTestImage rebuilds the entry from it.
				base.AddChildNode(testimages, "TestImage", Path.GetFileName(testImage));
			}
		}

		if (textureFilter.GetTestVectors().Count > 0)
		{
			// add test vector data
			XmlNode testvectors = base.AddChildNode(documentRoot, "TestVectorData", null);

			foreach (String testVector in textureFilter.GetTestVectors())
			{
				base.AddChildNode(testvectors, "VectorData", testVector);
			}
		}

		_xmlDocument.AppendChild(documentRoot);
	}

	private XmlNode ToXml(Step step)
	{
		// The element is named after the runtime type, which ReadSteps looks up in this namespace.
		XmlNode rootNode = _xmlDocument.CreateNode(XmlNodeType.Element, step.GetType().Name, null);

		foreach (PropertyInfo propertyInfo in step.GetType().GetProperties())
		{
			// Connector and chain properties are skipped because links are stored separately under
			// Connectors. Null values are not written, so on load those properties keep their
			// constructor defaults.
			if (propertyInfo.Name != "NumberOfInputConnectors"
			    && propertyInfo.Name != "NumberOfOutputConnectors"
			    && propertyInfo.Name != "InputConnectors"
			    && propertyInfo.Name != "OutputConnectors"
			    && propertyInfo.Name != "Chain"
		        && propertyInfo.GetValue(step) != null)
			{
				// Each branch here mirrors a branch in ReadSteps, so supporting a new property
				// type needs changes on both sides.
				if (propertyInfo.GetValue(step) is List<String>)
				{
					WriteListPoint(rootNode, propertyInfo.Name, propertyInfo.GetValue(step) as List<String>);
				}
				else if (propertyInfo.GetValue(step) is List<Int32>)
				{
					WriteListInt(rootNode, propertyInfo.Name, propertyInfo.GetValue(step) as List<Int32>);
				}
				else if (propertyInfo.GetValue(step) is Dictionary<String, List<SamplePoint>>)
				{
					WriteDictPointList(rootNode, propertyInfo.Name, propertyInfo.GetValue(step) as Dictionary<String, List<SamplePoint>>);
				}
				else if (propertyInfo.GetValue(step) is Color)
				{
					Color c = (Color)propertyInfo.GetValue(step);
					base.AddChildNode(rootNode, propertyInfo.Name, c.ToArgb().ToString("X"));
				}
				else if (propertyInfo.GetValue(step) is float[])
				{
					float[] f = propertyInfo.GetValue(step) as float[];
					String joinedString = String.Join(";", f);
					base.AddChildNode(rootNode, propertyInfo.Name, joinedString);
				}
				else
				{
					// Every other value is stored with ToString and parsed back by GetNodeObject
					// when loading.
					base.AddChildNode(rootNode, propertyInfo.Name, propertyInfo.GetValue(step).ToString());
				}
			}
		}

		return rootNode;
	}

	private void WriteDictPointList(XmlNode stepNode, String propertyName, Dictionary<String, List<SamplePoint>> dict)
	{
		XmlNode propertyNode = base.AddChildNode(stepNode, propertyName, null);
		
		foreach (KeyValuePair<String, List<SamplePoint>> kvp in dict)
		{
			// Keys become element names, because ReadDictListPoint reads them back from item.Name.
			XmlNode dictKeyNode = base.AddChildNode(propertyNode, kvp.Key, null);

			foreach (var item in kvp.Value)
			{
				this.WriteSamplePoint(dictKeyNode, item);	
			}
		}
	}

	private void WriteSamplePoint(XmlNode parent, SamplePoint samplePoint)
	{
		XmlNode node = _xmlDocument.CreateNode(XmlNodeType.Element, "SamplePoint", null);
		parent.AppendChild(node);
		base.AddChildNode(node, "X", samplePoint.X.ToString());
		base.AddChildNode(node, "Y", samplePoint.Y.ToString());
		base.AddChildNode(node, "Class", samplePoint.Class.ToString());
	}

	private void WriteListPoint(XmlNode stepNode, String propertyName, List<String> list)
	{
		XmlNode propertyNode = base.AddChildNode(stepNode, propertyName, null);

		foreach (string point in list)
		{
			base.AddChildNode(propertyNode, "Item", point);
		}
	}

	private void WriteListInt(XmlNode stepNode, String propertyName, List<Int32> list)
	{
		XmlNode propertyNode = base.AddChildNode(stepNode, propertyName, null);

		foreach (Int32 point in list)
		{
			base.AddChildNode(propertyNode, "Item", point.ToString());
		}
	}

	private void AddInputConnectors(XmlNode parentNode, TextureFilterChain textureFilter)
	{
		// stepCounter and inputCounter advance for every step and every input connector, connected
		// or not, so they always equal list positions.
		Int32 stepCounter = 0;
		foreach (Step step in textureFilter.GetDetectionSteps())
		{
			Int32 inputCounter = 0;
			foreach (InputConnector inputConnector in step.InputConnectors)
			{
				if (inputConnector.ConnectedOutputConnector != null)
				{
					Step connectedOutputStep = inputConnector.ConnectedOutputConnector.DetectionStep;
					// Position of the feeding step in the same list; ReadConnectors reads it as
					// values[0].
					Int32 connectedOutputStepIndex = textureFilter.GetDetectionSteps().IndexOf(connectedOutputStep);

					// The output connector is found by reference among the feeding step's outputs.
					Int32 outputIndex = -1;
					for (Int32 i = 0; i < connectedOutputStep.NumberOfOutputConnectors; i++)
					{
						if (connectedOutputStep.OutputConnectors[i] == inputConnector.ConnectedOutputConnector)
						{
							outputIndex = i;
							break;
						}
					}

					base.AddChildNode(parentNode, "Connector", String.Format("{0};{1};{2};{3}", connectedOutputStepIndex, stepCounter, outputIndex, inputCounter));
				}

				inputCounter++;
			}
			
			stepCounter++;
		}
	}
}
