/*
 * Exports an object model as glTF 2.0: one JSON file and one binary buffer file per LOD, plus, for
 * the two simulator formats, a modeldef XML that describes LODs, animations, attachments and
 * behaviours. WriteFormat prepares a private clone of the model. Then, for each LOD, it resets the
 * per-file JSON arrays and dictionaries and calls WriteAsset, WriteScenes, FillDictionaries,
 * PrepareBufferViews, WriteNode, AddElements and CreateBuffers in that order. FillDictionaries
 * must run before WriteNode, because node, mesh, skin, bone and material indices are fixed up
 * front and WriteNode only looks them up. Vertex, index, skin and animation bytes go into one
 * memory stream per buffer type as accessors are created, and CreateBuffers joins the non-empty
 * streams into the .bin file. The field _msfsVersion, set from the chosen format, decides whether
 * any custom extensions are emitted at all.
 */
using System.Runtime.InteropServices;
using System.Xml.Linq;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.Processor;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using EvviRex.LicenseHelper;
using Newtonsoft.Json.Linq;

namespace EvviRex.Object.Writer;

public class GlTfWriter : ObjectWriter
{
    /// <summary>
    /// The three lists line up by position, so the first entry pairs "MSFS 2020 glTF" with
    /// ShortFormat.MSFS_2020_GLTF, and so on. All three entries share the "gltf" extension and
    /// differ only in the ShortFormat that SetVersion later maps to a version.
    /// </summary>
    public GlTfWriter() : base(["gltf", "gltf", "gltf"],
        ["MSFS 2020 glTF", "MSFS 2024 glTF", "glTF"],
        [ShortFormat.MSFS_2020_GLTF, ShortFormat.MSFS_2024_GLTF, ShortFormat.GLTF],
        new MultipleRepresentationSupport[3]) { }

    /// <summary>
    /// Root JSON object of the file being built. WriteFormat replaces it for each LOD, and the
    /// order of its properties follows the order in which the writing methods add them.
    /// </summary>
    private JObject _glTf;
    /// <summary>
    /// Position in this array is the glTF node index. WriteAnimations relies on the last entry
    /// being the node that was just added, and FillDictionaries must predict these positions
    /// exactly.
    /// </summary>
    private JArray _nodes;
    private JArray _meshes;
    private JArray _skins;
    /// <summary>
    /// The current count of this array is used as the index of the next accessor, so each index is
    /// read just before AddAccessor appends the matching object.
    /// </summary>
    private JArray _accessors;
    private JArray _materials;

    /// <summary>
    /// WriteAsset places this array in the JSON early, so it sits near the top. AddElements fills
    /// it from _extensions, or removes it when nothing was recorded.
    /// </summary>
    private JArray _extensionsUsed;
    /// <summary>
    /// Deduplicated extension names gathered by AddExtension while materials, lights and the asset
    /// are written for one LOD.
    /// </summary>
    private List<string> _extensions;

    /// <summary>
    /// Scene node to glTF node index, precomputed by FillDictionaries. An animated node takes two
    /// consecutive indices: its own and the extra animation node that WriteNode adds after it.
    /// </summary>
    private Dictionary<SceneGraphNode, int> _nodeDictionary;
    /// <summary>
    /// Bone index to the glTF node index used as a skin joint. For an animated bone this is the
    /// second, animation-carrying node.
    /// </summary>
    private Dictionary<int, int> _boneNodeDictionary;
    /// <summary>
    /// Mesh indices follow NodeList order, which must match the order in which WriteNode appends to
    /// _meshes.
    /// </summary>
    private Dictionary<ModelPart, int> _meshDictionary;
    private Dictionary<ModelPart, int> _skinDictionary;
    /// <summary>
    /// Mesh primitives refer to materials through these indices, while AddElements writes materials
    /// by enumerating the keys, so both must agree on order.
    /// </summary>
    private Dictionary<Material, int> _materialDictionary;

    /// <summary>
    /// Planned bufferView index for each buffer type, assigned in PrepareBufferViews before any
    /// data is written.
    /// </summary>
    private Dictionary<BufferType, int> _bufferViewIndexDict;
    /// <summary>
    /// Each buffer type gathers its bytes in its own memory stream. An accessor's byteOffset is the
    /// stream length at the moment the accessor is created.
    /// </summary>
    private Dictionary<BufferType, BinaryWriter> _bufferViewWriterDict;
    /// <summary>
    /// One glTF animation object per animation name. Channels and samplers from every node that
    /// uses the same name are merged into it.
    /// </summary>
    private Dictionary<string, object> _animationDictionary;

    /// <summary>
    /// Texture file and type pairs in first-use order. A pair's position in this list is the glTF
    /// texture index that materials refer to.
    /// </summary>
    private List<TextureInformation> _textures;

    /// <summary>
    /// The model of the LOD currently being written, taken from the prepared clone.
    /// </summary>
    private ObjectModel _obj;
    /// <summary>
    /// Unknown stands for plain glTF, and that value switches off every custom extension and the
    /// XML output.
    /// </summary>
    private FsVersion _msfsVersion;

    /// <summary>
    /// Factor applied to every key time and to the upper bound of each animation input accessor.
    /// </summary>
    private double _animationScaling;

    /// <summary>
    /// Appends a 90 degree rotation about the first axis (intrinsic XYZ order) to every attached
    /// light. Each light gets its own clone of the rotation, so no light shares a transformation
    /// object with another. Calling this twice would rotate the lights twice, so WriteFormat calls
    /// it once, on the clone.
    /// </summary>
    private static void AdjustLightDirection(ObjectModel model)
    {
        Transformation rot = new();
        rot.SetRotation(90, 0, 0, AxisRotationOrder.XYZ_Intrinsic);

        foreach (var light in model.AttachedObjectList.OfType<AttachedLight>()) {
            light.TransformItems.Add(rot.Clone());
        }
    }

    /// <summary>
    /// Lists every file one export writes, which WriteFormat checks for locks. For "plane.gltf"
    /// with lodCount 2 the result is plane.xml, plane_LOD0.gltf, plane_LOD0.bin, plane_LOD1.gltf
    /// and plane_LOD1.bin. With one LOD it is plane.xml, plane.gltf and plane.bin.
    /// </summary>
    protected override List<string> GetAllFiles(string filename, ShortFormat format, int lodCount = 1)
    {
        //modeldef.xml, .gltf, .bin
        var allFiles = new List<string> { Path.ChangeExtension(filename, "xml") };

        // A single LOD keeps the unsuffixed name, matching WriteFormat, which only adds the _LOD
        // suffix when there is more than one LOD.
        if (lodCount == 1) {
            allFiles.Add(filename);
            allFiles.Add(Path.ChangeExtension(filename, "bin"));
        }
        else {
            //LODs
            for (var lod = 0; lod < lodCount; lod++) {
                allFiles.Add(GetLodModelName(filename, lod));
                allFiles.Add(Path.ChangeExtension(GetLodModelName(filename, lod), "bin"));
            }
        }

        return allFiles;
    }

    /// <summary>
    /// Must run before anything else in WriteFormat, because almost every writing method branches
    /// on _msfsVersion. Any format other than the two simulator ones maps to Unknown.
    /// </summary>
    private void SetVersion(ShortFormat format)
    {
        switch (format) {
            case ShortFormat.MSFS_2020_GLTF:
                _msfsVersion = FsVersion.MSFS2020;
                break;
            case ShortFormat.MSFS_2024_GLTF:
                _msfsVersion = FsVersion.MSFS2024;
                break;
            default:
                _msfsVersion = FsVersion.Unknown;
                break;
        }
    }

    protected override void WriteFormat(string filename, ObjectModel objectModel, ShortFormat format)
    {
        SetVersion(format);
        // Every output file, including the XML, is checked before anything is written. A single
        // locked file logs an error and ends the export with no output.
        foreach (var file in GetAllFiles(filename, ShortFormat.GLTF, objectModel.GetNumberOfLods()))
        {
            if (FileLocked.IsFileLocked(file, FileAccess.ReadWrite))
            {
                RaiseLogEvent(FileLocked.ErrorMessage(file), EventLogLevel.Error);
                return;
            }
        }
        // Read once per export, so all LODs use the same scaling.
        _animationScaling = ObjectWriterSettings.Default.AnimationScaling;

        //clone object to not disturb other file conversions
        var obj = objectModel.Clone();
        // From here on only the clone is changed, so the caller's model keeps its own nodes and
        // transformations.
        obj.SeparateMultipleAnimationNodes();

        //handle dummyshape workaround
        if (obj.DoOverrideBoundingBox)
        {
            // The box is built from OverrideBoundingBox, uses an invisible material and is placed
            // at the highest LOD.
            AddInvisibleBox(obj);
        }

        if (ObjectWriterSettings.Default.Rotate180Degrees)
        {
            // Applied before the Y-up wrapper node is added below, so this rotation happens in the
            // model's own axes.
            obj.Rotate(0, 0, 180, AxisRotationOrder.XYZ_Intrinsic, true);
        }

        // Runs only when the model forbids animation export and the license lacks the export
        // feature. The warning is logged only if animations exist, but AnimationFixer runs on the
        // clone in both cases.
        if (obj.DisallowAnimationExport &&
            !LicenseValidator.Instance.ContainsProductFeature(ProductFeatures.ExportAnimations)) {
            if (obj.HasAnimation()) {
                RaiseLogEvent("Exporting of animations is disabled because the model was imported from a MDL or BGL file.",
                    EventLogLevel.Warning);
            }
            var animationFixer = new AnimationFixer(null);
            animationFixer.Perform(obj, null);
        }

        // Must run before the wrapper node is added, and only once, because each call appends
        // another rotation to every light.
        AdjustLightDirection(obj);
        // A new root carrying the right-handed Y-up transform is placed above the original root,
        // so the axis change reaches every node through the hierarchy. This root is written first
        // and therefore becomes node 0, which WriteScenes refers to.
        var sn = new SceneGraphNode();
        sn.AddTransform(UpAxis.RightHandedYUp);
        sn.AddChild(obj.RootNode);
        obj.RootNode = sn;
        obj.OptimizeSceneGraph();
        // Names are assigned after OptimizeSceneGraph, so they cover the final node set, and
        // before the LOD split, so every LOD model carries them. WriteNode reads the names for
        // node entries and for animation node names.
        AssignNodeNames(obj);

        // With several LODs each one becomes its own glTF file, and the XML links them together.
        var hasLodLevels = obj.GetNumberOfLods() > 1;
        if (hasLodLevels)
            RaiseLogEvent("Object contains multiple LODs, these will be exported as separate objects.", EventLogLevel.Information);

        var modelNumber = 0;
        // Each LOD is written as a complete, independent glTF file, so all indices restart at zero
        // for every file.
        foreach (var lod in obj.GetLods())
        {
            //create current file
            _obj = obj.GetOnlyLOD(lod);

            // Resetting these per LOD keeps node, mesh, accessor and animation indices local to
            // the file being written. _materials and _textures are reset later, in AddElements.
            _glTf = [];
            _nodes = [];
            _meshes = [];
            _skins = [];
            _accessors = [];
            _extensions = [];
            _animationDictionary = [];

            //Setup of the JSON
            WriteAsset();
            WriteScenes();

            // Indices must exist before WriteNode, because a parent's children list and a mesh's
            // material are looked up before those nodes and materials are written.
            FillDictionaries();
            PrepareBufferViews();

            //Include all Children
            WriteNode(_obj.RootNode);

            // Must follow WriteNode, because it attaches the arrays WriteNode filled. Materials
            // and textures are also generated here.
            AddElements();
            var gltfName = filename;
            if (hasLodLevels)
            {
                // modelNumber counts 0, 1, 2 in LOD order, which matches GetAllFiles and the
                // lodNum counter in WriteXmlLod.
                gltfName = GetLodModelName(filename, modelNumber);
                modelNumber++;
            }
            // Runs after every accessor exists, since it turns the filled streams into bufferViews
            // and a buffer. The .bin takes the glTF name with its extension changed.
            CreateBuffers(Path.ChangeExtension(gltfName, ".bin"));

            var sw = new StreamWriter(gltfName);
            sw.Write(_glTf.ToString());
            sw.Close();
        }

        // The XML is written once for the whole model, using obj with all its LODs rather than the
        // last _obj.
        if (_msfsVersion != FsVersion.Unknown)
        {
            var filenameModeldefXml = Path.ChangeExtension(filename, "xml");
            // With Yes the XML is always overwritten. With WhenNotExists an existing file is kept.
            // Any other setting skips it.
            if (ObjectWriterSettings.Default.WriteModelXml == EvviRex.Object.Writer.WriteModelXml.Yes ||
                (!File.Exists(filenameModeldefXml) &&
                 ObjectWriterSettings.Default.WriteModelXml == EvviRex.Object.Writer.WriteModelXml.WhenNotExists))
            {
                WriteModelXml(filenameModeldefXml, obj, _msfsVersion);
            }
        }
    }

    /// <summary>
    /// The box's material is a new Invisible instance, so it is separate from any existing material
    /// object.
    /// </summary>
    private static void AddInvisibleBox(ObjectModel model)
    {
        ModelPart part = new(new Material { MaterialType = MaterialType.Invisible }, model.GetHighestLod());
        part.AddTriangles(ObjectCreator.Box(model.OverrideBoundingBox));
        model.RootNode.AddChild(part);
    }

    /// <summary>
    /// For "models/plane.gltf" and lod 1 this returns "models/plane_LOD1.gltf". With a bare file
    /// name the directory part is empty and only the name is changed, which WriteXmlLod relies on.
    /// </summary>
    private static string GetLodModelName(string fileName, int lod)
    {
        var path = Path.GetDirectoryName(fileName);
        var filenameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
        var extension = Path.GetExtension(fileName);
        return Path.Combine(path, filenameWithoutExtension) + "_LOD" + lod + extension;
    }

    private void WriteModelXml(string filename, ObjectModel model, FsVersion msfsVersion)
    {
        var xmlFile = new StreamWriter(filename);
        xmlFile.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
        // The tripled braces in the interpolated string put literal braces around the GUID, giving
        // guid="{...}".
        xmlFile.WriteLine($"<ModelInfo guid=\"{{{model.Guid}}}\" version=\"1.1\">");
        var attachedModelsExist = model.AttachedObjectList.OfType<AttachedModel>().ToList().Count;
        // Auto-generation is used only for FsVersion.MSFS2024, with the setting on and no attached
        // models. Otherwise an explicit LOD list is written when there is more than one LOD or any
        // attached model.
        if (msfsVersion == FsVersion.MSFS2024 && ObjectWriterSettings.Default.AutoGenerateLods && attachedModelsExist == 0) {
            xmlFile.WriteLine("<LODS autoGenerate=\"true\"/>");
        }
        else if (model.GetNumberOfLods() > 1 || attachedModelsExist > 0) {
            WriteXmlLod(xmlFile, model, filename);
        }

        if (!model.DisallowAnimationExport || LicenseValidator.Instance.ContainsProductFeature(ProductFeatures.ExportAnimations))
        {
            CheckUnknownAnimations(model);
            WriteXmlAnimation(xmlFile, model);
        }

        if (!model.DisallowAnimationExport || LicenseValidator.Instance.ContainsProductFeature(ProductFeatures.ExportAnimations))
        {
            // The Behaviors wrapper is written only when at least one node has a visibility
            // condition or a mouse rectangle, so no empty element appears.
            if (model.HasVisibilityConditions() || model.HasMouseRectangles())
            {
                xmlFile.WriteLine("  <Behaviors>");

                WriteXmlVisibilityCondition(xmlFile, model);
                WriteXmlMouseRect(xmlFile, model);

                xmlFile.WriteLine("  </Behaviors>");
            }
        }

        xmlFile.WriteLine("</ModelInfo>");
        xmlFile.Close();
    }

    /// <summary>
    /// A node whose visibility condition has the same name as one of its own animations gets no
    /// separate visibility component.
    /// </summary>
    private static bool VisibilityConditionHasMatchingAnimation(SceneGraphNode node)
    {
        return node.GetAnimations().Any(anim => anim.Name == node.VisibilityCondition);
    }

    /// <summary>
    /// Same check as above, for mouse rectangles.
    /// </summary>
    private static bool MouseRectangleHasMatchingAnimation(SceneGraphNode node)
    {
        return node.GetAnimations().Any(anim => anim.Name == node.MouseRectangle);
    }

    /// <summary>
    /// Writes one Component per node name. For node "door" with condition "c1" the ID is
    /// "door_Vis_c1". The name is recorded even when ModelDef has no XML for the condition, so
    /// later nodes with that name are skipped too.
    /// </summary>
    private static void WriteXmlVisibilityCondition(StreamWriter xmlFile, ObjectModel model)
    {
        List<string> writtenNodeNames = new ();

        foreach (var node in model.NodeList)
        {
            if (node.VisibilityCondition == null || VisibilityConditionHasMatchingAnimation(node) || writtenNodeNames.Contains(node.Name)) continue;

            var xmlContent = ModelDef.Instance.GetVisibilityXml(node.VisibilityCondition);
            if (xmlContent != null) {
                xmlFile.WriteLine($"    <Component ID=\"{node.Name}_Vis_{node.VisibilityCondition}\" Node=\"{node.Name}\">");
                foreach (var line in PrettyXml(xmlContent.OuterXml)) xmlFile.WriteLine($"      {line}");
                xmlFile.WriteLine(@"    </Component>");
            }

            writtenNodeNames.Add(node.Name);
        }
    }

    /// <summary>
    /// Works like WriteXmlVisibilityCondition, but with "_MouseRect_" in the component ID and the
    /// mouse-rectangle XML from ModelDef.
    /// </summary>
    private static void WriteXmlMouseRect(StreamWriter xmlFile, ObjectModel model)
    {
        List<string> writtenNodeNames = new ();

        foreach (var node in model.NodeList)
        {
            if (node.MouseRectangle == null || MouseRectangleHasMatchingAnimation(node) || writtenNodeNames.Contains(node.Name)) continue;

            var xmlContent = ModelDef.Instance.GetMouseRectXml(node.MouseRectangle);
            if (xmlContent != null) {
                xmlFile.WriteLine($"    <Component ID=\"{node.Name}_MouseRect_{node.MouseRectangle}\" Node=\"{node.Name}\">");
                foreach (var line in PrettyXml(xmlContent.OuterXml)) xmlFile.WriteLine($"      {line}");
                xmlFile.WriteLine(@"    </Component>");
            }

            writtenNodeNames.Add(node.Name);
        }
    }

    /// <summary>
    /// Reparses the fragment so it comes out indented, then splits it into lines so callers can add
    /// their own indentation. Input that is not well-formed XML makes XElement.Parse throw.
    /// </summary>
    private static string[] PrettyXml(string dirtyXml)
    {
        var cleanXml = XElement.Parse(dirtyXml);
        return cleanXml.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
    }

    /// <summary>
    /// Keeps the longest length for each animation name across all nodes. If "gear" has length 50
    /// on one node and 80 on another, the entry is 80.
    /// </summary>
    private static Dictionary<string, double> GetAnimationLengthDict(ObjectModel model)
    {
        var animationLengthDict = new Dictionary<string, double>();
        foreach (var node in model.NodeList)
        {
            foreach (var animation in node.GetAnimations())
            {
                if (!animationLengthDict.TryGetValue(animation.Name, out var animationLengthAccumulator))
                {
                    animationLengthDict.Add(animation.Name, animation.GetLength());
                }
                else
                {
                    animationLengthDict[animation.Name] = Math.Max(animation.GetLength(), animationLengthAccumulator);
                }
            }
        }
        return animationLengthDict;
    }

    /// <summary>
    /// Logs one warning per animation name that ModelDef does not know. The export continues.
    /// </summary>
    private void CheckUnknownAnimations(ObjectModel model)
    {
        var names = model.GetAnimationNames();

        foreach (var name in names)
        {
            if (!ModelDef.Instance.HasAnimationName(name))
            {
                RaiseLogEvent("Animation type " + name + " is not defined in the modeldef.xml file.", EventLogLevel.Warning);
            }
        }
    }

    /// <summary>
    /// The pretty-printed text starts with the root element's opening tag and ends with its closing
    /// tag, so only the content between them is written into ModelInfo. If the root prints on one
    /// line, nothing is written.
    /// </summary>
    private static void WriteXmlAnimation(StreamWriter xmlFile, ObjectModel model)
    {
        var names = model.GetAnimationNames();
        var xmlText = ModelDef.Instance.GetModelDefUsedOnly(names, GetAnimationLengthDict(model));

        var lines = PrettyXml(xmlText.InnerXml);
        for (var i = 1; i < lines.Length - 1; i ++) //cut first and last line
        {
            xmlFile.WriteLine(lines[i]);
        }
    }

    /// <summary>
    /// Writes one LOD entry per LOD of the model plus an AttachModel reference for each attached
    /// model at that LOD. Each AttachModel id, "model{i}", uses the model's position in the full
    /// attached list, so it matches the ModelAttachment entry with the same id written below.
    /// </summary>
    private void WriteXmlLod(StreamWriter xmlFile, ObjectModel model, string filename)
    {
        var attachObjects = model.AttachedObjectList.OfType<AttachedModel>().ToList();

        var lodNum = 0;
        // Only the bare file name is kept, so ModelFile values are relative names such as
        // plane_LOD0.gltf, matching the files WriteFormat writes next to the XML.
        var objFilename = Path.ChangeExtension(Path.GetFileName(filename), "gltf");
        var statistics = model.GetStatistics();
        // The vertex-count limit applies only to FsVersion.MSFS2024 with the setting on. Each LOD
        // passes its own vertex count.
        var limitSizeBasedOnVertexCount = _msfsVersion == FsVersion.MSFS2024 && ObjectWriterSettings.Default.LimitMinSizeBasedOnVertexCount;
        xmlFile.WriteLine(@"  <LODS>");
        foreach (var lod in model.GetLods())
        {
            // minSize is formatted with the invariant culture, so it always uses a dot as decimal
            // separator whatever the system locale.
            xmlFile.WriteLine("    <LOD minSize=\"" + LodCalculator.LodToMinimumSize(lod, limitSizeBasedOnVertexCount, statistics.GetStatisticsLod(lod).Vertices).ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "\" ModelFile=\"" + (model.GetNumberOfLods() > 1 ? GetLodModelName(objFilename, lodNum) : objFilename) + @""">");
            for (var i = 0; i < attachObjects.Count; i++)
            {
                if (attachObjects[i].Lod == lod) {
                    xmlFile.WriteLine($@"      <AttachModel id=""model{i}""/>");
                }
            }
            xmlFile.WriteLine(@"    </LOD>");
            lodNum++;
        }
        xmlFile.WriteLine(@"  </LODS>");

        if (attachObjects.Count > 0)
        {
            xmlFile.WriteLine(@"  <ModelAttachments>");

            for (var i = 0; i < attachObjects.Count; i++)
            {
                var attachedModel = attachObjects[i];

                xmlFile.WriteLine($@"    <ModelAttachment id=""model{i}"">");
                xmlFile.WriteLine(@"      <Model>" + attachedModel.Model + @"</Model>");
                // Models attached to the root need no AttachToNode element. Any other parent is
                // named by its node name.
                if (attachedModel.Parent != model.RootNode)
                {
                    xmlFile.WriteLine(@"      <AttachToNode>" + attachedModel.Parent.Name + @"</AttachToNode>");
                }

                xmlFile.WriteLine(@"    </ModelAttachment>");
            }
            xmlFile.WriteLine(@"  </ModelAttachments>");
        }
    }

    /// <summary>
    /// Predicts the index every node, mesh, skin, bone and material will receive, walking NodeList
    /// in the same depth-first order in which WriteNode emits them. With NodeList [root, animated
    /// bone, part] the root gets 0, the bone 1 (its animation node takes 2, and the bone maps to
    /// 2), and the part 3.
    /// </summary>
    private void FillDictionaries()
    {
        _nodeDictionary = [];
        _boneNodeDictionary = [];
        _meshDictionary = [];
        _skinDictionary = [];
        _materialDictionary = [];

        var nodeIndex = 0;
        var meshIndex = 0;
        var skinIndex = 0;
        var itemIndex = 0;

        // Material indices follow MaterialList order, starting at 0.
        foreach (var mat in _obj.MaterialList)
        {
            _materialDictionary.Add(mat, itemIndex);
            itemIndex++;
        }

        foreach (var node in _obj.NodeList)
        {
            _nodeDictionary.Add(node, nodeIndex);
            // The extra slot is for the animation node that WriteNode places right after an
            // animated node.
            if (node.HasAnimation())
            {
                nodeIndex++;
            }

            if (node is Bone bone)
            {
                // Recorded after the animation increment, so an animated bone maps to its
                // animation-carrying node, which is the one holding its animation and its
                // children.
                _boneNodeDictionary.Add(bone.Index, nodeIndex);
            }
            nodeIndex++;

            if (node is ModelPart part)
            {
                _meshDictionary.Add(part, meshIndex);
                meshIndex++;
                if (part.HasBoneWeight)
                {
                    _skinDictionary.Add(part, skinIndex);
                    skinIndex++;
                }
            }
            else if (_msfsVersion != FsVersion.Unknown && node is AttachedPlatform platform)
            {
                var runwayAsPart = platform.AsModelPart(0, 0, 0, MaterialType.Invisible);
                _meshDictionary.Add(runwayAsPart, meshIndex);
                meshIndex++;
                // TryAdd skips the material when it is already listed, so itemIndex grows only for
                // materials that are new.
                if (_materialDictionary.TryAdd(runwayAsPart.Material, itemIndex))
                {
                    itemIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Plans bufferView indices in a fixed order: indices, positions, normals and texture
    /// coordinates first, then optional streams only when the model uses them. Views are numbered
    /// consecutively in the order they are added here.
    /// </summary>
    private void PrepareBufferViews()
    {
        var index = 0;

        _bufferViewIndexDict = [];
        _bufferViewWriterDict = [];

        AddBufferView(BufferType.Index, index++);

        AddBufferView(BufferType.Position, index++);
        AddBufferView(BufferType.Normal, index++);
        AddBufferView(BufferType.TextureCoordinate, index++);

        if (_obj.HasTexCoord2())
        {
            AddBufferView(BufferType.TextureCoordinate2, index++);
        }

        if (_obj.HasVertexColor())
        {
            AddBufferView(BufferType.Color, index++);
        }

        if (_obj.HasBoneWeight())
        {
            AddBufferView(BufferType.Weight, index++);
            AddBufferView(BufferType.BoneIndex, index++);
            AddBufferView(BufferType.BonePoseMatrix, index++);
        }

        if (_obj.HasAnimation())
        {
            AddBufferView(BufferType.AnimationInput, index++);
        }

        if (_obj.HasAnimation(AnimationType.Position, true))
        {
            AddBufferView(BufferType.AnimationOutputVector, index++);
        }

        if (_obj.HasAnimation(AnimationType.Rotation, true))
        {
            AddBufferView(BufferType.AnimationOutputQuaternion, index++);
        }

        if (_obj.HasAnimation(AnimationType.Scale, true))
        {
            AddBufferView(BufferType.AnimationOutputScale, index++);
        }
    }

    /// <summary>
    /// Each buffer type gets a fresh memory stream per LOD. Dictionary.Add throws if a type is
    /// prepared twice.
    /// </summary>
    private void AddBufferView(BufferType bufferType, int index)
    {
        _bufferViewWriterDict.Add(bufferType, new BinaryWriter(new MemoryStream()));
        _bufferViewIndexDict.Add(bufferType, index);
    }

    /// <summary>
    /// Declaration order has no effect on output. Each bufferView index comes from
    /// PrepareBufferViews.
    /// </summary>
    private enum BufferType
    {
        Position,
        Normal,
        TextureCoordinate,
        TextureCoordinate2,
        Index,

        AnimationInput,
        AnimationOutputVector,
        AnimationOutputQuaternion,
        AnimationOutputScale,
        Color,
        Weight,
        BoneIndex,
        BonePoseMatrix,
    }

    /// <summary>
    /// Bytes per element. For example, a position is three floats, 3 * 4 = 12 bytes. Bone indices
    /// are four 16-bit values, which is also 8 bytes, so they share the 2 * 4 case with the float
    /// pairs. Any type not listed throws.
    /// </summary>
    private static int GetByteStride(BufferType type)
    {
        switch (type)
        {
            case BufferType.BonePoseMatrix:
                return 16 * 4;
            case BufferType.AnimationOutputQuaternion:
            case BufferType.Color:
            case BufferType.Weight:
                return 4 * 4;
            case BufferType.Position:
            case BufferType.Normal:
            case BufferType.AnimationOutputVector:
            case BufferType.AnimationOutputScale:
                return 3 * 4;
            case BufferType.TextureCoordinate:
            case BufferType.TextureCoordinate2:
            case BufferType.BoneIndex:
                return 2 * 4;
            case BufferType.Index:
            case BufferType.AnimationInput:
                return 4;
            default:
                throw new InvalidDataException("Unexpected buffer view type " + type);
        }
    }

    /// <summary>
    /// Appends each non-empty stream to the .bin file and describes it as a bufferView at the
    /// file's current length. With an index stream of 120 bytes followed by a position stream of
    /// 288 bytes, the views start at 0 and 120, and the buffer is 408 bytes long.
    /// </summary>
    private void CreateBuffers(string binFileName)
    {
        var bw = new BinaryWriter(new FileStream(binFileName, FileMode.Create));
        var bufferViews = new JArray();
        _glTf.Add(new JProperty("bufferViews", bufferViews));
        foreach (var pair in _bufferViewWriterDict)
        {
            if (pair.Value.BaseStream.Length > 0)
            {
                JObject bufferViewObject = new()
                {
                    new JProperty("buffer", 0),
                    new JProperty("byteOffset", bw.BaseStream.Length),
                    new JProperty("byteLength", pair.Value.BaseStream.Length)
                };
                // glTF does not allow byteStride on a bufferView that holds indices, so only the
                // other views get one.
                if (pair.Key != BufferType.Index)
                    bufferViewObject.Add(new JProperty("byteStride", GetByteStride(pair.Key)));
                bufferViews.Add(bufferViewObject);

                // The stream position sits at its end after the writes, so reading back requires
                // the reset.
                pair.Value.BaseStream.Position = 0; //we have to reset the marker
                var buffer = new byte[pair.Value.BaseStream.Length];
                pair.Value.BaseStream.ReadExactly(buffer, 0, buffer.Length);
                bw.Write(buffer);
            }
        }

        // A single buffer, index 0, which every bufferView above refers to. Its uri is only the
        // file name, so the .bin is found next to the .gltf.
        var buffers = new JArray();
        _glTf.Add(new JProperty("buffers", buffers));
        buffers.Add(new JObject(new JProperty("byteLength", bw.BaseStream.Length),
            new JProperty("uri", Path.GetFileName(binFileName))));
        bw.Close();
    }

    /// <summary>
    /// Attaches the arrays filled during WriteNode, then generates materials. Writing materials
    /// also fills _textures through AddTexture, so textures and images can only be built
    /// afterwards.
    /// </summary>
    private void AddElements()
    {
        _glTf.Add(new JProperty("nodes", _nodes));
        _glTf.Add(new JProperty("meshes", _meshes));
        _glTf.Add(new JProperty("skins", _skins));
        _glTf.Add(new JProperty("accessors", _accessors));

        // Each merged animation from _animationDictionary becomes one entry. The property is left
        // out when there are none.
        if (_animationDictionary.Count != 0)
        {
            JArray animations = [];
            foreach (var animation in _animationDictionary)
            {
                animations.Add(animation.Value);
            }
            _glTf.Add(new JProperty("animations", animations));
        }

        _textures = [];
        _materials = [];

        foreach (var mat in _materialDictionary.Keys)
        {
            WriteMaterial(mat);
        }

        var textures = new JArray();
        var images = new JArray();
        var done = new List<string> ();
        // Images are deduplicated by full file name, while textures stay one per file-and-type
        // pair. From [(a.png, Diffuse), (b.png, Normal), (a.png, Detail)] come images [a, b] and
        // texture sources 0, 1, 0.
        foreach (var texture in _textures) {
            var textureName = texture.Filename;
            // Only the image uri loses its directory here. Deduplication still uses the full path,
            // so two paths with the same file name give two images.
            if (ObjectWriterSettings.Default.OnlyWriteTextureName)
                textureName = Path.GetFileName(texture.Filename);

            if (!done.Contains(texture.Filename)) {
                images.Add(new JObject(new JProperty("uri", textureName)));
                done.Add(texture.Filename);
            }

            textures.Add(new JObject(new JProperty("source", done.IndexOf(texture.Filename)), new JProperty("name", Path.GetFileNameWithoutExtension(texture.Filename))));
        }

        _glTf.Add(new JProperty("materials", _materials));
        if (textures.Children().Any())
            _glTf.Add(new JProperty("textures", textures));

        if (images.Children().Any())
            _glTf.Add(new JProperty("images", images));

        // _extensions stays empty for plain glTF because AddExtension records nothing then. Either
        // way the placeholder added by WriteAsset is removed, so no empty extensionsUsed appears.
        if (_extensions.Count == 0 || _msfsVersion == FsVersion.Unknown)
            _glTf.Remove("extensionsUsed");
        else
            foreach (var extension in _extensions)
                _extensionsUsed.Add(extension);
    }

    /// <summary>
    /// Only logs a warning. The material is still written with both textures.
    /// </summary>
    private void CheckMaterial(Material mat)
    {
        if (!string.IsNullOrEmpty(mat.AlbedoTexture) && mat.AlbedoTexture == mat.MetallicSmoothAoTexture)
            RaiseLogEvent($"Texture {mat.AlbedoTexture} is used for both the Albedo and MetalSmoothAO texture in material {mat.Name}, this is not allowed by MSFS.", EventLogLevel.Warning);
    }

    /// <summary>
    /// Every material gets the shared attributes and the day/night switch. Type-specific attributes
    /// are added only for the simulator formats. Some types add an "extras" entry to the material
    /// itself instead of an extension. For plain glTF the extension object is built but not
    /// attached.
    /// </summary>
    private void WriteMaterial(Material mat)
    {
        CheckMaterial(mat);
        JObject material = [],
            extension = [];

        AddSharedMaterialAttributes(mat, material, extension);
        AddDayNightSwitchAttributes(mat, extension);

        if (_msfsVersion != FsVersion.Unknown)
        {
            switch (mat.MaterialType)
            {
                case MaterialType.Anisotropic:
                    AddDetailTextureAttributes(mat, extension);
                    AddAnisotropicAttributes(mat, extension);
                    break;
                case MaterialType.ClearCoat:
                    AddDetailTextureAttributes(mat, extension);
                    AddClearCoatAttributes(mat, extension);
                    AddRainOptionsAttributes(mat, extension);
                    break;
                case MaterialType.Decal:
                    AddDetailTextureAttributes(mat, extension);
                    AddDecalAttributes(mat, extension);
                    AddGeometryDecalAttributes(mat, extension);
                    break;
                case MaterialType.EnvironmentOccluder:
                    AddEnvironmentOccluderAttributes(extension);
                    break;
                case MaterialType.FakeTerrain:
                    AddDetailTextureAttributes(mat, extension);
                    AddFakeTerrainAttributes(extension);
                    break;
                case MaterialType.FresnelFade:
                    AddFresnelFadeAttributes(mat, extension);
                    break;
                case MaterialType.GeoDecalFrosted:
                    AddDetailTextureAttributes(mat, extension);
                    AddDecalAttributes(mat, extension);
                    AddGeometryDecalAttributes(mat, extension);
                    AddGeoDecalFrostedAttributes(material);
                    break;
                case MaterialType.Glass:
                    AddDetailTextureAttributes(mat, extension);
                    AddGlassAttributes(mat, extension);
                    break;
                case MaterialType.Hair:
                    AddAnisotropicAttributes(mat, extension);
                    break;
                case MaterialType.Invisible:
                    AddInvisibleAttributes(extension);
                    break;
                case MaterialType.ParallaxWindow:
                    AddParallaxWindowAttributes(mat, extension);
                    break;
                case MaterialType.Porthole:
                    AddDetailTextureAttributes(mat, extension);
                    AddPortholeAttributes(material);
                    break;
                case MaterialType.SSS:
                    AddSssAttributes(mat, extension);
                    break;
                case MaterialType.Standard:
                    AddDetailTextureAttributes(mat, extension);
                    AddPearlAttributes(mat, extension);
                    break;
                case MaterialType.Windshield:
                    AddDetailTextureAttributes(mat, extension);
                    AddWindshieldAttributes(mat, extension);
                    AddRainOptionsAttributes(mat, extension);
                    AddIridescentAttributes(mat, extension);
                    break;
                case MaterialType.Ghost:
                    AddDetailTextureAttributes(mat, extension);
                    AddGhostAttributes(mat, extension);
                    break;
                case MaterialType.Sail:
                    AddDetailTextureAttributes(mat, extension);
                    AddSailAttributes(mat, extension);
                    break;
                case MaterialType.GeoDecalBlendedMask:
                    AddDetailTextureAttributes(mat, extension);
                    AddGeometryDecalAttributes(mat, extension);
                    break;
                case MaterialType.Tree:
                    AddTreeAttributes(material);
                    break;
                case MaterialType.Vegetation:
                    AddVegetationAttributes(material);
                    break;
                case MaterialType.Propeller:
                    AddDetailTextureAttributes(mat, extension);
                    AddPropellerAttributes(material);
                    break;
                default:
                    RaiseLogEvent($"Material type {mat.MaterialType} not yet supported for exporting", EventLogLevel.Warning);
                    break;
            }
        }

        // The extensions property appears only when at least one extension was added, so materials
        // without any stay minimal.
        if (_msfsVersion != FsVersion.Unknown && extension.Children().Any())
        {
            material.Add(new JProperty("extensions", extension));
        }

        _materials.Add(material);
    }

    /// <summary>
    /// FsVersion.MSFS2020 gets an explicit enabled flag. Other versions get an empty object.
    /// </summary>
    private void AddDayNightSwitchAttributes(Material mat, JObject extension)
    {
        if (!mat.DayNightSwitch) return;

        AddExtension("ASOBO_material_day_night_switch");
        if (_msfsVersion == FsVersion.MSFS2020)
            extension.Add(new JProperty("ASOBO_material_day_night_switch", new JObject(new JProperty("enabled", true))));
        else
            extension.Add(new JProperty("ASOBO_material_day_night_switch", new JObject()));
    }

    /// <summary>
    /// Emitted only for FsVersion.MSFS2024 materials whose pearl effect is on.
    /// </summary>
    private void AddPearlAttributes(Material mat, JObject extension)
    {
        if (_msfsVersion != FsVersion.MSFS2024) return;
        if (!mat.UsePearlEffect) return;

        AddExtension("ASOBO_material_pearlescent");
        extension.Add(new JProperty("ASOBO_material_pearlescent", new JObject(
            new JProperty("pearlShift", mat.PearlColorShift),
            new JProperty("pearlRange", mat.PearlColorRange),
            new JProperty("pearlBrightness", mat.PearlColorBrightness)
        )));
    }

    private void AddGhostAttributes(Material mat, JObject extension)
    {
        if (_msfsVersion != FsVersion.MSFS2024) return;

        AddExtension("ASOBO_material_ghost_effect");
        extension.Add(new JProperty("ASOBO_material_ghost_effect", new JObject(
            new JProperty("bias", mat.GhostBias),
            new JProperty("power", mat.GhostPower),
            new JProperty("scale", mat.GhostScale)
        )));
    }

    private void AddSailAttributes(Material mat, JObject extension)
    {
        if (_msfsVersion != FsVersion.MSFS2024) return;

        AddExtension("ASOBO_material_sail");
        extension.Add(new JProperty("ASOBO_material_sail", new JObject(
            new JProperty("sailLightAbsorption", mat.SailLightAbsorption)
        )));
    }

    /// <summary>
    /// Only for FsVersion.MSFS2024. The decal mode goes through GetDecalModeString, so any mode
    /// other than Frosted and BlendMasked is written as "default".
    /// </summary>
    private void AddGeometryDecalAttributes(Material mat, JObject extension)
    {
        if (_msfsVersion != FsVersion.MSFS2024) return;

        AddExtension("ASOBO_material_geometry_decal");
        extension.Add(new JProperty("ASOBO_material_geometry_decal", new JObject(
            new JProperty("enabled", true),
            new JProperty("baseColorBlendFactor", mat.BaseColorBlendFactor),
            new JProperty("metallicBlendFactor", mat.MetallicBlendFactor),
            new JProperty("roughnessBlendFactor", mat.RoughnessBlendFactor),
            new JProperty("normalBlendFactor", mat.NormalBlendFactor),
            new JProperty("emissiveBlendFactor", mat.EmissiveBlendFactor),
            new JProperty("occlusionBlendFactor", mat.OcclusionBlendFactor),
            new JProperty("mode", GetDecalModeString(mat.DecalMode))
        )));
    }

    private void AddInvisibleAttributes(JObject extension)
    {
        AddExtension("ASOBO_material_invisible");
        extension.Add(new JProperty("ASOBO_material_invisible", new JObject(new JProperty("enabled", true))));
    }

    private void AddEnvironmentOccluderAttributes(JObject extension)
    {
        AddExtension("ASOBO_material_environment_occluder");
        extension.Add(new JProperty("ASOBO_material_environment_occluder", new JObject(new JProperty("enabled", true))));
    }

    /// <summary>
    /// Each simulator version has its own glass extension. For Unknown nothing is added, though
    /// WriteMaterial already skips this branch in that case.
    /// </summary>
    private void AddGlassAttributes(Material mat, JObject extension)
    {
        switch (_msfsVersion)
        {
            case FsVersion.MSFS2020:
                AddGlassAttributesV1(mat, extension);
                break;
            case FsVersion.MSFS2024:
                AddGlassAttributesV2(mat, extension);
                break;
        }
    }

    private void AddGlassAttributesV1(Material mat, JObject extension)
    {
        AddExtension("ASOBO_material_glass");
        extension.Add(new JProperty("ASOBO_material_glass", new JObject
        {
            new JProperty("glassReflectionMaskFactor", mat.GlassReflectionMaskFactor),
            new JProperty("glassDeformationFactor", mat.GlassDeformationFactor),
        }));
    }

    private void AddGlassAttributesV2(Material mat, JObject extension)
    {
        AddExtension("ASOBO_material_glass_v2");
        extension.Add(new JProperty("ASOBO_material_glass_v2", new JObject
        {
            new JProperty("glassWidth", mat.GlassWidth),
        }));
    }

    private void AddAnisotropicAttributes(Material mat, JObject extension)
    {
        switch (_msfsVersion)
        {
            case FsVersion.MSFS2020:
                AddAnisotropicAttributesV1(mat, extension);
                break;
            case FsVersion.MSFS2024:
                AddAnisotropicAttributesV2(mat, extension);
                break;
        }
    }

    /// <summary>
    /// Written only when a direction texture is set. The texture goes under the property
    /// "wetnessAOTexture".
    /// </summary>
    private void AddAnisotropicAttributesV1(Material mat, JObject extension)
    {
        if (string.IsNullOrEmpty(mat.AnisotropicDirectionTexture))
            return;

        AddExtension("ASOBO_material_anisotropic");
        extension.Add(new JProperty("ASOBO_material_anisotropic", new JObject
        {
            new JProperty("wetnessAOTexture", AddTexture(mat.AnisotropicDirectionTexture, TextureType.AnisotropicDirection)),
        }));
    }

    /// <summary>
    /// The same direction texture, under the property name used by the second version of the
    /// extension.
    /// </summary>
    private void AddAnisotropicAttributesV2(Material mat, JObject extension)
    {
        if (string.IsNullOrEmpty(mat.AnisotropicDirectionTexture))
            return;

        AddExtension("ASOBO_material_anisotropic_v2");
        extension.Add(new JProperty("ASOBO_material_anisotropic_v2", new JObject
        {
            new JProperty("anisoDirectionRoughnessTexture", AddTexture(mat.AnisotropicDirectionTexture, TextureType.AnisotropicDirection)),
        }));
    }

    private void AddClearCoatAttributes(Material mat, JObject extension)
    {
        switch (_msfsVersion)
        {
            case FsVersion.MSFS2020:
                AddClearCoatAttributesV1(mat, extension);
                break;
            case FsVersion.MSFS2024:
                AddClearCoatAttributesV2(mat, extension);
                break;
        }
    }

    /// <summary>
    /// The first-version extension is added only when a clear-coat texture is set.
    /// </summary>
    private void AddClearCoatAttributesV1(Material mat, JObject extension)
    {
        if (string.IsNullOrEmpty(mat.ClearCoatTexture))
            return;

        AddExtension("ASOBO_material_clear_coat");
        extension.Add(new JProperty("ASOBO_material_clear_coat", new JObject
        {
            new JProperty("dirtTexture", AddTexture(mat.ClearCoatTexture, TextureType.ClearCoat)),
        }));
    }

    /// <summary>
    /// The factors are always written. Each texture is added only when its name is not empty.
    /// </summary>
    private void AddClearCoatAttributesV2(Material mat, JObject extension)
    {
        AddExtension("ASOBO_material_clear_coat_v2");

        JObject atts =
        new(
            new JProperty("clearcoatRoughnessFactor", mat.ClearCoatRoughnessFactor),
            new JProperty("clearcoatNormalFactor", mat.ClearCoatNormalFactor),
            new JProperty("clearcoatColorRoughnessTiling", mat.ClearCoatColorRoughnessTiling),
            new JProperty("clearcoatColorNormalTiling", mat.ClearCoatColorNormalTiling),
            new JProperty("clearcoatInverseRoughness", mat.ClearCoatInverseRoughness),
            new JProperty("clearcoatBaseRoughness", mat.ClearCoatBaseRoughness)
        );

        if (mat.ClearCoatTexture != string.Empty)
        {
            atts.Add(new JProperty("clearcoatColorRoughnessTexture", AddTexture(mat.ClearCoatTexture, TextureType.ClearCoat)));
        }

        if (mat.ClearCoatNormalTexture != string.Empty)
        {
            atts.Add(new JProperty("clearcoatNormalTexture", AddTexture(mat.ClearCoatNormalTexture, TextureType.ClearCoatNormal)));
        }

        extension.Add(new JProperty("ASOBO_material_clear_coat_v2", atts));
    }

    private void AddFakeTerrainAttributes(JObject extension)
    {
        AddExtension("ASOBO_material_fake_terrain");
        extension.Add(new JProperty("ASOBO_material_fake_terrain", new JObject(new JProperty("enabled", true))));
    }

    /// <summary>
    /// Only FsVersion.MSFS2020 gets this extension. For FsVersion.MSFS2024 the same blend factors
    /// are written by AddGeometryDecalAttributes, which the decal cases also call.
    /// </summary>
    private void AddDecalAttributes(Material mat, JObject extension)
    {
        if (_msfsVersion == FsVersion.MSFS2020)
        {
            AddExtension("ASOBO_material_blend_gbuffer");
            extension.Add(new JProperty("ASOBO_material_blend_gbuffer", new JObject
            {
                new JProperty("enabled", true),
                new JProperty("baseColorBlendFactor", mat.BaseColorBlendFactor),
                new JProperty("metallicBlendFactor", mat.MetallicBlendFactor),
                new JProperty("roughnessBlendFactor", mat.RoughnessBlendFactor),
                new JProperty("normalBlendFactor", mat.NormalBlendFactor),
                new JProperty("emissiveBlendFactor", mat.EmissiveBlendFactor),
                new JProperty("occlusionBlendFactor", mat.OcclusionBlendFactor),
            }));
        }
    }

    /// <summary>
    /// A material can hold one "extras" property, and each material type case adds at most one of
    /// these codes.
    /// </summary>
    private static void AddGeoDecalFrostedAttributes(JObject material)
    {
        material.Add(new JProperty("extras", new JObject(new JProperty("ASOBO_material_code", "GeoDecalFrosted"))));
    }

    private static void AddTreeAttributes(JObject material)
    {
        material.Add(new JProperty("extras", new JObject(new JProperty("ASOBO_material_code", "Tree"))));
    }

    private static void AddVegetationAttributes(JObject material)
    {
        material.Add(new JProperty("extras", new JObject(new JProperty("ASOBO_material_code", "Vegetation"))));
    }

    private static void AddPropellerAttributes(JObject material)
    {
        material.Add(new JProperty("extras", new JObject(new JProperty("ASOBO_material_code", "Propeller"))));
    }

    /// <summary>
    /// The five scale and room values are always written. The behind-window texture is added only
    /// when set.
    /// </summary>
    private void AddParallaxWindowAttributes(Material mat, JObject extension)
    {
        AddExtension("ASOBO_material_parallax_window");

        JObject atts =
        new(
            new JProperty("parallaxScale", mat.ParallaxScale),
            new JProperty("roomSizeXScale", mat.RoomSizeXScale),
            new JProperty("roomSizeYScale", mat.RoomSizeYScale),
            new JProperty("roomNumberXY", mat.RoomNumberXy),
            new JProperty("corridor", mat.Corridor)
        );

        if (mat.BehindWindowTexture != string.Empty)
        {
            atts.Add(new JProperty("behindWindowMapTexture", AddTexture(mat.BehindWindowTexture, TextureType.BehindWindow)));
        }

        extension.Add(new JProperty("ASOBO_material_parallax_window", atts));
    }

    /// <summary>
    /// FsVersion.MSFS2020 uses the first windshield extension and FsVersion.MSFS2024 the third.
    /// Rain settings for FsVersion.MSFS2024 are written separately by AddRainOptionsAttributes.
    /// </summary>
    private void AddWindshieldAttributes(Material mat, JObject extension)
    {
        switch (_msfsVersion)
        {
            case FsVersion.MSFS2020:
                AddWindshieldAttributesV1(mat, extension);
                break;
            case FsVersion.MSFS2024:
                AddWindshieldAttributesV3(mat, extension);
                break;
        }
    }

    /// <summary>
    /// In this version the rain drop scale and all four wiper states sit inside the windshield
    /// extension itself.
    /// </summary>
    private void AddWindshieldAttributesV1(Material mat, JObject extension)
    {
        JObject atts =
        new(
            new JProperty("rainDropScale", mat.RainDropScale),
            new JProperty("wiper1State", mat.Wiper1State),
            new JProperty("wiper2State", mat.Wiper2State),
            new JProperty("wiper3State", mat.Wiper3State),
            new JProperty("wiper4State", mat.Wiper4State)
        );

        if (mat.WiperMaskTexture != string.Empty)
        {
            atts.Add(new JProperty("wiperMaskTexture", AddTexture(mat.WiperMaskTexture, TextureType.WiperMask)));
        }

        AddExtension("ASOBO_material_windshield");
        extension.Add(new JProperty("ASOBO_material_windshield", atts));
    }

    /// <summary>
    /// Only the first wiper state is written in this version. Each texture is added only when its
    /// name is set.
    /// </summary>
    private void AddWindshieldAttributesV3(Material mat, JObject extension)
    {
        JObject atts =
        new(
            new JProperty("detail1Rough", mat.Detail1Roughness),
            new JProperty("detail2Rough", mat.Detail2Roughness),
            new JProperty("detail1Opacity", mat.Detail1Opacity),
            new JProperty("detail2Opacity", mat.Detail2Opacity),
            new JProperty("microScratchesTiling", mat.MicroScratchesTiling),
            new JProperty("microScratchesStrength", mat.MicroScratchesStrength),
            new JProperty("detailNormalRefractScale", mat.DetailNormalRefractScale),
            new JProperty("wiperLines", mat.WiperLines),
            new JProperty("wiperLinesTiling", mat.WiperLinesTiling),
            new JProperty("wiperLinesStrength", mat.WiperLinesStrength),
            new JProperty("wiper1State", mat.Wiper1State)
        );

        if (mat.WiperMaskTexture != string.Empty)
        {
            atts.Add(new JProperty("wiperMaskTexture", AddTexture(mat.WiperMaskTexture, TextureType.WiperMask)));
        }

        if (mat.WindshieldDetailNormalTexture != string.Empty)
        {
            atts.Add(new JProperty("windshieldDetailNormalTexture", AddTexture(mat.WindshieldDetailNormalTexture, TextureType.WindshieldDetailNormal)));
        }

        if (mat.ScratchesNormalTexture != string.Empty)
        {
            atts.Add(new JProperty("scratchesNormalTexture", AddTexture(mat.ScratchesNormalTexture, TextureType.ScratchesNormal)));
        }

        if (mat.InsectsAlbedoTexture != string.Empty)
        {
            atts.Add(new JProperty("windshieldInsectsTexture", AddTexture(mat.InsectsAlbedoTexture, TextureType.InsectsAlbedo)));
        }

        if (mat.InsectsMaskTexture != string.Empty)
        {
            atts.Add(new JProperty("windshieldInsectsMaskTexture", AddTexture(mat.InsectsMaskTexture, TextureType.InsectsMask)));
        }

        AddExtension("ASOBO_material_windshield_v3");
        extension.Add(new JProperty("ASOBO_material_windshield_v3", atts));
    }

    /// <summary>
    /// Requires FsVersion.MSFS2024 and a material that receives rain. The side setting is included
    /// only for windshield materials.
    /// </summary>
    private void AddRainOptionsAttributes(Material mat, JObject extension)
    {
        if (_msfsVersion != FsVersion.MSFS2024 || !mat.ReceiveRain) return;

        JObject atts =
        new(
            new JProperty("rainDropScale", mat.RainDropScale)
        );
        if (mat.MaterialType == MaterialType.Windshield)
        {
            atts.Add(new JProperty("rainDropSide", mat.RainOnBackface));
        }

        AddExtension("ASOBO_material_rain_options");
        extension.Add(new JProperty("ASOBO_material_rain_options", atts));
    }

    /// <summary>
    /// The brightness and thickness range are always written for FsVersion.MSFS2024. The thickness
    /// texture is optional.
    /// </summary>
    private void AddIridescentAttributes(Material mat, JObject extension)
    {
        if (_msfsVersion != FsVersion.MSFS2024) return;

        JObject atts = [];
        if (mat.IridescentThicknessTexture != string.Empty)
        {
            atts.Add(new JProperty("iridescentThicknessTexture", AddTexture(mat.IridescentThicknessTexture, TextureType.IridescentThickness)));
        }
        atts.Add(new JProperty("iridescentBrightness", mat.IridescentBrightness));
        atts.Add(new JProperty("iridescentMinThickness", mat.IridescentMinimumThickness));
        atts.Add(new JProperty("iridescentMaxThickness", mat.IridescentMaximumThickness));

        AddExtension("ASOBO_material_iridescent");
        extension.Add(new JProperty("ASOBO_material_iridescent", atts));
    }

    private static void AddPortholeAttributes(JObject material)
    {
        material.Add(new JProperty("extras", new JObject(new JProperty("ASOBO_material_code", "Porthole"))));
    }

    /// <summary>
    /// The colour is written with four components, alpha included.
    /// </summary>
    private void AddSssAttributes(Material mat, JObject extension)
    {
        AddExtension("ASOBO_material_SSS");
        extension.Add(new JProperty("ASOBO_material_SSS", new JObject(new JProperty("SSSColor", AddColor(mat.SssColor, 4)))));
    }

    private void AddFresnelFadeAttributes(Material mat, JObject extension)
    {
        AddExtension("ASOBO_material_fresnel_fade");
        extension.Add(new JProperty("ASOBO_material_fresnel_fade", new JObject
        {
            new JProperty("fresnelFactor", mat.FresnelFactor),
            new JProperty("fresnelOpacityOffset", mat.FresnelOpacityOffset),
        }));
    }

    /// <summary>
    /// Collects the optional detail textures. The scalar settings are added only when at least one
    /// texture is present, so a material without detail textures gets no detail extension. A
    /// material with only a detail normal texture gets detailNormalTexture (with its scale),
    /// UVScale and blendThreshold.
    /// </summary>
    private void AddDetailTextureAttributes(Material mat, JObject extension)
    {
        JObject atts = [];

        if (mat.DetailTexture != string.Empty)
        {
            atts.Add(new JProperty("detailColorTexture", AddTexture(mat.DetailTexture, TextureType.Detail)));
        }

        if (mat.DetailNormalTexture != string.Empty)
        {
            atts.Add(new JProperty("detailNormalTexture", AddTexture(mat.DetailNormalTexture, TextureType.DetailNormal, mat.DetailNormalScale)));
        }

        if (mat.DetailMetallicRoughAoTexture != string.Empty)
        {
            atts.Add(new JProperty("detailMetalRoughAOTexture", AddTexture(mat.DetailMetallicRoughAoTexture, TextureType.DetailMetalicRoughAo)));
        }

        // Decal materials never get a blend mask here, even when one is set.
        if (mat.DetailBlendMaskTexture != string.Empty && mat.MaterialType != MaterialType.Decal)
        {
            atts.Add(new JProperty("blendMaskTexture", AddTexture(mat.DetailBlendMaskTexture, TextureType.DetailBlendMask)));
        }

        if (atts.Children().Any())
        {
            atts.Add(new JProperty("UVScale", mat.DetailMapScale));
            // The UV offset is part of the extension only for FsVersion.MSFS2020.
            if (_msfsVersion == FsVersion.MSFS2020)
                atts.Add(new JProperty("UVOffset", new JArray(mat.DetailOffsetU, mat.DetailOffsetV)));

            atts.Add(new JProperty("blendThreshold", mat.DetailBlendThreshold));
            AddExtension("ASOBO_material_detail_map");
            extension.Add(new JProperty("ASOBO_material_detail_map", atts));
        }
    }

    /// <summary>
    /// Writes the core glTF material fields and the extensions that any material type can use. An
    /// unnamed material is named after the number already written, so the third one becomes
    /// "material02".
    /// </summary>
    private void AddSharedMaterialAttributes(Material mat, JObject material, JObject extension)
    {
        if (!string.IsNullOrEmpty(mat.Name))
            material.Add(new JProperty("name", mat.Name));
        else
            material.Add(new JProperty("name", $"material{_materials.Count:00}"));

        //pbr properties
        JObject pbr = [];
        material.Add(new JProperty("pbrMetallicRoughness", pbr));

        pbr.Add(new JProperty("baseColorFactor", AddColor(mat.DiffuseColor, 4)));
        pbr.Add(new JProperty("roughnessFactor", mat.Roughness));
        pbr.Add(new JProperty("metallicFactor", mat.Metallic));
        if (mat.DiffuseTexture != string.Empty)
        {
            pbr.Add(new JProperty("baseColorTexture", AddTexture(mat.DiffuseTexture, TextureType.Diffuse)));
        }
        if (mat.MetallicSmoothAoTexture != string.Empty)
        {
            // The same file and type pair goes through AddTexture twice, and GetTextureIndex gives
            // both references the same texture index.
            pbr.Add(new JProperty("metallicRoughnessTexture", AddTexture(mat.MetallicSmoothAoTexture, TextureType.MetallicSmoothAo)));
            //Add alongside normal occlusion texture
            material.Add(new JProperty("occlusionTexture", AddTexture(mat.MetallicSmoothAoTexture, TextureType.MetallicSmoothAo)));
        }

        // The emissive colour is multiplied by EmissiveFactor. Colour (1, 0.5, 0) with factor 2
        // gives [2, 1, 0].
        material.Add(new JProperty("emissiveFactor", AddColor(mat.EmissiveColor, 3, mat.EmissiveFactor)));
        if (mat.EmissiveTexture != string.Empty)
        {
            material.Add(new JProperty("emissiveTexture", AddTexture(mat.EmissiveTexture, TextureType.Emissive)));
        }

        if (mat.NormalTexture != string.Empty)
        {
            material.Add(new JProperty("normalTexture", AddTexture(mat.NormalTexture, TextureType.Normal, mat.BumpMapScale)));
        }

        // Uses the material's own UV channel. A non-zero channel becomes texCoord in the texture
        // reference.
        if (mat.ExtraOcclusionTexture != string.Empty)
        {
            AddExtension("ASOBO_extra_occlusion");
            extension.Add(new JProperty("ASOBO_extra_occlusion", new JObject(new JProperty("extraOcclusionTexture",
                AddTexture(mat.ExtraOcclusionTexture, TextureType.ExtraOcclusion, 1, mat.ExtraOcclusionUvChannel)))));
        }

        //Transparency
        if (mat.AlphaMode != Material.EAlphaMode.Opaque)
        {
            // For the simulator formats, dither mode becomes an extension and no alphaMode is
            // written. For plain glTF, dither falls through GetAlphaModeString and is written as
            // "OPAQUE".
            if (_msfsVersion != FsVersion.Unknown && mat.AlphaMode == Material.EAlphaMode.Dither)
            {
                AddExtension("ASOBO_material_alphamode_dither");
                extension.Add(new JProperty("ASOBO_material_alphamode_dither", new JObject(new JProperty("enabled", true))));
            }
            else
            {
                material.Add(new JProperty("alphaMode", GetAlphaModeString(mat.AlphaMode)));
            }
        }

        // glTF uses alphaCutoff only for MASK mode, so it is written only then.
        if (mat.AlphaMode == Material.EAlphaMode.Mask)
        {
            material.Add(new JProperty("alphaCutoff", mat.MaskedThreshold));
        }

        if (_msfsVersion != FsVersion.Unknown && mat.ZBias != 0)
        {
            AddExtension("ASOBO_material_draw_order");
            extension.Add(new JProperty("ASOBO_material_draw_order", new JObject(new JProperty("drawOrderOffset", mat.ZBias))));
        }

        if (_msfsVersion != FsVersion.Unknown && mat.NoShadow)
        {
            AddExtension("ASOBO_material_shadow_options");
            extension.Add(new JProperty("ASOBO_material_shadow_options", new JObject(new JProperty("noCastShadow", mat.NoShadow))));
        }

        if (_msfsVersion != FsVersion.Unknown && mat.DisableMotionBlur)
        {
            AddExtension("ASOBO_material_disable_motion_blur");
            extension.Add(new JProperty("ASOBO_material_disable_motion_blur", new JObject(new JProperty("enabled", mat.DisableMotionBlur))));
        }

        if (mat.DoubleSided)
        {
            material.Add(new JProperty("doubleSided", true));
        }

        // The UV extension is written only when some value differs from its default: no clamping,
        // offsets 0, tiling 1 and rotation 0.
        if (_msfsVersion != FsVersion.Unknown
            && (mat.ClampUvX || mat.ClampUvY || mat.UvOffsetU != 0 || mat.UvOffsetV != 0 || mat.UvTilingU != 1 || mat.UvTilingV != 1 || mat.UvRotation != 0))
        {
            AddExtension("ASOBO_material_UV_options");
            extension.Add(new JProperty("ASOBO_material_UV_options", new JObject
            {
                new JProperty("clampUVX", mat.ClampUvX),
                new JProperty("clampUVY", mat.ClampUvY),
                new JProperty("UVOffsetU", mat.UvOffsetU),
                new JProperty("UVOffsetV", mat.UvOffsetV),
                new JProperty("UVTilingU", mat.UvTilingU),
                new JProperty("UVTilingV", mat.UvTilingV),
                new JProperty("UVRotation", mat.UvRotation),
            }));

        }

        // Road and collision tags apply to both simulator versions. The ground tag is
        // FsVersion.MSFS2024 only.
        if ((_msfsVersion != FsVersion.Unknown && (mat.RoadMaterial || mat.CollisionMaterial)) ||
            (_msfsVersion == FsVersion.MSFS2024 && mat.GroundCollisionMaterial))
        {
            AddExtension("ASOBO_tags");
            var tags = new JArray();
            if (mat.RoadMaterial)
                tags.Add("Road");
            if (mat.CollisionMaterial)
                tags.Add("Collision");
            if (_msfsVersion == FsVersion.MSFS2024 && mat.GroundCollisionMaterial)
                tags.Add("Ground");
            extension.Add(new JProperty("ASOBO_tags", new JObject(new JProperty("tags", tags))));
        }
    }

    /// <summary>
    /// Records each name once and only for the simulator formats, so plain glTF output never lists
    /// extensions.
    /// </summary>
    private void AddExtension(string name)
    {
        if (_msfsVersion != FsVersion.Unknown && !_extensions.Contains(name))
        {
            _extensions.Add(name);
        }
    }

    /// <summary>
    /// Dither and any other unlisted mode give "OPAQUE".
    /// </summary>
    private static string GetAlphaModeString(Material.EAlphaMode alphaMode)
    {
        return alphaMode switch {
            Material.EAlphaMode.Mask => "MASK",
            Material.EAlphaMode.Blend => "BLEND",
            _ => "OPAQUE",
        };
    }

    private static string GetDecalModeString(Material.EDecalMode decalMode) => decalMode switch
    {
        Material.EDecalMode.Frosted => "frosted",
        Material.EDecalMode.BlendMasked => "blendMasked",
        _ => "default"
    };

    private static JArray AddVector(Vector3D vector)
    {
        return new JArray(vector.X, vector.Y, vector.Z);
    }

    /// <summary>
    /// Multiplies each channel, alpha included when count is 4. Colour (0.2, 0.4, 0.6, 0.5) with
    /// count 4 and multiplier 2 gives [0.4, 0.8, 1.2, 1.0].
    /// </summary>
    private static JArray AddColor(Color col, int count, double multiplier = 1) {
        var result = new JArray {
            col.r * multiplier,
            col.g * multiplier,
            col.b * multiplier
        };
        if (count == 4) result.Add(col.a * multiplier);

        return result;
    }

    /// <summary>
    /// As a struct with a string field and an enum field, it compares by value, so List.Contains
    /// and IndexOf match equal file and type pairs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct TextureInformation
    {
        public string Filename;
        public TextureType TextureType;
    }

    /// <summary>
    /// The same file with a different TextureType gets its own entry and therefore its own texture
    /// index. Lookup is a linear search.
    /// </summary>
    private int GetTextureIndex(string texture, TextureType textureType)
    {
        TextureInformation info;
        info.Filename = texture;
        info.TextureType = textureType;

        if (!_textures.Contains(info))
        {
            _textures.Add(info);
        }

        return _textures.IndexOf(info);
    }

    /// <summary>
    /// Builds a glTF texture reference. Scale is written only when it is not 1, and texCoord only
    /// when the channel is not 0. A normal map with scale 0.5 on channel 0 gives {"index": n,
    /// "scale": 0.5}.
    /// </summary>
    private JObject AddTexture(string texture, TextureType textureType, double scale = 1, int uvChannel = 0)
    {
        var textureIndex = GetTextureIndex(texture, textureType);

        JObject values = [];
        values.Add(new JProperty("index", textureIndex));

        if (scale != 1)
            values.Add(new JProperty("scale", scale));

        if (uvChannel != 0)
            values.Add(new JProperty("texCoord", uvChannel));

        return values;
    }

    private static string GetCopyrightText()
    {
        var result = string.Empty;
        if (!string.IsNullOrEmpty(ObjectWriterSettings.Default.AuthorName))
        {
            result += ObjectWriterSettings.Default.AuthorName;
            if (!string.IsNullOrEmpty(ObjectWriterSettings.Default.AuthorCompany))
            {
                result += " - ";
            }
        }
        if (!string.IsNullOrEmpty(ObjectWriterSettings.Default.AuthorCompany))
        {
            result += ObjectWriterSettings.Default.AuthorCompany;
        }
        return result;
    }

    #region writing glTF parts

    /// <summary>
    /// Writes the asset block. For the simulator formats it declares the DirectX tangent-space
    /// normal map convention. Model tags are added as extras named "MCX_" followed by the tag.
    /// </summary>
    private void WriteAsset()
    {
        JObject asset = [];
        var copyrightText = GetCopyrightText();
        if (copyrightText.Length > 0)
            asset.Add(new JProperty("copyright", copyrightText));

        if (_msfsVersion != FsVersion.Unknown)
        {
            AddExtension("ASOBO_normal_map_convention");
            asset.Add(new JProperty("extensions", new JObject(new JProperty("ASOBO_normal_map_convention", new JObject(new JProperty("tangent_space_convention", "DirectX"))))));
        }
        asset.Add(new JProperty("version", "2.0"));
        asset.Add(new JProperty("generator", "ModelConverterX " + VersionInformation.GetExecutingAssemblyVersion(Environment.ProcessPath)));
        if (_obj.NumberOfTags() > 0)
        {
            var extras = new JObject();
            foreach (ObjectTag tag in Enum.GetValues(typeof(ObjectTag)))
            {
                if (_obj.HasTag(tag))
                    extras.Add(new JProperty($"MCX_{tag}", _obj.GetTag(tag)));
            }
            asset.Add(new JProperty("extras", extras));
        }
        _glTf.Add(new JProperty("asset", asset));
        _extensionsUsed = [];
        _glTf.Add(new JProperty("extensionsUsed", _extensionsUsed));
    }

    /// <summary>
    /// Scene 0 lists only node 0, which is the wrapper root that WriteNode emits first.
    /// </summary>
    private void WriteScenes()
    {
        _glTf.Add(new JProperty("scene", 0));
        _glTf.Add(new JProperty("scenes", new JArray(new JObject(new JProperty("nodes", new JArray(0))))));
    }

    /// <summary>
    /// Gives every unnamed node a name built from its visibility condition and mouse rectangle.
    /// Condition "gear" with the same mouse rectangle gives "gear_VC_MC". "a" with rectangle "b"
    /// gives "a_VC_b_MC". A node with neither at NodeList index 5 becomes "node_5".
    /// </summary>
    private static void AssignNodeNames(ObjectModel model)
    {
        foreach (var node in model.NodeList)
        {
            var index = model.NodeList.IndexOf(node);

            if (!node.HasName)
            {
                var x = string.Empty;
                if (!string.IsNullOrEmpty(node.VisibilityCondition))
                {
                    x += node.VisibilityCondition + "_VC";
                }

                if (!string.IsNullOrEmpty(node.MouseRectangle))
                {
                    if (node.MouseRectangle != node.VisibilityCondition)
                        x += "_" + node.MouseRectangle;

                    x += "_MC";
                }

                if (x.Length == 0)
                    x += $"node_{index}";
                node.Name = x;
            }
        }

        //check and fix node names
        foreach (var node in model.NodeList)
        {
            // Duplicate names within one LOD get a numeric suffix by position, so two "door" nodes
            // become "door_0" and "door_1". Once renamed, later nodes with those names pass the
            // uniqueness check.
            if (!model.NameIsUnique(node.Name, node.Lod))
            {
                var nodesWithName = model.GetNodesWithName(node.Name, node.Lod);
                for (var i = 0; i < nodesWithName.Count; i++)
                {
                    nodesWithName[i].Name = nodesWithName[i].Name + $"_{i}";
                }
            }
        }
    }

    /// <summary>
    /// Emits nodes depth-first, in the same order FillDictionaries counted them. An animated node
    /// becomes two entries: the outer one keeps the static transform and has only the next index as
    /// child, while the inner one carries the animation, the children and the mesh.
    /// </summary>
    private void WriteNode(SceneGraphNode node)
    {
        //add node entry
        JObject val = [];
        val.Add(new JProperty("name", node.Name));
        _nodes.Add(val);
        //add elements
        Transformation trans = node.GetTransformation();
        // An identity transform is left out entirely. Otherwise translation, rotation and scale
        // are all written, even when only one of them differs from its default.
        if (!trans.Matrix.IsIdentityMatrix())
        {
            var translation = trans.GetTranslation();
            var rot = trans.GetRotationAsQuaternion();
            var scale = trans.GetScales();

            val.Add(new JProperty("translation", new JArray(translation.X, translation.Y, translation.Z)));
            val.Add(new JProperty("rotation", new JArray(rot.X, rot.Y, rot.Z, rot.W)));
            val.Add(new JProperty("scale", new JArray(scale.X, scale.Y, scale.Z)));
        }
        if (node.HasAnimation())
        {
            //get everything after the last '_'
            var idx = node.Name.LastIndexOf('_');
            var an = "";
            if (idx != -1)
            {
                an = node.Name.Substring(idx + 1);
            }

            val.Add(new JProperty("children", new JArray(_nodeDictionary[node] + 1)));
            // From here on val is the inner animation node, so the children, mesh and skin below
            // attach to it, and WriteAnimations targets it as the last node added.
            val = [];
            val.Add(new JProperty("name", node.GetAnimations()[0].Name+ "_AN_" + an));
            _nodes.Add(val);
            WriteAnimations(node.GetAnimations());
        }
        if (node.Children.Count > 0)
        {
            // Child indices come from _nodeDictionary entries whose key is one of this node's
            // children.
            val.Add(new JProperty("children", new JArray(_nodeDictionary.Where(x => node.Children.Contains(x.Key)).Select(x => x.Value))));
        }

        if (node is ModelPart part)
        {
            val.Add(new JProperty("mesh", _meshDictionary[part]));
            WriteMesh(part);
            if (part.HasBoneWeight)
            {
                val.Add(new JProperty("skin", _skinDictionary[part]));
                WriteSkin(part);
            }
        }
        else if (_msfsVersion != FsVersion.Unknown) //glTF 2.0 does not support specific objects
        {
            switch (node)
            {
                case AttachedLight light:
                    val.Add(WriteLight(light));
                    break;
                case AttachedPlatform platform: {
                    // The mesh index is looked up with an invisible part built by the same call as
                    // in FillDictionaries.
                    val.Add(new JProperty("mesh", _meshDictionary[platform.AsModelPart(0, 0, 0, MaterialType.Invisible)]));
                    WriteMesh(platform.AsModelPart(0, 0, 0, MaterialType.Invisible));
                    break;
                }
            }
        }

        foreach (var child in node.Children)
        {
            WriteNode(child);
        }
    }

    /// <summary>
    /// Keyless animations are skipped. Each remaining one adds a channel and a sampler to the
    /// shared animation with its name, and the channel uses the sampler count before the addition.
    /// If a second node uses "gear", its channel refers to sampler 1, the sampler appended in the
    /// same step.
    /// </summary>
    private void WriteAnimations(List<Animation> nodeAnims)
    {
        foreach (var anim in nodeAnims.Where(anim => anim.Keys.Count > 0))
        {
            if (!_animationDictionary.TryGetValue(anim.Name, out var animContent))
            {
                //Initial Content of the animation
                animContent = new JObject(new JProperty("channels", new JArray()),
                    new JProperty("name", anim.Name),
                    new JProperty("samplers", new JArray()));
                _animationDictionary.Add(anim.Name, animContent);
            }

            var node = _nodes.Count - 1;
            var samplerIndex = ((JArray) ((JObject) animContent)["samplers"]).Children().Count();
            ((JArray) ((JObject) animContent)["channels"]).Add(WriteChannel(anim, node, samplerIndex));
            ((JArray) ((JObject) animContent)["samplers"]).Add(WriteSampler(anim));
        }
    }

    private static JObject WriteChannel(Animation anim, int nodeIndex, int samplerIndex)
    {
        JObject channel = [];
        channel.Add(new JProperty("sampler", samplerIndex));
        channel.Add(new JProperty("target", new JObject(new JProperty("node", nodeIndex), new JProperty("path", GetAnimationPath(anim.Type)))));
        return channel;
    }

    /// <summary>
    /// Any type other than position, rotation and scale throws.
    /// </summary>
    private static string GetAnimationPath(AnimationType animType)
    {
        if (animType == AnimationType.Position)
            return "translation";
        if (animType == AnimationType.Rotation)
            return "rotation";
        if (animType == AnimationType.Scale)
            return "scale";
        throw new InvalidDataException("Unexpected animation type " + animType);
    }

    /// <summary>
    /// Creates the input (time) accessor and then the output accessor, each at the current end of
    /// its stream, then writes the keys so both ranges hold exactly anim.Keys.Count entries. With
    /// scaling 0.5, key times 0, 10 and 20 are stored as 0, 5 and 10.
    /// </summary>
    private JObject WriteSampler(Animation anim)
    {
        var bufferView = anim.Type switch
        {
            AnimationType.Rotation => BufferType.AnimationOutputQuaternion,
            AnimationType.Scale => BufferType.AnimationOutputScale,
            _ => BufferType.AnimationOutputVector
        };
        JObject sampler = [];
        sampler.Add(new JProperty("input", _accessors.Count));

        // The time range written is 0 to the scaled animation length, not the last key time.
        AddAccessor(_bufferViewIndexDict[BufferType.AnimationInput], _bufferViewWriterDict[BufferType.AnimationInput].BaseStream.Length, 5126, anim.Keys.Count, "SCALAR", 0, _animationScaling * anim.GetLength());

        sampler.Add(new JProperty("interpolation", "LINEAR"));
        sampler.Add(new JProperty("output", _accessors.Count));

        AddAccessor(_bufferViewIndexDict[bufferView], _bufferViewWriterDict[bufferView].BaseStream.Length, 5126,
            anim.Keys.Count, GetSamplerType(anim.Type));

        foreach (var key in anim.Keys)
        {
            _bufferViewWriterDict[BufferType.AnimationInput].Write(Convert.ToSingle(_animationScaling * key.Time));
            _bufferViewWriterDict[bufferView].Write(Convert.ToSingle(key.Data[0]));
            _bufferViewWriterDict[bufferView].Write(Convert.ToSingle(key.Data[1]));
            _bufferViewWriterDict[bufferView].Write(Convert.ToSingle(key.Data[2]));
            // Only rotations have a fourth component, matching the VEC4 type and the 16-byte
            // stride of the quaternion stream.
            if (anim.Type == AnimationType.Rotation)
                _bufferViewWriterDict[bufferView].Write(Convert.ToSingle(key.Data[3]));
        }
        return sampler;
    }

    private static string GetSamplerType(AnimationType animType)
    {
        return animType switch
        {
            AnimationType.Position => "VEC3",
            AnimationType.Rotation => "VEC4",
            AnimationType.Scale => "VEC3",
            _ => throw new InvalidDataException("Unexpected animation type " + animType)
        };
    }

    /// <summary>
    /// Advanced lights use their own extension. All other types go through the macro light path.
    /// </summary>
    private JProperty WriteLight(AttachedLight light)
    {
        if (light.Type == LightType.Advanced)
            return WriteAdvancedLight(light);

        return WriteMacroLight(light);
    }

    /// <summary>
    /// FsVersion.MSFS2024 uses the street light extension name, any other version the macro light
    /// name. Point lights get twice the outer cone angle, so 30 becomes 60. All other types get
    /// 360. day_night_cycle is the inverse of ShowDuringDay.
    /// </summary>
    private JProperty WriteMacroLight(AttachedLight light)
    {
        var extensionName = _msfsVersion == FsVersion.MSFS2024
            ? "ASOBO_street_light"
            : "ASOBO_macro_light";

        AddExtension(extensionName);

        var attributeObj = new JObject(
            new JProperty("color", new JArray(
                light.Color.r,
                light.Color.g,
                light.Color.b)),
            new JProperty("intensity", LightUtils.CheckIntensityScaling(light.Strength, _msfsVersion, true)),
            new JProperty("cone_angle", light.Type == LightType.Point ? 2 * light.OuterConeAngle : 360),
            new JProperty("has_symmetry", light.HasSymmetry),
            new JProperty("flash_frequency", light.FlashFrequency),
            new JProperty("flash_duration", light.FlashDuration),
            new JProperty("flash_phase", light.FlashPhase),
            new JProperty("rotation_speed", light.RotationSpeed),
            new JProperty("day_night_cycle", !light.ShowDuringDay));

        // The rotation and random phases exist only in the FsVersion.MSFS2024 extension.
        if (_msfsVersion == FsVersion.MSFS2024)
        {
            attributeObj.Add(new JProperty("rotation_phase", light.RotationPhase));
            attributeObj.Add(new JProperty("random_phase", light.RandomPhase));
        }

        return new JProperty("extensions", new JObject(new JProperty(extensionName, attributeObj)));
    }

    /// <summary>
    /// Inner and outer cone angles and the source radius are written as stored, without conversion.
    /// </summary>
    private JProperty WriteAdvancedLight(AttachedLight light)
    {
        AddExtension("ASOBO_advanced_light");
        var attributeObj = new JObject(
            new JProperty("color", new JArray(
                light.Color.r,
                light.Color.g,
                light.Color.b)),
            new JProperty("intensity", LightUtils.CheckIntensityScaling(light.Strength, _msfsVersion, true)),
            new JProperty("inner_cone_angle", light.InnerConeAngle),
            new JProperty("outer_cone_angle", light.OuterConeAngle),
            new JProperty("source_radius", light.SourceRadius),
            new JProperty("day_night_cycle", !light.ShowDuringDay),
            new JProperty("channel_exterior", light.ChannelExterior),
            new JProperty("channel_interior", light.ChannelInterior));

        return new JProperty("extensions", new JObject(new JProperty("ASOBO_advanced_light", attributeObj)));
    }

    /// <summary>
    /// Adds a skin whose inverse bind matrices come from WriteBonePoseMatrices. Joints are the node
    /// indices of the part's pose bones in pose order, and the skeleton is the first joint, so an
    /// empty pose list makes the [0] access throw.
    /// </summary>
    private void WriteSkin(ModelPart part)
    {
        JObject skin = [];
        _skins.Add(skin);
        skin.Add(new JProperty("inverseBindMatrices", WriteBonePoseMatrices(part)));

        var poseIndices = part.GetBonePoseIndices();
        skin.Add(new JProperty("skeleton", GetBoneNodes(poseIndices)[0]));
        skin.Add(new JProperty("joints", new JArray(GetBoneNodes(poseIndices))));
    }

    /// <summary>
    /// A bone index missing from _boneNodeDictionary leaves the array's default 0 at that position.
    /// </summary>
    private int[] GetBoneNodes(List<int> boneIndices)
    {
        var nodes = new int[boneIndices.Count];
        for (var i = 0; i < boneIndices.Count; i++)
        {
            if (_boneNodeDictionary.TryGetValue(boneIndices[i], out var nodeIndex)) nodes[i] = nodeIndex;
        }
        return nodes;
    }

    /// <summary>
    /// Each part becomes a mesh with a single triangle primitive. Optional attributes are added
    /// only when the part has them. The name uses the mesh index, so mesh 7 is "part007".
    /// </summary>
    private void WriteMesh(ModelPart part)
    {
        JObject mesh = [];
        _meshes.Add(mesh);
        var indices = WriteBufferData(part);
        JObject attributes = new(
            new JProperty("POSITION", indices.Position),
            new JProperty("NORMAL", indices.Normal),
            new JProperty("TEXCOORD_0", indices.TextureCoordinate));
        if (part.HasTextureCoordinate2)
        {
            attributes.Add(new JProperty("TEXCOORD_1", indices.TextureCoordinate2));
        }
        if (part.HasColor)
        {
            attributes.Add(new JProperty("COLOR_0", indices.Color));
        }
        if (part.HasBoneWeight)
        {
            attributes.Add(new JProperty("WEIGHTS_0", indices.Weight));
            attributes.Add(new JProperty("JOINTS_0", indices.BoneIndex));
        }
        mesh.Add(
            new JProperty("primitives",
                new JArray(
                    new JObject(
                        new JProperty("attributes", attributes),
                        new JProperty("indices", indices.Index),
                        new JProperty("mode", 4), //TRIANGLES
                        new JProperty("material", _materialDictionary[part.Material])))));
        mesh.Add(new JProperty("name", $"part{_meshDictionary[part]:000}"));
    }

    /// <summary>
    /// glTF requires min and max for POSITION accessors, so they are computed from the float
    /// triples. An empty array leaves min at double.MaxValue and max at double.MinValue.
    /// </summary>
    private static void CalculateMinMax(float[] positions, out Vector3D min, out Vector3D max)
    {
        min = new Vector3D(double.MaxValue, double.MaxValue, double.MaxValue);
        max = new Vector3D(double.MinValue, double.MinValue, double.MinValue);

        for (var i = 0; i < positions.Length / 3; i++)
        {
            if (positions[3 * i] < min.X)
                min.X = positions[3 * i];

            if (positions[3 * i] > max.X)
                max.X = positions[3 * i];

            if (positions[3 * i + 1] < min.Y)
                min.Y = positions[3 * i + 1];

            if (positions[3 * i + 1] > max.Y)
                max.Y = positions[3 * i + 1];

            if (positions[3 * i + 2] < min.Z)
                min.Z = positions[3 * i + 2];

            if (positions[3 * i + 2] > max.Z)
                max.Z = positions[3 * i + 2];
        }
    }

    /// <summary>
    /// Flattens each 4x4 pose matrix into 16 floats and writes them after a MAT4 accessor whose
    /// index is read first. Three matrices give 48 floats, 192 bytes.
    /// </summary>
    private int WriteBonePoseMatrices(ModelPart part)
    {
        var matrices = part.GetBonePoseMatrices();
        var values = new float[16 * matrices.Length];
        for (var m = 0; m < matrices.Length; m++)
        {
            Array.Copy(matrices[m].GetData(), 0, values, m*16, 16);
        }

        var accessorIndex = _accessors.Children().Count();

        AddAccessor(_bufferViewIndexDict[BufferType.BonePoseMatrix],
            _bufferViewWriterDict[BufferType.BonePoseMatrix].BaseStream.Length,
            5126,
            matrices.Length,
            "MAT4");

        foreach (var value in values) //interpreted as column-major order
        {
            _bufferViewWriterDict[BufferType.BonePoseMatrix].Write(value);
        }

        return accessorIndex;
    }

    /// <summary>
    /// For each attribute, the accessor is created first, at the current length of its stream, and
    /// then the data is appended. Every per-vertex accessor counts positions.Length / 3 vertices,
    /// so all arrays are expected to hold as many vertices as the positions.
    /// </summary>
    private AccessorIndices WriteBufferData(ModelPart part)
    {
        AccessorIndices index = new();

        //positions
        var positions = part.PositionArray;
        var normals = part.NormalArray;
        var texCoords = part.TextureCoordinateArray;
        var texCoords2 = part.TextureCoordinate2Array;
        var colors = part.ColorArray;
        var weights = part.WeightArray;
        var boneIndicesLocal = GetLocalBoneIndices(part);

        CalculateMinMax(positions, out var min, out var max);

        index.Position = _accessors.Children().Count();
        AddAccessor(_bufferViewIndexDict[BufferType.Position],
            _bufferViewWriterDict[BufferType.Position].BaseStream.Length, 5126, positions.Length / 3, "VEC3", min,
            max);

        index.Normal = _accessors.Children().Count();
        AddAccessor(_bufferViewIndexDict[BufferType.Normal],
            _bufferViewWriterDict[BufferType.Normal].BaseStream.Length, 5126, positions.Length / 3, "VEC3");

        index.TextureCoordinate = _accessors.Children().Count();
        AddAccessor(_bufferViewIndexDict[BufferType.TextureCoordinate],
            _bufferViewWriterDict[BufferType.TextureCoordinate].BaseStream.Length, 5126,
            positions.Length / 3,
            "VEC2");

        index.TextureCoordinate2 = -1;
        if (texCoords2 != null)
        {
            index.TextureCoordinate2 = _accessors.Children().Count();
            AddAccessor(_bufferViewIndexDict[BufferType.TextureCoordinate2],
                _bufferViewWriterDict[BufferType.TextureCoordinate2].BaseStream.Length, 5126,
                positions.Length / 3,
                "VEC2");
        }

        index.Color = -1;
        if (colors != null)
        {
            index.Color = _accessors.Children().Count();
            AddAccessor(_bufferViewIndexDict[BufferType.Color],
                _bufferViewWriterDict[BufferType.Color].BaseStream.Length, 5126, positions.Length / 3, "VEC4");
        }

        index.Weight = -1;
        if (weights != null)
        {
            index.Weight = _accessors.Children().Count();
            AddAccessor(_bufferViewIndexDict[BufferType.Weight], _bufferViewWriterDict[BufferType.Weight].BaseStream.Length, 5126, positions.Length / 3, "VEC4");
        }

        index.BoneIndex = -1;
        if (boneIndicesLocal != null)
        {
            index.BoneIndex = _accessors.Children().Count();
            // Bone indices use component type 5123 (unsigned 16-bit) to match the ushort values
            // written below. The float attributes use 5126.
            AddAccessor(_bufferViewIndexDict[BufferType.BoneIndex], _bufferViewWriterDict[BufferType.BoneIndex].BaseStream.Length, 5123, positions.Length / 3, "VEC4");
        }

        //write data
        for (var i = 0; i < positions.Length / 3; i++)
        {
            _bufferViewWriterDict[BufferType.Position].Write(positions[i * 3]);
            _bufferViewWriterDict[BufferType.Position].Write(positions[i * 3 + 1]);
            _bufferViewWriterDict[BufferType.Position].Write(positions[i * 3 + 2]);

            // When the material assumes a vertical normal, every normal is written as (0, 1, 0)
            // and the part's own normals are ignored.
            if (part.Material.AssumeVerticalNormal)
            {
                _bufferViewWriterDict[BufferType.Normal].Write(0f);
                _bufferViewWriterDict[BufferType.Normal].Write(1f);
                _bufferViewWriterDict[BufferType.Normal].Write(0f);
            }
            else
            {
                _bufferViewWriterDict[BufferType.Normal].Write(normals[i * 3]);
                _bufferViewWriterDict[BufferType.Normal].Write(normals[i * 3 + 1]);
                _bufferViewWriterDict[BufferType.Normal].Write(normals[i * 3 + 2]);
            }

            _bufferViewWriterDict[BufferType.TextureCoordinate].Write(texCoords[i * 2]);
            // V is flipped for glTF's top-left texture origin, so 0.25 is written as 0.75.
            _bufferViewWriterDict[BufferType.TextureCoordinate].Write(1 - texCoords[i * 2 + 1]);

            if (texCoords2 != null)
            {
                _bufferViewWriterDict[BufferType.TextureCoordinate2].Write(texCoords2[i * 2]);
                _bufferViewWriterDict[BufferType.TextureCoordinate2].Write(1 - texCoords2[i * 2 + 1]);
            }

            if (colors != null)
            {
                _bufferViewWriterDict[BufferType.Color].Write(colors[i * 4]);
                _bufferViewWriterDict[BufferType.Color].Write(colors[i * 4 + 1]);
                _bufferViewWriterDict[BufferType.Color].Write(colors[i * 4 + 2]);
                _bufferViewWriterDict[BufferType.Color].Write(colors[i * 4 + 3]);
            }

            if (weights != null)
            {
                _bufferViewWriterDict[BufferType.Weight].Write(weights[i * 4]);
                _bufferViewWriterDict[BufferType.Weight].Write(weights[i * 4 + 1]);
                _bufferViewWriterDict[BufferType.Weight].Write(weights[i * 4 + 2]);
                _bufferViewWriterDict[BufferType.Weight].Write(weights[i * 4 + 3]);
            }

            if (boneIndicesLocal != null)
            {
                _bufferViewWriterDict[BufferType.BoneIndex].Write(boneIndicesLocal[i * 4]);
                _bufferViewWriterDict[BufferType.BoneIndex].Write(boneIndicesLocal[i * 4 + 1]);
                _bufferViewWriterDict[BufferType.BoneIndex].Write(boneIndicesLocal[i * 4 + 2]);
                _bufferViewWriterDict[BufferType.BoneIndex].Write(boneIndicesLocal[i * 4 + 3]);
            }
        }

        //indices
        var indices = part.IndexArray;
        index.Index = _accessors.Children().Count();
        // Indices use 5125 (unsigned 32-bit) and stay local to the part. They work because this
        // part's position accessor starts at the part's first vertex.
        AddAccessor(_bufferViewIndexDict[BufferType.Index], _bufferViewWriterDict[BufferType.Index].BaseStream.Length, 5125, indices.Length, "SCALAR");
        foreach (var value in indices)
        {
            _bufferViewWriterDict[BufferType.Index].Write(value);
        }

        return index;
    }

    /// <summary>
    /// Accessor indices of one part's attributes. Optional attributes hold -1 when absent.
    /// </summary>
    private struct AccessorIndices
    {
        public int Position;
        public int Normal;
        public int TextureCoordinate;
        public int TextureCoordinate2;
        public int Index;
        public int Color;
        public int Weight;
        public int BoneIndex;
    }
    /// <summary>
    /// Converts the part's model-wide bone indices into positions in its pose list, which is what
    /// JOINTS_0 expects. With pose indices [7, 3], indices [3, 7, 0, 0] and weights [0.6, 0.4, 0,
    /// 0] give [1, 0, 0, 0]. A weighted bone missing from the pose list makes the dictionary lookup
    /// throw.
    /// </summary>
    private static ushort[] GetLocalBoneIndices(ModelPart part)
    {
        if (!part.HasBoneWeight)
            return null;

        var indices = part.BoneIndexArray;
        var weights = part.WeightArray;
        var mappingTable = GetBoneMapping(part);
        var result = new ushort[indices.Length];

        // Although the spec allows for constructing only valid vertices with 4 bones per vertices
        // i.e. bones with a weight of 0 have to be "continuous", this is at this point not checked for.
        // Instead, not used but defined joints are fixed to be "bone 0" here.

        for (var i = 0; i < indices.Length; i++)
        {
            result[i] = weights[i] > 0 ? mappingTable[indices[i]] : (ushort)0;
        }
        return result;
    }

    /// <summary>
    /// Maps each pose bone index to its position in the list. A repeated index makes Add throw, and
    /// more than 65536 entries overflow Convert.ToUInt16.
    /// </summary>
    private static Dictionary<int, ushort> GetBoneMapping(ModelPart part)
    {
        var poseIndices = part.GetBonePoseIndices();
        var mappingTable = new Dictionary<int, ushort>();

        for (var i = 0; i < poseIndices.Count; i++)
        {
            mappingTable.Add(poseIndices[i], Convert.ToUInt16(i));
        }

        return mappingTable;
    }

    /// <summary>
    /// min and max are written only when both are given, as the position accessor does.
    /// </summary>
    private void AddAccessor(int view, long offset, int componentType, int count, string type, Vector3D min = null, Vector3D max = null)
    {
        JObject accessor = [];
        accessor.Add(new JProperty("bufferView", view));
        accessor.Add(new JProperty("byteOffset", offset));
        accessor.Add(new JProperty("componentType", componentType));
        accessor.Add(new JProperty("count", count));
        accessor.Add(new JProperty("type", type));

        if (min != null && max != null)
        {
            accessor.Add(new JProperty("min", AddVector(min)));
            accessor.Add(new JProperty("max", AddVector(max)));
        }

        _accessors.Add(accessor);
    }

    /// <summary>
    /// Overload for scalar accessors: min and max become one-element arrays, as used for animation
    /// time ranges.
    /// </summary>
    private void AddAccessor(int view, long offset, int componentType, int count, string type,
        double min, double max)
    {

        JObject accessor = [];
        accessor.Add(new JProperty("bufferView", view));
        accessor.Add(new JProperty("byteOffset", offset));
        accessor.Add(new JProperty("componentType", componentType));
        accessor.Add(new JProperty("count", count));
        accessor.Add(new JProperty("type", type));
        accessor.Add(new JProperty("min", new JArray(min)));
        accessor.Add(new JProperty("max", new JArray(max)));

        _accessors.Add(accessor);
    }

    #endregion
}
