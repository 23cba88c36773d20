using EvviRex.FSUtils;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// Reads a model XML by wrapping its ModelInfo element in a Dummy root, then loads each
    /// referenced glTF file as one level of detail into a single object model.
    /// </summary>
    public class ModelXmlReader : ISceneryReader, TransmitEventLogMessage
    {
        private Scenery scenery;
        public event EventLogMessage EventLogMessage;

        public ModelXmlReader()
        {
            // Registration lets the event distributor pick up log messages, and the finalizer
            // undoes it. While that registry holds the reader, the finalizer cannot run.
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~ModelXmlReader()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// Messages are dropped when nobody is subscribed, so logging never throws for a reader
        /// used on its own.
        /// </summary>
        private void RaiseEventLogMessage(string message, EventLogLevel level)
        {
            if (EventLogMessage != null)
                EventLogMessage(message, "ModelXmlReader", DateTime.Now, level);
        }

        public void CleanUp()
        {
            scenery = null;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanRead(string filename)
        {
            // The extension check keeps other file types out of the XML parse. The extension is
            // lower-cased, so ".XML" is also accepted.
            if (Path.GetExtension(filename).ToLower() == ".xml")
            {
                try
                {
                    XmlDocument xmlDoc = GetDummyXml(filename);
                    if (xmlDoc != null)
                    {
                        XmlNode modelInfo = xmlDoc.DocumentElement.SelectSingleNode("ModelInfo");
                        // Any well-formed XML without a ModelInfo element under the root is
                        // rejected, so other XML files in the same folder are not claimed.
                        return modelInfo != null;
                    }
                }
                catch
                {
                    // A file that cannot be opened or read counts as unreadable instead of
                    // aborting reader selection.
                    return false;
                }
            }
            return false;
        }

        public virtual Scenery Read(string filename, string onlyModel, bool calledFromCfg)
        {
            string parentCfg;
            // See if there is a parent CFG
            if (!calledFromCfg && CFGReader.HasParentCfgFile(filename, out parentCfg))
            {
                // Delegate to the CFG reader
                CFGReader cfgReader = new CFGReader();
                return cfgReader.Read(parentCfg, filename, onlyModel);
            }
            this.scenery = new Scenery();
            this.scenery.Path = filename;

            RaiseEventLogMessage("Started reading file " + filename, EventLogLevel.Info);
            XmlDocument xmlDoc = GetDummyXml(filename);
            if (xmlDoc == null)
            {
                // An unparsable file gives null rather than an empty scenery, and no "Finished"
                // message is logged.
                return null;
            }
            XmlNode modelInfo = xmlDoc.DocumentElement.SelectSingleNode("ModelInfo");
            // A fresh GUID is used when the guid attribute is missing. If the attribute is present
            // but invalid, TryParse sets the GUID to Guid.Empty rather than keeping the fresh one.
            Guid modelGuid = Guid.NewGuid();
            if (modelInfo != null)
            {
                XmlNode guidAttribute = modelInfo.Attributes.GetNamedItem("guid");
                if (guidAttribute != null)
                {
                    Guid.TryParse(guidAttribute.Value, out modelGuid);
                }
            }
            // An explicit model file replaces the LODS list and is loaded at the full LOD of 100.
            if (File.Exists(onlyModel))
            {
                // High detail model found
                AddObjectModel(onlyModel, 100);
            }
            else if (modelInfo != null && modelInfo.SelectSingleNode("LODS") == null)
            {
                // Find the corresponding GLTF file
                string gltfFile = Path.ChangeExtension(filename, ".gltf");
                // With no LODS element, the glTF beside the XML with the same base name is used,
                // for example model.xml becomes model.gltf.
                AddObjectModel(gltfFile, 100);
            }
            else
            {
                // This branch is also reached when ModelInfo is null, and
                // modelInfo.SelectSingleNode would then throw.
                int minSize;
                double LODResolution = new ObjectModel3DSettingsWrapper().LODResolution;

                XmlNode lodsNode = modelInfo.SelectSingleNode("LODS");
                int index = 0;
                foreach (XmlNode lodNode in lodsNode.SelectNodes("LOD"))
                {
                    // The default name follows position, not any attribute. The third LOD of
                    // tree.xml is tree_LOD2.gltf in the same folder.
                    string gltfFile = Path.Combine(Path.GetDirectoryName(filename), string.Format("{0}_LOD{1}.gltf", Path.GetFileNameWithoutExtension(filename), index));
                    XmlNode modelFile = lodNode.Attributes.GetNamedItem("ModelFile");
                    if (modelFile != null)
                    {
                        // A ModelFile attribute overrides the positional name and is resolved
                        // relative to the XML's folder.
                        gltfFile = Path.Combine(Path.GetDirectoryName(filename), modelFile.Value);
                    }
                    // A LOD without a size attribute gets 100, the same value used for the
                    // single-model cases.
                    minSize = 100;
                    XmlNode minSizeNode = lodNode.Attributes.GetNamedItem("minSize");
                    XmlNode MinSizeNode = lodNode.Attributes.GetNamedItem("MinSize");
                    if (minSizeNode != null)
                    {
                        minSize = LODCalculator.MinimumSizeToLOD(Convert.ToDouble(minSizeNode.Value, CultureInfo.InvariantCulture), LODResolution);                        
                    }
                    else if (MinSizeNode != null)
                    {
                        minSize = LODCalculator.MinimumSizeToLOD(Convert.ToDouble(MinSizeNode.Value, CultureInfo.InvariantCulture), LODResolution);
                    }
                    AddObjectModel(gltfFile, minSize);
                    index++;
                }
            }
            // Visibility is applied after every LOD has been merged, so that node names from all
            // LODs can be matched.
            if (modelInfo != null && modelInfo.SelectSingleNode("Behaviors") != null && scenery.ActiveObjectModel != null)
            {
                ProcessVisibilityConditions(modelInfo.SelectSingleNode("Behaviors"));
            }
            // Stays null when no glTF file existed, and in that case the scenery is returned
            // without a model.
            if (scenery.ActiveObjectModel != null)
            {
                // Identity is set after the merge, so the result carries the XML's GUID and name
                // instead of those of any glTF file.
                scenery.ActiveObjectModel.OptimizeSceneGraph();
                scenery.ActiveObjectModel.GUID = modelGuid;
                scenery.ActiveObjectModel.FilePath = filename;
                scenery.ActiveObjectModel.Name = Path.GetFileNameWithoutExtension(filename);
            }

            RaiseEventLogMessage("Finished reading file " + filename, EventLogLevel.Info);
            return this.scenery;
        }

        /// <summary>
        /// Process the visibility conditions.
        /// </summary>
        /// <param name="behaviors">The behaviors section</param>
        private void ProcessVisibilityConditions(XmlNode behaviors)
        {
            // A Component without a Node attribute throws at GetNamedItem(...).Value. When a
            // Parameter holds both, Code takes precedence over Sim.
            foreach (XmlNode componentNode in behaviors.SelectNodes("Component"))
            {
                XmlNode visibilityNode = componentNode.SelectSingleNode("Visibility");
                if (visibilityNode != null)
                {
                    XmlNode paramNode = visibilityNode.SelectSingleNode("Parameter");
                    if (paramNode != null)
                    {
                        string nodeName = componentNode.Attributes.GetNamedItem("Node").Value;
                        XmlNode codeNode = paramNode.SelectSingleNode("Code");
                        if (codeNode != null)
                        {
                            // Now find or add a new visibility tag
                            string visCondName = ModelDef.Instance.AddNewVisibilityCode(codeNode.InnerText);
                            // Every scene node with that name gets the same condition, so names
                            // repeated across LODs are all covered.
                            SetVisibilityCondition(nodeName, visCondName);
                        }
                        else
                        {
                            XmlNode simNode = paramNode.SelectSingleNode("Sim");
                            if (simNode != null)
                            {
                                string visCondName = BuildSimCondition(simNode);
                                //Find or add a new visibility tag
                                string tag = ModelDef.Instance.AddNewVisibilitySim(visCondName);
                                SetVisibilityCondition(nodeName, tag);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Build a sim condition
        /// </summary>
        /// <param name="simNode">The sim node</param>
        /// <returns>The condition</returns>
        private string BuildSimCondition(XmlNode simNode)
        {
            // The result is the variable name, with "#" and the unit appended when a unit is
            // given. For example, Variable X with Units Y gives "X#Y". A missing Variable element
            // throws.
            XmlNode varNode = simNode.SelectSingleNode("Variable");
            XmlNode unitsNode = simNode.SelectSingleNode("Units");
            StringBuilder sb = new StringBuilder();
            sb.Append(varNode.InnerText);
            if (unitsNode != null)
                sb.Append("#" + unitsNode.InnerText);
            return sb.ToString();
        }

        /// <summary>
        /// Set the visibility condition on a node by name
        /// </summary>
        /// <param name="nodeName">The node name</param>
        /// <param name="visCondName">The condition</param>
        private void SetVisibilityCondition(string nodeName, string visCondName)
        {
            // Assumes at least one model was loaded. With no model, ActiveObjectModel is null and
            // this loop throws.
            foreach (SceneGraphNode node in scenery.ActiveObjectModel.NodeList)
            {
                if (node.HasName && node.Name == nodeName)
                {
                    node.VisibilityCondition = visCondName;
                }
            }
        }

        /// <summary>
        /// Add a GLTF model file to the scenery object
        /// </summary>
        /// <param name="gltfFile">The file</param>
        /// <param name="lod">The LOD</param>
        private void AddObjectModel(string gltfFile, int lod)
        {
            // A missing file is skipped silently, so that LOD simply does not appear.
            if (File.Exists(gltfFile))
            {
                glTFReader reader = new glTFReader();
                ObjectModel other = reader.Read(gltfFile, false).ActiveObjectModel;
                // The glTF reader produces its model at LOD 100, and this moves that content to
                // the LOD requested from the XML.
                other.MoveLOD(100, lod);
                if (this.scenery.ActiveObjectModel == null)
                {
                    // This type of model does not have an eds file
                    // We are going to use the EDS object for storing the mode level LODS
                    scenery.AddItem(new ObjectModel(UpAxis.ZAxis, -999));
                }
                this.scenery.ActiveObjectModel.RootNode.AddChild(other.RootNode);
                // Merging several glTF roots can repeat attach point names, and this makes them
                // unique again after each merge.
                this.scenery.ActiveObjectModel.MakeAttachpointNamesUnique();
            }
        }

        /// <summary>
        /// Read the file and return a scenery containing the data
        /// </summary>
        /// <param name="filename">The file</param>
        /// <returns>The scenery</returns>
        public Scenery Read(string filename)
        {
            return Read(filename, string.Empty, false);
        }

        #region Helper functions
        /// <summary>
        /// The XMLs created are not valid XMLs as they miss a document
        /// element. This function will place a dummy tag as document elements.
        /// </summary>
        /// <param name="filename">The filename</param>
        /// <returns>The valid XML document</returns>
        private static XmlDocument GetDummyXml(string filename)
        {
            // The whole file is read into memory line by line, with each line trimmed and joined
            // with line breaks.
            StreamReader sr = new StreamReader(filename);
            string xmlData = string.Empty;
            bool inComment = false;
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine().Trim();
                // Remove comment lines, these can sometimes contain characters that the XML parser does not accept
                // such as an ampersand
                if (inComment || line.StartsWith("<!--"))
                {
                    inComment = !line.Contains("-->");
                }
                else
                {
                    xmlData += line + "\n";
                }
            }
            sr.Close();

            // If the model info element exists, wrap it in a dummy document element
            if (xmlData.Contains("<ModelInfo"))
            {
                // Every occurrence of "<ModelInfo" is prefixed, so the file is expected to contain
                // a single ModelInfo element.
                xmlData = xmlData.Replace("<ModelInfo", "<Dummy><ModelInfo");
                xmlData += "</Dummy>";
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // Clearing the resolver stops external DTDs and entities from being fetched while
                // parsing.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlData);

                return xmlDoc;
            }
            catch
            {
                // Any parse error gives null, and callers treat that as "not a model XML".
                return null;
            }
        }

        /// <summary>
        /// Find the xml file coresponding to model loaded in FSX
        /// </summary>
        /// <param name="filename">The filename of the loaded file</param>
        /// <returns>Path to the correct XML file</returns>
        public static string GetModelXml(string filename)
        {
            // Lookups run in this order: same-name XML, then any XML whose LOD list names this
            // glTF, then the base name before "_LOD". The first match wins.
            string stdXmlFile = Path.ChangeExtension(filename, "xml");
            if (File.Exists(stdXmlFile))
            {
                return stdXmlFile;
            }
            // Try to find another XML file that has a ModelFile attribute that mmatches gltf name
            string gltfName = Path.GetFileName(filename);
            // Every XML in the folder is parsed, so this can be slow in large folders.
            foreach (string xmlFile in Directory.GetFiles(Path.GetDirectoryName(filename), "*.xml"))
            {
                if (ModelXmlContainsModel(xmlFile, gltfName))
                {
                    return xmlFile;
                }
            }
            // If this is a LOD file try to find the base XML
            if (filename.Contains("_LOD"))
            {
                int index = filename.IndexOf("_LOD");
                // Everything from the first "_LOD" onward is cut off, for example
                // C:\m\tree_LOD1.gltf becomes C:\m\tree.xml. The search uses the full path, so a
                // folder name that contains "_LOD" is cut there as well.
                stdXmlFile = string.Format("{0}.xml", filename.Substring(0, index));
                if (File.Exists(stdXmlFile))
                {
                    return stdXmlFile;
                }
            }

            return null;
        }

        /// <summary>
        /// See if a model XML is for the associated gltf file
        /// </summary>
        /// <param name="xmlFile">The xml file</param>
        /// <param name="gltfName">Name of the gltf file</param>
        /// <returns>True if the gltf is contained in the xml file</returns>
        private static bool ModelXmlContainsModel(string xmlFile, string gltfName)
        {
            XmlDocument xmlDoc = GetDummyXml(xmlFile);
            if (xmlDoc != null)
            {
                XmlNode modelInfo = xmlDoc.DocumentElement.SelectSingleNode("ModelInfo");
                if (modelInfo != null && modelInfo.SelectSingleNode("LODS") != null)
                {
                    foreach (XmlNode lodNode in modelInfo.SelectSingleNode("LODS").SelectNodes("LOD"))
                    {
                        XmlNode modelFile = lodNode.Attributes.GetNamedItem("ModelFile");
                        // The match is exact and case-sensitive against the file name only, not
                        // against a path.
                        if (modelFile != null && modelFile.Value == gltfName)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        #endregion

        public bool HasParentReader()
        {
            return false;
        }

        public string[] GetExtension()
        {
            return new string[] { "xml" };
        }

        public string[] GetDescription()
        {
            return new string[] { "MSFS Model XML" };
        }
    }
}
