/*
 * Saves and restores a BatchConverter's settings as XML under a BatchConverterSettings root.
 * Scalar settings become text elements, files become File children, and each operator becomes an
 * element named after its class, holding its public property values. Loading clears the
 * converter's files and operators first, then rebuilds each operator through BatchOperatorFactory
 * and sets its properties by reflection. The shared _xmlDocument and the Initialize, AddChildNode
 * and GetNodeObject helpers come from BaseXmlSerializer.
 */
using EvviRex.Utils;
using System;
using System.Reflection;
using System.Xml;
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Object.Processor
{
    public class BatchConverterXmlSerializer : BaseXmlSerializer
    {
        private readonly BatchOperatorFactory _batchOperatorFactory;

        public BatchConverterXmlSerializer(BatchOperatorFactory batchOperatorFactory)
        {
            _batchOperatorFactory = batchOperatorFactory;
        }

        public void Save(BatchConverter batchConverter, string filename)
        {
            // A new document is made for each save, so content from an earlier save is never
            // carried over.
            _xmlDocument = new XmlDocument();
            ToXml(batchConverter);
            _xmlDocument.Save(filename);
        }

        /// <summary>
        /// An unknown element throws NotSupportedException after files and operators are already
        /// cleared and the earlier elements applied, which leaves the converter partly loaded.
        /// </summary>
        public void Load(string filename, BatchConverter batchConverter)
        {
            batchConverter.ClearFiles();
            batchConverter.ClearOperators();
            var root = Initialize(filename, "BatchConverterSettings");
            foreach (XmlNode child in root.ChildNodes)
            {
                switch (child.Name)
                {
                    case "OutputMode":
                        batchConverter.OutputMode = Enum.Parse<BatchOutputMode>(child.InnerText);
                        break;
                    case "OutputFolder":
                        batchConverter.OutputFolder = child.InnerText;
                        break;
                    case "Format":
                        batchConverter.Format = Enum.Parse<ShortFormat>(child.InnerText);
                        break;
                    case "SaveLog":
                        batchConverter.SaveLog = Convert.ToBoolean(child.InnerText);
                        break;
                    case "Files":
                        AddFiles(batchConverter, child);
                        break;
                    case "Operators":
                        AddOperators(batchConverter, child);
                        break;
                    default:
                        throw new NotSupportedException("Element " + child.Name + " is not supported.");
                }
            }
        }

        private static void AddFiles(BatchConverter batchConverter, XmlNode files)
        {
            foreach (XmlNode file in files.ChildNodes)
            {
                batchConverter.AddFile(file.InnerText);
            }
        }

        private void AddOperators(BatchConverter batchConverter, XmlNode operators)
        {
            foreach (XmlNode batchOperatorNode in operators.ChildNodes)
            {
                // The element name is read as a class name in the EvviRex.Object.Processor
                // namespace, matching how ToXml names operator elements.
                var theType = System.Type.GetType("EvviRex.Object.Processor." + batchOperatorNode.Name)!;
                var batchOperator = _batchOperatorFactory.GetBatchOperator(theType);
                foreach (XmlNode p in batchOperatorNode.ChildNodes)
                {
                    // The text is converted by GetNodeObject, given the operator type and property
                    // name, and then assigned to the property of the same name through reflection.
                    var o = GetNodeObject(theType, p.Name, p.InnerText);
                    var info = batchOperator.GetType().GetProperty(p.Name)!;
                    info.SetValue(batchOperator, o);
                }
                batchConverter.AddOperator(batchOperator);
            }
        }

        private void ToXml(BatchConverter batchConverter)
        {
            var root = _xmlDocument.CreateNode(XmlNodeType.Element, "BatchConverterSettings", null)!;
            AddChildNode(root, "OutputMode", batchConverter.OutputMode.ToString());
            AddChildNode(root, "OutputFolder", batchConverter.OutputFolder);
            AddChildNode(root, "Format", batchConverter.Format.ToString());
            AddChildNode(root, "SaveLog", batchConverter.SaveLog.ToString());
            var filesNode = AddChildNode(root, "Files", null);
            foreach (var file in batchConverter.Files)
            {
                AddChildNode(filesNode, "File", file);
            }
            var operatorsNode = AddChildNode(root, "Operators", null);
            foreach (var batchOperator in batchConverter.Operators)
            {
                operatorsNode.AppendChild(ToXml(batchOperator));
            }
            _xmlDocument.AppendChild(root);
        }

        private XmlNode ToXml(IBatchOperator batchOperator)
        {
            // Only the short class name is written; Load adds the namespace back when it resolves
            // the type.
            var node = _xmlDocument.CreateNode(XmlNodeType.Element, batchOperator.GetType().Name, null)!;
            foreach (var info in batchOperator.GetType().GetProperties())
            {
                // AllowMultipleInstances and Description are get-only values set by the
                // constructor, so they are skipped. Null properties are left out and keep their
                // constructor values on load.
                if (info.Name != "AllowMultipleInstances" && info.Name != "Description" && info.GetValue(batchOperator) != null)
                {
                    AddChildNode(node, info.Name, info.GetValue(batchOperator)!.ToString()!);
                }
            }
            return node;
        }
    }
}
