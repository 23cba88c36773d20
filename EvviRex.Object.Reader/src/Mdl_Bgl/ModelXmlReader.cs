/*
 * Loads a model XML and its glTF LOD files into one Scenery. GetDummyXml reads the file, applies
 * the ModelXmlFixer passes and parses the result. ReadFormat then fills _attachModelData, loads
 * each LOD's glTF through GlTfReader and hangs every glTF root under one shared container model,
 * applying Behaviors visibility conditions last. _scenery and _attachModelData are instance state
 * shared by these steps. HasModelXml finds the XML that belongs to a glTF, bin or glb file.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using EvviRex.Interfaces.Events;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using EvviRex.Utils.FS;

namespace EvviRex.Object.Reader.Mdl_Bgl;

public class ModelXmlReader : ObjectReader {
    /// <summary>
    /// Target of one ModelAttachment: the model text and an optional name of the node to hang it
    /// under.
    /// </summary>
    private struct AttachModelData {
        public string Model;
        public string AttachToNode;
    }

    private Scenery _scenery;
    private readonly GlTfReader _glTfReader;
    /// <summary>
    /// Keyed by ModelAttachment id; ParseModelAttachments fills it and AddAttachedModels reads it.
    /// </summary>
    private Dictionary<string, AttachModelData> _attachModelData;

    internal ModelXmlReader(GlTfReader glTfReader) :
        base(false, ["xml"],
            ["MSFS Model XML"],
            [Interfaces.Interfaces.ShortFormat.XML_MODEL],
            [ObjectProcessorType.EmissiveTextureWhiteColor, ObjectProcessorType.VerticalFlipDdsTextureMapping],
            false, TextureLayoutStyle.glTF, false, false) {
        _glTfReader = glTfReader;
    }

    internal override void CleanUp() {
        _glTfReader.CleanUp();
        _scenery = null;
    }

    /// <summary>
    /// True only when the repaired XML parses and its Dummy root has a ModelInfo child. A failed
    /// parse, or an exception such as an unreadable file, gives false.
    /// </summary>
    public static bool CanReadXml(string filename) {
        try {
            XmlDocument xmlDocument = GetDummyXml(filename, out _);
            var modelInfoNode = xmlDocument?.DocumentElement?.SelectSingleNode("ModelInfo");
            if (modelInfoNode != null) return true;
        } catch {
            return false;
        }

        return false;
    }

    [DebuggerStepThrough]
    public override bool CanRead(string filename) {
        // A .xml file is tested directly. A glTF, bin or glb file counts only when a companion XML
        // is found and CfgReader.HasParentCfgFile reports no parent cfg for that XML.
        var ext = Path.GetExtension(filename).ToLower();
        if (ext == ".xml") return CanReadXml(filename);

        if (ext is ".gltf" or ".bin" or ".glb") {
            if (HasModelXml(filename, out var xmlFilePath)) {
                if (!CfgReader.HasParentCfgFile(xmlFilePath, out _)) return true;
            }
        }

        return false;
    }

    public Scenery ReadFormat(string filename, string onlyModel,
        List<string> liveries) {
        _scenery = new Scenery();
        RaiseLogEvent($"Started reading file {filename}", EventLogLevel.Information);
        XmlDocument xmlDocument = GetDummyXml(filename, out var errorMessage);

        if (xmlDocument == null) {
            if (!string.IsNullOrEmpty(errorMessage)) RaiseLogEvent(errorMessage, EventLogLevel.Error);
            return null;
        }

        var modelInfoNode = xmlDocument.DocumentElement?.SelectSingleNode("ModelInfo");
        // A fresh random guid is used when there is no guid attribute; an attribute that fails to
        // parse leaves Guid.Empty, because TryParse resets its out value.
        var modelGuid = Guid.NewGuid();
        var guidValueNode = modelInfoNode?.Attributes?.GetNamedItem("guid");
        if (guidValueNode != null) {
            Guid.TryParse(guidValueNode.Value, out modelGuid);
        }

        var modelAttachmentsNode = modelInfoNode?.SelectSingleNode("ModelAttachments");
        // This must run before AddObjectModel, because AddAttachedModels looks ids up in
        // _attachModelData.
        if (modelAttachmentsNode != null) ParseModelAttachments(modelAttachmentsNode);

        // An existing onlyModel loads just that glTF at LOD 100 without attachments; an empty or
        // missing path lets the XML's LOD list decide.
        if (File.Exists(onlyModel)) {
            AddObjectModel(onlyModel, 100, liveries, []);
        } else if (modelInfoNode != null) {
            // Without LODS, the glTF that shares the XML's base name is loaded, for example
            // plane.xml -> plane.gltf.
            if (modelInfoNode.SelectSingleNode("LODS") == null) {
                var gltfFile = Path.ChangeExtension(filename, ".gltf");
                AddObjectModel(gltfFile, 100, liveries, []);
            } else {
                var lodSources = modelInfoNode.SelectSingleNode("LODS");
                var lodIndex = 0;
                foreach (XmlNode lodSource in lodSources.SelectNodes("LOD")) {
                    // The default file is <base>_LOD<index>.gltf, so the second LOD of plane.xml
                    // is plane_LOD1.gltf. A ModelFile attribute, relative to the XML's folder,
                    // overrides it.
                    var path = Path.GetDirectoryName(filename);
                    var gltfFile = Path.Combine(path,
                        $"{Path.GetFileNameWithoutExtension(filename)}_LOD{lodIndex}.gltf");
                    var modelFileNode = lodSource.Attributes?.GetNamedItem("ModelFile");
                    if (modelFileNode != null) gltfFile = Path.Combine(path, modelFileNode.Value);
                    // minSize wins over MinSize, and with neither the LOD stays 100.
                    // Convert.ToInt32 rounds the parsed size before LodCalculator maps it to a
                    // LOD.
                    var lod = 100;
                    var minSizeNode = lodSource.Attributes?.GetNamedItem("minSize");
                    var minSize2Node = lodSource.Attributes?.GetNamedItem("MinSize");
                    if (minSizeNode != null) {
                        lod = LodCalculator.MinimumSizeToLod(Convert.ToInt32(
                            Converter.ToDouble(minSizeNode.Value, 0, true)));
                    } else if (minSize2Node != null) {
                        lod = LodCalculator.MinimumSizeToLod(Convert.ToInt32(
                            Converter.ToDouble(minSize2Node.Value, 0, true)));
                    }

                    var attachModels = new List<string>();
                    // These are ids of AttachModel children, resolved against ModelAttachments in
                    // AddAttachedModels.
                    foreach (XmlNode attachModel in lodSource.SelectNodes("AttachModel")) {
                        attachModels.Add(attachModel.Attributes.GetNamedItem("id").Value);
                    }

                    AddObjectModel(gltfFile, lod, liveries, attachModels);
                    lodIndex++;
                }
            }
        }

        // This runs after all LODs are added, because SetVisibilityCondition searches the
        // container's NodeList.
        if (modelInfoNode?.SelectSingleNode("Behaviors") != null)
            ProcessVisibilityConditions(modelInfoNode.SelectSingleNode("Behaviors"));
        if (_scenery.ActiveObjectModel != null) {
            _scenery.ActiveObjectModel.OptimizeSceneGraph();
            _scenery.ActiveObjectModel.RemoveDuplicateAttachPoints();
            _scenery.ActiveObjectModel.Guid = modelGuid;
            _scenery.ActiveObjectModel.Name = Path.GetFileNameWithoutExtension(filename);
        }

        return _scenery;
    }

    private void ParseModelAttachments(XmlNode modelAttachments) {
        _attachModelData = new Dictionary<string, AttachModelData>();
        foreach (XmlNode modelAttachment in modelAttachments.SelectNodes("ModelAttachment")) {
            var id = modelAttachment.Attributes.GetNamedItem("id").Value;
            var model = modelAttachment.SelectSingleNode("Model");
            var node = modelAttachment.SelectSingleNode("AttachToNode");
            var attachModelData = new AttachModelData {
                Model = model?.InnerText,
                AttachToNode = node?.InnerText
            };

            _attachModelData.Add(id, attachModelData);
        }
    }

    /// <summary>
    /// Only components with Visibility/Parameter and a Node attribute are used. A Code child takes
    /// precedence over Sim, and the name that ModelDef returns becomes the condition of the nodes
    /// with that name.
    /// </summary>
    private void ProcessVisibilityConditions(XmlNode behaviors) {
        foreach (XmlNode component in behaviors.SelectNodes("Component")) {
            var visibility = component.SelectSingleNode("Visibility");
            if (visibility == null) continue;
            var parameter = visibility.SelectSingleNode("Parameter");
            if (parameter == null) continue;
            var nameNode = component.Attributes?.GetNamedItem("Node");
            if (nameNode == null) continue;
            var nodeName = nameNode.Value;
            var code = parameter.SelectSingleNode("Code");
            if (code != null) {
                //This is rPN visibility code
                var visCondName = ModelDef.Instance.AddNewVisibilityCode(code.InnerText);
                SetVisibilityCondition(nodeName, visCondName);
                continue;
            }

            var sim = parameter.SelectSingleNode("Sim");
            if (sim != null) {
                // This is a native visibility condition
                var condition = BuildSimCondition(sim);
                var visCondName = ModelDef.Instance.AddNewVisibilitySim(condition);
                SetVisibilityCondition(nodeName, visCondName);
            }
        }
    }

    /// <summary>
    /// Joins Variable and the optional Units with '#': Variable X with Units bool gives "X#bool",
    /// and without Units the result is just "X".
    /// </summary>
    private static string BuildSimCondition(XmlNode simNode) {
        var variableNode = simNode.SelectSingleNode("Variable");
        var unitsNode = simNode.SelectSingleNode("Units");
        var sb = new StringBuilder();
        sb.Append(variableNode.InnerText);
        if (unitsNode != null) sb.Append($"#{unitsNode.InnerText}");

        return sb.ToString();
    }

    private void SetVisibilityCondition(string nodeName, string visCondName) {
        // Every node with a matching name is set, not only the first; nothing happens before a
        // model exists.
        if (_scenery.ActiveObjectModel != null) {
            foreach (var node in _scenery.ActiveObjectModel.NodeList) {
                if (node.HasName && node.Name == nodeName) {
                    node.VisibilityCondition = visCondName;
                }
            }
        }
    }

    private void AddObjectModel(string gltfFile, int lod, List<string> liveries,
        List<string> attachModels) {
        // A missing glTF is skipped silently, so an absent LOD file just leaves a gap.
        if (!File.Exists(gltfFile)) return;
        var obj = _glTfReader.ReadFormat(gltfFile).ActiveObjectModel;
        // GlTfReader loads everything at LOD 100; MoveLod relabels it to this LOD before the
        // attachments get the same value.
        obj.MoveLod(100, lod);
        AddAttachedModels(attachModels, obj, lod);
        // The first loaded glTF creates the container, which keeps that model's texture layout and
        // DDS flip setting; later LODs only add their root nodes.
        if (_scenery.ActiveObjectModel == null) {
            _scenery.AddItem(new ObjectModel(UpAxis.RightHandedZUp, -999) {
                TextureLayoutStyle = obj.TextureLayoutStyle,
                PerformDdsVerticalFlip = obj.PerformDdsVerticalFlip
            });
        }

        _scenery.ActiveObjectModel.RootNode.AddChild(obj.RootNode);
        _scenery.ActiveObjectModel.CopyTags(obj);
        if (liveries == null) return;
        foreach (var livery in liveries) {
            if (!_scenery.ActiveObjectModel.Liveries.Contains(livery))
                _scenery.ActiveObjectModel.Liveries.Add(livery);
        }
    }

    private void AddAttachedModels(List<string> attachModels, ObjectModel obj, int lod) {
        foreach (var attachModel in attachModels) {
            // Each id must exist in _attachModelData, or the indexer throws KeyNotFoundException.
            var data = _attachModelData[attachModel];
            var attachedModel = new AttachedModel {
                Model = data.Model,
                Lod = lod
            };
            var insertSceneGraphNode = obj.RootNode;
            // The attachment goes under the named node when FindNamedNode finds it, and under the
            // glTF root otherwise.
            if (!string.IsNullOrEmpty(data.AttachToNode)) {
                var attachSceneGraphNode = obj.FindNamedNode(data.AttachToNode);
                if (attachSceneGraphNode != null) insertSceneGraphNode = attachSceneGraphNode;
            }

            insertSceneGraphNode.AddChild(attachedModel);
        }
    }

    internal override Scenery ReadFormat(string filename, List<string> liveries = null) {
        var ext = Path.GetExtension(filename).ToLower();
        // For a glTF, bin or glb file, the companion XML is read with the given file as onlyModel,
        // so only that file is loaded.
        if (ext is ".gltf" or ".bin" or ".glb") {
            HasModelXml(filename, out var modelXmlFile);
            return ReadFormat(modelXmlFile, filename, liveries);
        }

        return ReadFormat(filename, string.Empty, liveries);
    }

    private static string ReadXmlFile(string filename) {
        StreamReader sr = new StreamReader(filename);
        var sb = new StringBuilder();
        // Each line is trimmed, which drops indentation and trailing whitespace, and is rejoined
        // with Environment.NewLine.
        while (!sr.EndOfStream) {
            var strLine = sr.ReadLine()?.Trim();
            sb.AppendLine(strLine);
        }

        sr.Close();
        return sb.ToString();
    }

    private static XmlDocument GetDummyXml(string filename, out string errorMessage) {
        var xmlString = ReadXmlFile(filename);
        // ReplaceIllegalTagNames must come before FixStartEndTagInconsistencies, whose tag-name
        // pattern excludes '#'; otherwise a tag like <A#B> would not be tracked on the stack.
        xmlString = ModelXmlFixer.EnsureOneRoot(xmlString);
        xmlString = ModelXmlFixer.ReplaceIllegalTagNames(xmlString);
        xmlString = ModelXmlFixer.ReplaceCommonMistakes(xmlString);
        xmlString = ModelXmlFixer.FixStartEndTagInconsistencies(xmlString);
        // Empty on success; when parsing fails, the method returns null and this holds the
        // message.
        errorMessage = "";
        try {
            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);
            return xmlDoc;
        } catch (Exception exception) {
            errorMessage = $"Model XML is not valid, model might not fully load: {exception.Message}";
            return null;
        }
    }

    public static bool HasModelXml(string filename, out string modelXmlFile) {
        // Search order: a same-named .xml first, then any .xml in the folder that lists this file
        // as a LOD ModelFile, then the name cut at "_LOD".
        var xmlFile = Path.ChangeExtension(filename, "xml");
        if (File.Exists(xmlFile)) {
            modelXmlFile = xmlFile;
            return true;
        }

        // A bare file name has an empty directory, so the folder scans are skipped.
        if (Path.GetDirectoryName(filename) != string.Empty) {
            var gltfName = Path.GetFileName(filename);
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(filename), "*.xml")) {
                if (ModelXmlContainsModel(file, gltfName)) {
                    modelXmlFile = file;
                    return true;
                }
            }

            // One special case: If the xml file only knows one LOD, we deal with LOD_0
            // is that LOD a LOD of another xml file?
            if (filename.Contains("_LOD")) {
                // The first "_LOD" in the whole path is used, for example C:/m/plane_LOD0.gltf ->
                // C:/m/plane.xml.
                var posLod = filename.IndexOf("_LOD", StringComparison.Ordinal);
                xmlFile = filename[..posLod] + ".xml";
                if (File.Exists(xmlFile)) {
                    modelXmlFile = xmlFile;
                    return true;
                }
            }
        }

        modelXmlFile = null;
        return false;
    }

    private static bool ModelXmlContainsModel(string xmlFile, string gltfName) {
        XmlDocument xmlDocument = GetDummyXml(xmlFile, out _);
        if (xmlDocument != null) {
            var modelInfoNode = xmlDocument.DocumentElement?.SelectSingleNode("ModelInfo");
            if (modelInfoNode?.SelectSingleNode("LODS") != null) {
                var allLoDs = modelInfoNode.SelectSingleNode("LODS").SelectNodes("LOD");
                foreach (XmlNode lodNode in allLoDs) {
                    var modelFileNode = lodNode.Attributes?.GetNamedItem("ModelFile");
                    if (modelFileNode != null) {
                        // ModelFile must equal the bare file name exactly under ordinal,
                        // case-sensitive comparison, so a value that includes a folder never
                        // matches.
                        if (modelFileNode.Value == gltfName) return true;
                    }
                }
            }
        }

        return false;
    }
}
