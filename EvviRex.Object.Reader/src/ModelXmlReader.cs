/*
 * Reads MSFS model XML files, which list a model's glTF LOD files, and merges those glTF models
 * into one Scenery. CanRead accepts an XML file that contains a ModelInfo element. It also accepts
 * a .gltf, .bin or .glb file that has a matching model XML with no parent cfg. The internal
 * ReadFormat maps such a glTF-side file to its XML, then the public ReadFormat does the work. It
 * parses the XML through GetDummyXml, loads the LOD files through the glTF reader into one shared
 * root, applies the Behaviors visibility conditions and sets the GUID. The scenery field holds the
 * model being built, shared by AddObjectModel and SetVisibilityCondition; ReadFormat replaces it
 * on each call and CleanUp clears it.
 */
using EvviRex.FSUtils;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace EvviRex.Object.Reader
{
    public class ModelXmlReader : ObjectReader
    {
        /// <summary>
        /// The Scenery built by the current ReadFormat call; AddObjectModel and
        /// SetVisibilityCondition read and change it, so they only work after ReadFormat has
        /// assigned it.
        /// </summary>
        private Scenery scenery;
        private readonly GlTfReader _glTfReader;

        internal ModelXmlReader(GlTfReader glTfReader) : base(
            false,
            new[] { "xml" },
            new[] { "MSFS Model XML" },
            new[] { Interfaces.ShortFormat.MSFS_MODEL_XML },
            Array.Empty<ObjectProcessorType>(),
            false,
            TextureLayoutStyle.MSFS)
        {
            _glTfReader = glTfReader;
        }

        public override void CleanUp()
        {
            // Releases the glTF reader's state as well, since every LOD is loaded through it.
            _glTfReader.CleanUp();
            scenery = null;
        }

        /// <summary>
        /// Returns true only when the text parses (after the Dummy wrapping) and has a ModelInfo
        /// element directly under the document root. Any exception while reading, such as a missing
        /// file, is turned into false.
        /// </summary>
        public static bool CanReadXml(string filename)
        {
            try
            {
                var doc = GetDummyXml(filename, out _);

                if (doc?.DocumentElement.SelectSingleNode("ModelInfo") != null)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public override bool CanRead(string filename)
        {
            // The extension is lower-cased, so ".XML" and ".xml" are handled alike.
            var ext = Path.GetExtension(filename).ToLower();

            if (ext == ".xml")
            {
                return CanReadXml(filename);
            }

            if (ext == ".gltf" || ext == ".bin" || ext == ".glb")
            {
                // A glTF-side file is claimed only when a model XML is found and that XML has no
                // parent cfg file; in every other case the method returns false.
                if (HasModelXml(filename, out var modelxmlFile) && !CfgReader.HasParentCfgFile(modelxmlFile, out _))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual Scenery ReadFormat(
            string filename,
            string onlyModel,
            List<string> liveries)
        {
            // A new Scenery on every call, so models from an earlier read are never merged into
            // this one.
            scenery = new Scenery();

            RaiseLogEvent($"Started reading file {filename}", Interfaces.EventLogLevel.Debug);

            var document = GetDummyXml(filename, out var error);

            if (document == null)
            {
                if (!string.IsNullOrEmpty(error))
                {
                    RaiseLogEvent(error, Interfaces.EventLogLevel.Warning);
                }

                return null;
            }

            var modelInfo = document.DocumentElement.SelectSingleNode("ModelInfo");
            // A random GUID is the default. When a guid attribute exists, TryParse overwrites it,
            // and an unparseable value leaves Guid.Empty.
            var guid = Guid.NewGuid();
            if (modelInfo != null)
            {
                var guidNode = modelInfo.Attributes.GetNamedItem("guid");
                if (guidNode != null)
                {
                    Guid.TryParse(guidNode.Value, out guid);
                }
            }


            // This function can be called from the FileTypeReader, in which case we should
            // continue reading the model that the right click came from.
            if (File.Exists(onlyModel))
            {
                // When onlyModel names an existing file, only that file is loaded, at LOD 100, and
                // the LODS list is ignored. The internal overload passes string.Empty when it has
                // no single file, and File.Exists is false for that.
                AddObjectModel(onlyModel, 100, liveries);
            }
            else if (modelInfo != null)
            {
                if (modelInfo.SelectSingleNode("LODS") == null)
                {
                    // No LOD node exists - only add the gltf file with the same name 
                    var gltfFile = Path.ChangeExtension(filename, ".gltf");
                    // For example, tree.xml with no LODS loads tree.gltf from the same folder.
                    AddObjectModel(gltfFile, 100, liveries);
                }
                else
                {
                    // LOD sizes from the XML are converted with the resolution from the 3D model
                    // settings.
                    var lodRes = new ObjectModel3DSettingsWrapper().LODResolution;
                    var lodsNode = modelInfo.SelectSingleNode("LODS");
                    var lod = 0;
                    foreach (XmlNode lodNode in lodsNode.SelectNodes("LOD"))
                    {
                        // The default name counts LOD nodes: the third LOD node of tree.xml gives
                        // tree_LOD2.gltf. A ModelFile attribute overrides it and is resolved
                        // against the XML's folder. The counter advances even when a file is
                        // missing.
                        var gltfFile = Path.Combine(Path.GetDirectoryName(filename),
                            string.Format("{0}_LOD{1}.gltf", Path.GetFileNameWithoutExtension(filename), lod));

                        var modelFileNode = lodNode.Attributes.GetNamedItem("ModelFile");
                        if (modelFileNode != null)
                        {
                            gltfFile = Path.Combine(Path.GetDirectoryName(filename), modelFileNode.Value);
                        }

                        // Without minSize or MinSize the LOD stays at 100; when both are present,
                        // the lower-case minSize wins.
                        var minLod = 100;
                        var sizeNode = lodNode.Attributes.GetNamedItem("minSize");
                        var capsSizeNode = lodNode.Attributes.GetNamedItem("MinSize");
                        if (sizeNode != null)
                        {
                            minLod = LodCalculator.MinimumSizeToLOD(Converter.ToDouble(sizeNode.Value, 0d), lodRes);
                        }
                        else if (capsSizeNode != null)
                        {
                            minLod = LodCalculator.MinimumSizeToLOD(Converter.ToDouble(capsSizeNode.Value, 0d), lodRes);
                        }
                        AddObjectModel(gltfFile, minLod, liveries);
                        lod++;
                    }
                }
            }

            // FS2020 has the visibility parameters outside the LOD nodes.
            if (modelInfo != null && modelInfo.SelectSingleNode("Behaviors") != null)
            {
                // Runs after all LODs are merged, because SetVisibilityCondition searches the
                // merged node list by name; run earlier, it would find no nodes.
                ProcessVisibilityConditions(modelInfo.SelectSingleNode("Behaviors"));
            }

            if (scenery.ActiveObjectModel != null)
            {
                // Done after merging, because each LOD file brings its own nodes and attach points
                // into the shared root.
                scenery.ActiveObjectModel.OptimizeSceneGraph();
                scenery.ActiveObjectModel.RemoveDuplicateAttachPoints();

                // Since 1.0.3: GUID is calculated by the GLTF file, but here we join LODS which weren't calculated by GLTF reader and we don't have the special MC nodes there
                scenery.ActiveObjectModel.GUID = guid;
            }
            return scenery;
        }

        /// <summary>
        /// A Component is used only when it has a Node attribute and a Visibility/Parameter child.
        /// A Code child takes priority over a Sim child. Each condition is registered with
        /// ModelDef.Instance, and the name it returns is stored on the matching nodes.
        /// </summary>
        private void ProcessVisibilityConditions(XmlNode behaviors)
        {
            foreach (XmlNode componentNode in behaviors.SelectNodes("Component"))
            {
                var visibilityNode = componentNode.SelectSingleNode("Visibility");
                if (visibilityNode != null)
                {
                    var parameterNode = visibilityNode.SelectSingleNode("Parameter");
                    if (parameterNode != null)
                    {
                        var nodeAttrib = componentNode.Attributes.GetNamedItem("Node");
                        if (nodeAttrib != null)
                        {
                            var nodeName = nodeAttrib.Value;
                            var codeNode = parameterNode.SelectSingleNode("Code");
                            if (codeNode != null)
                            {
                                var name = ModelDef.Instance.AddNewVisibilityCode(codeNode.InnerText);
                                SetVisibilityCondition(nodeName, name);
                            }
                            else
                            {
                                var simNode = parameterNode.SelectSingleNode("Sim");
                                if (simNode != null)
                                {
                                    var simVal = BuildSimCondition(simNode);
                                    var visCondName = ModelDef.Instance.AddNewVisibilitySim(simVal);
                                    SetVisibilityCondition(nodeName, visCondName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins the variable and its units with '#': Variable "LIGHT NAV" and Units "bool" give
        /// "LIGHT NAV#bool", and with no Units just "LIGHT NAV". A Variable child is required.
        /// </summary>
        private string BuildSimCondition(XmlNode simNode)
        {
            var simVarNode = simNode.SelectSingleNode("Variable");
            var simUnitsNode = simNode.SelectSingleNode("Units");
            var sb = new StringBuilder();
            sb.Append(simVarNode.InnerText);
            if (simUnitsNode != null)
            {
                sb.Append($"#{simUnitsNode.InnerText}");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sets the condition on every named node that matches, so a node repeated in several LODs
        /// gets it in each. Does nothing when no model was loaded.
        /// </summary>
        private void SetVisibilityCondition(string nodeName, string visCondName)
        {
            if (scenery.ActiveObjectModel != null)
            {
                foreach (var node in scenery.ActiveObjectModel.NodeList)
                {
                    if (node.HasName && node.Name == nodeName)
                    {
                        node.VisibilityCondition = visCondName;
                    }
                }
            }
        }

        /// <summary>
        /// Files that don't exist are skipped silently. MoveLod moves the glTF reader's LOD 100 to
        /// the requested LOD. The first model loaded creates the container model, which takes that
        /// model's texture layout style. Each LOD root is added as a child of the container root.
        /// Liveries are merged without duplicates.
        /// </summary>
        private void AddObjectModel(string gltfFile, int lod, List<string> liveries)
        {
            if (File.Exists(gltfFile))
            {
                var model = _glTfReader.ReadFormat(gltfFile).ActiveObjectModel;
                model.MoveLod(100, lod);
                if (scenery.ActiveObjectModel == null)
                {
                    scenery.AddItem(new ObjectModel(UpAxis.Undefined, -999));
                    scenery.ActiveObjectModel.TextureLayoutStyle = model.TextureLayoutStyle;
                }
                scenery.ActiveObjectModel.RootNode.AddChild(model.RootNode);
                if (liveries != null)
                {
                    foreach (var images in liveries)
                    {
                        if (!scenery.ActiveObjectModel.Liveries.Contains(images))
                        {
                            scenery.ActiveObjectModel.Liveries.Add(images);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A glTF-side file is read through its model XML with onlyModel set to that file. An XML
        /// file is read with an empty onlyModel, so its LODS list decides what loads.
        /// </summary>
        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            var ext = Path.GetExtension(filename).ToLower();
            if (ext == ".gltf" || ext == ".bin" || ext == ".glb")
            {
                HasModelXml(filename, out var modelFile);
                return ReadFormat(modelFile, filename, liveries);
            }
            return ReadFormat(filename, string.Empty, liveries);
        }

        /// <summary>
        /// Every line is trimmed and rejoined with a newline, so indentation and trailing spaces,
        /// including those inside multi-line text, are dropped before parsing.
        /// </summary>
        private static string ReadXmlFile(string filename)
        {
            var sr = new StreamReader(filename);
            var sb = new StringBuilder();
            

            while (!sr.EndOfStream)
            {
                var line = sr.ReadLine().Trim();
                sb.AppendLine(line);
            }
            sr.Close();
            return sb.ToString();
        }

        /// <summary>
        /// Wraps the content so ModelInfo sits under a Dummy root. For example,
        /// "&lt;ModelInfo&gt;…&lt;/ModelInfo&gt;" becomes
        /// "&lt;Dummy&gt;&lt;ModelInfo&gt;…&lt;/ModelInfo&gt;&lt;/Dummy&gt;", and callers then find
        /// ModelInfo with a relative SelectSingleNode from DocumentElement.
        /// </summary>
        private static string EnsureOneRoot(string xmlString)
        {
            if (xmlString.Contains("<ModelInfo"))
            {
                xmlString = xmlString.Replace("<ModelInfo", "<Dummy><ModelInfo");
                xmlString += "</Dummy>";
            }
            return xmlString;
        }

        public static string ReplaceCommonMistakes(string xml)
        {
            // This is a number of things that you can some times see in the Model XML files
            // where some of them were done without Microsofts knwoledge or a bug in their exporter.
            xml = xml.Replace("&&", "&amp;&amp;");
            // The order matters. "a && b " first becomes "a &amp;&amp; b ", and this second pass
            // then finds no "& " to escape again. An existing "&amp;" matches neither pattern and
            // is left as is.
            xml = xml.Replace("& ", "&amp; ");
            return xml;
        }

        /// <summary>
        /// Steps run in order: read and trim, wrap in Dummy, escape ampersands, parse. A parse
        /// failure returns null with a message. Exceptions from reading the file are raised before
        /// the try block, so they reach the caller.
        /// </summary>
        private static XmlDocument GetDummyXml(string filename, out string errorMessage)
        {
            var xmlString = ReadXmlFile(filename);
            xmlString = EnsureOneRoot(xmlString);


            xmlString = ReplaceCommonMistakes(xmlString);


            errorMessage = "";
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xmlString);
                return doc;
            }
            catch (Exception ex)
            {
                errorMessage = "Model XML is not valid, model might not fully load: " + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Search order: a same-named .xml beside the file, then any .xml in the folder whose LODS
        /// reference this file name, then the path cut at the first "_LOD" plus ".xml". For
        /// example, C:\m\tree_LOD1.gltf finds C:\m\tree.xml. A bare file name with no folder only
        /// gets the first check.
        /// </summary>
        public static bool HasModelXml(string filename, out string modelXmlFile)
        {
            var checkFile = Path.ChangeExtension(filename, "xml");
            if (File.Exists(checkFile))
            {
                modelXmlFile = checkFile;
                return true;
            }

            if (Path.GetDirectoryName(filename) != string.Empty)
            {
                var gltfName = Path.GetFileName(filename);

                foreach (var file in Directory.GetFiles(Path.GetDirectoryName(filename), "*.xml"))
                {
                    if (ModelXmlContainsModel(file, gltfName))
                    {
                        modelXmlFile = file;
                        return true;
                    }
                }
                //check for LOD
                if (filename.Contains("_LOD"))
                {
                    var idx = filename.IndexOf("_LOD");
                    checkFile = $"{filename.Substring(0, idx)}.xml";
                    if (File.Exists(checkFile))
                    {
                        modelXmlFile = checkFile;
                        return true;
                    }
                }
            }
            modelXmlFile = null;
            return false;
        }

        /// <summary>
        /// Compares each LOD's ModelFile attribute to the file name with exact, case-sensitive
        /// equality. An XML that fails to parse, or has no ModelInfo or LODS, gives false.
        /// </summary>
        private static bool ModelXmlContainsModel(string xmlFile, string gltfName)
        {
            var doc = GetDummyXml(xmlFile, out var error);

            if (doc != null)
            {
                var modelInfo = doc.DocumentElement.SelectSingleNode("ModelInfo");
                if (modelInfo != null)
                {
                    if (modelInfo.SelectSingleNode("LODS") != null)
                    {
                        foreach (XmlNode lod in modelInfo.SelectSingleNode("LODS").SelectNodes("LOD"))
                        {
                            var modelFileNode = lod.Attributes.GetNamedItem("ModelFile");
                            if (modelFileNode != null && modelFileNode.Value == gltfName)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
