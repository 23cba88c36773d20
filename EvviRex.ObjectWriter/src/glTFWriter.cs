/*
 * Converts an ObjectModel into glTF 2.0 output: one JSON file and one binary .bin file per LOD,
 * plus an optional XML sidecar describing LODs, animations and behaviours. Write clones the model,
 * adjusts lights and axes, and names the nodes. For each LOD it rebuilds the JSON root and its
 * arrays, precomputes node, part and material indices, and opens one in-memory stream per buffer
 * type. It then walks the scene graph depth-first, appending nodes, meshes, accessors and
 * animations. Materials and textures are added next, and the streams are finally joined into the
 * .bin file. The shared fields are reset for each LOD, and this call order matters because later
 * steps read indices and stream lengths that earlier steps produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;

using Newtonsoft.Json.Linq;

using EvviRex.Geometry;
using EvviRex.ObjectModel3D;
using EvviRex.Coordinates;
using EvviRex.XPUtils;
using EvviRex.TextureObject;

using EvviRex.Interfaces;
using EvviRex.FSUtils;
using EvviRex.Utils;
using EvviRex.LicenseHelper;

namespace EvviRex.ObjectWriter
{
    /// <summary>
    /// Implements the writer interface and the two event-transmission interfaces. The instance is
    /// registered with the EventDistributor singleton on construction and unregistered only in the
    /// finalizer, so unregistering happens whenever the garbage collector runs it.
    /// </summary>
    public class glTFWriter : IObjectWriter, TransmitEventLogMessage, TransmitProgressMessage
    {
        /// <summary>
        /// Replaced with a fresh wrapper at the start of every Write call. FillDictionaries, the
        /// material methods, WriteNode and WriteSampler read it, so none of them may be called
        /// before Write has set it.
        /// </summary>
        private ObjectWriterSettingsWrapper settings;

        /// <summary>
        /// Root JSON object, rebuilt for each LOD. WriteAsset and WriteScenes add to it first, then
        /// AddElements adds nodes through images, and CreateBuffers adds bufferViews and buffers
        /// last. The properties appear in the output in that insertion order.
        /// </summary>
        private JObject glTF;
        //The structure is not directly 1:1 to the JSON format for several reasons. Mapping between the structure here and the JSON structure is the responsibility of the jobjects themselves
        private JArray nodes;
        private JArray meshes;
        private JArray accessors;
        private JArray materials;
        /// <summary>
        /// This same JArray instance is inserted into glTF by WriteAsset while still empty and is
        /// filled from the extensions list only at the end of AddElements. If nothing is filled,
        /// AddElements removes it.
        /// </summary>
        private JArray extensionsUsed;
        /// <summary>
        /// Extension names gathered while materials and lights are written. AddExtension keeps this
        /// list free of duplicates and leaves it empty while the extension setting is off.
        /// </summary>
        private List<String> extensions;


        //Index of each scene graph node in the list of written nodes
        private Dictionary<SceneGraphNode, int> nodeDictionary;

        //Each partindex gets the next available partindex in the list of meshes
        private Dictionary<ModelPart, int> partDictionary;

        //The count of the material matches the count of the (meshes => primitives => material)
        private Dictionary<Material, int> materialDictionary;

        /// <summary>
        /// Every value that is present gets its own buffer view and its own stride in
        /// GetByteStride. Color, AnimationInput and the two animation output types are created only
        /// when the current LOD needs them.
        /// </summary>
        private enum BufferType { Position, Normal, TextureCoordinate, Index, AnimationInput, AnimationOutputVector, AnimationOutputQuaternion, Color }

        //Animation JObjects by animation name
        private Dictionary<string, object> animationDictionary;

        //textures don't have to be named textureXX, they can be moved to a subfolder or use their full path
        private List<String> textureList;

        /// <summary>
        /// The single-LOD model for the LOD currently being written. FillDictionaries,
        /// PrepareBufferViews and WriteNode all read from it.
        /// </summary>
        private ObjectModel obj;

        /// <summary>
        /// Holds indices into the accessors array for one mesh, as returned by WriteBufferData.
        /// Color is -1 when no color accessor was written.
        /// </summary>
        private struct AccessorIndices
        {
            public int Position;
            public int Normal;
            public int TextureCoordinate;
            public int Index;
            public int Color;
        }

        //You cannot use an accessor for px's data in the same buffer view as possibly different accessors data (such as py)
        // => Separate buffer views for each buffer type
        private Dictionary<BufferType, int> bufferViewIndexDict;
        /// <summary>
        /// Each writer wraps its own MemoryStream. The stream length at the moment an accessor is
        /// created becomes that accessor's byteOffset inside the view, so accessors must be added
        /// before their data is written. CreateBuffers later copies every non-empty stream into the
        /// .bin file.
        /// </summary>
        private Dictionary<BufferType, BinaryWriter> bufferViewWriterDict;

        public event EventLogMessage EventLogMessage;
        public event ProgressMessage ProgressMessage;

        /*
         * Constructor
         */
        public glTFWriter()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }

        /*
         * Destructor
         */
        ~glTFWriter()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        /// <summary>
        /// Returns a single entry, matching the single entry from GetDescription; Write does not
        /// use its subWriterIndex argument.
        /// </summary>
        public String[] GetExtension()
        {
            return new String[] { "gltf" };
        }

        public String[] GetDescription()
        {
            return new String[] { "glTF" };
        }

        /// <summary>
        /// The null check lets the writer run with no subscribers. Each message is stamped with the
        /// local time and the fixed source name.
        /// </summary>
        private void RaiseLogEvent(String message, EventLogLevel level)
        {
            if (EventLogMessage != null)
            {
                EventLogMessage(message, "glTFWriter", System.DateTime.Now, level);
            }
        }

        private void RaiseProgressEvent(double progress)
        {
            if (ProgressMessage != null)
            {
                ProgressMessage(progress, "Writing glTF");
            }
        }

        /// <summary>
        /// Returns true whatever the arguments are; neither parameter is read.
        /// </summary>
        public bool CheckSettingsCorrectForUsage(bool visualFeedback, int subWriterIndex)
        {
            return (true);
        }

        /// <summary>
        /// Appends a clone of the same fix transformation to the TransformItems of every
        /// AttachedLight in AttachedObjectList, so each light owns a separate instance. Write calls
        /// this before the ENU-to-EDN root node is inserted, which keeps that axis conversion a
        /// single transform at the root, above every light's own fix.
        /// </summary>
        private void AdjustLightDirection(ObjectModel model)
        {
            //Even though the METL format uses a left-handed system, lights are still oriented along the positive z axis
            // => Need to rotate by 180 degrees around the x axis
            // => This needs to happen in such a way that it doesn't affect the later ENU <=> EDN conversion
            // => Apply this transform to all lights
            Transformation postLightConversionFix = new Transformation();
            // This matrix maps y to -z and z to y, a quarter turn about x; the glTF reader turns
            // each light back by the inverse matrix.
            postLightConversionFix.SetRotationByMatrix(   1,    0,    0,
                                                          0,    0,    1,
                                                          0,   -1,    0);
            // Only entries that are AttachedLight are touched; all other attached objects keep
            // their transforms unchanged.
            foreach (AttachedObject lo in model.AttachedObjectList)
            {
                if (lo is AttachedLight)
                {
                    ((AttachedLight)lo).TransformItems.Add(postLightConversionFix.Clone());
                }
            }
        }

        public void Write(String fileName, ObjectModel objectModel, int subWriterIndex)
        {
            RaiseLogEvent("Starting writing of file " + fileName, EventLogLevel.Information);
            RaiseProgressEvent(0.0);

            // A new wrapper is made for each call, so settings changed between calls take effect
            // on the next Write.
            settings = new ObjectWriterSettingsWrapper();

            //Clone the input model, so that any changes can be made without affecting the caller.
            ObjectModel model = objectModel.Clone();

            // Applied to the clone before any other step, so the light fix, the axis conversion
            // and the LOD split all act on the rotated model.
            if (settings.Rotate180Degrees)
            {
                model.Rotate(0, 0, 180, AxisRotationOrder.ZYX, true);
            }

            // Entered only when the model disallows animation export and the license lacks the
            // export-animations feature. The warning is logged only if the model actually has
            // animation, while AnimationFixer.Perform runs on the clone, with a null second
            // argument, in every case that enters the branch.
            if (model.DisallowAnimationExport && !LicenseValidator.Instance.ContainsProductFeature(ProductFeatures.ExportAnimations))
            {
                if (model.HasAnimation())
                {
                    RaiseLogEvent("Exporting of animations is disabled because the model was imported from a MDL or BGL file.", EventLogLevel.Warning);
                }
                //Fix any animations that are broken
                new EvviRex.ObjectEditor.AnimationFixer().Perform(model, null);
            }

            AdjustLightDirection(model);
            
            //Output in left-handed Y-up.
            SceneGraphNode sgnodeCorrectCoord = new SceneGraphNode();
            sgnodeCorrectCoord.AddTransformENUtoEDN();
            sgnodeCorrectCoord.AddChild(model.RootNode);
            model.RootNode = sgnodeCorrectCoord;
            model.OptimizeSceneGraph();

            // Runs once on the whole model, before the LOD loop, so every LOD file uses the same
            // node names.
            AssignNodeNames(model);

            //Write out one file per LOD. If only one LOD is present, there's no need for differentiating names.
            Boolean multipleLODs = model.GetNumberOfLODs() > 1;

            if (multipleLODs)
            {
                RaiseLogEvent("Object contains multiple LODs, these will be exported as separate objects.", EventLogLevel.Information);
            }

            // Counts the position in the order GetLODs returns, not the LOD value itself. For
            // example, two LODs written for plane.gltf become plane_LOD0.gltf and plane_LOD1.gltf.
            // WriteXMLLOD relies on the same counting from zero.
            Int32 outputLODCount = 0;
            foreach (Int32 lod in model.GetLODs(false))
            {
                obj = model.GetOnlyLOD(lod);

                // Every per-LOD field is recreated here or inside the called methods, so nothing
                // from the previous LOD's JSON or indices carries over. The exception is the
                // shared settings.
                glTF = new JObject();

                WriteAsset();

                WriteScenes();

                nodes = new JArray();
                meshes = new JArray();
                accessors = new JArray();
                extensions = new List<String>();
                animationDictionary = new Dictionary<string, object>();

                // Must run before WriteNode, because WriteNode looks up child node indices, mesh
                // indices and material indices before those nodes and meshes have been written.
                FillDictionaries();

                // Must run before WriteNode, because WriteBufferData and WriteSampler write into
                // the streams created here and read their view indices.
                PrepareBufferViews();

                // Starts the depth-first walk. The root is appended first, so it becomes glTF node
                // 0, which is the only node WriteScenes lists.
                WriteNode(obj.RootNode);

                //Will also create materials
                AddElements();

                String outputFileName = fileName;
                if (multipleLODs)
                {
                    outputFileName = GetLODModelName(fileName, outputLODCount);
                    outputLODCount++;
                }

                // Runs after AddElements so that every accessor, and every byte it describes,
                // already exists. For plane_LOD1.gltf the binary file is plane_LOD1.bin, written
                // beside it, and the JSON only stores the bare file name.
                CreateBuffers(Path.ChangeExtension(outputFileName, ".bin"));

                //Just dump the JSON entirety of the glTF to the file in one go, instead of writing every element while it happens.
                StreamWriter writer = new StreamWriter(outputFileName);
                writer.Write(glTF.ToString());
                writer.Close();

                // This local wrapper hides the field of the same name. The XML is written on every
                // loop pass with the base fileName and the whole model, so each pass writes the
                // same .xml path.
                ObjectWriterSettingsWrapper settings = new ObjectWriterSettingsWrapper();
                if (settings.WriteModelXML == true)
                {
                    WriteModelXML(Path.ChangeExtension(fileName, "xml"), model);
                }

                // Raised once per LOD with the base file name, so with several LODs progress
                // reaches 1 more than once.
                RaiseLogEvent("Finished writing of file " + fileName, EventLogLevel.Information);
                RaiseProgressEvent(1);
            }
        }

        /// <summary>
        /// Inserts _LOD and the counter before the extension while keeping the directory. For
        /// example, out/plane.gltf with 2 gives out/plane_LOD2.gltf, and a bare plane.gltf with 0
        /// gives plane_LOD0.gltf, because the directory part is empty.
        /// </summary>
        private String GetLODModelName(String fileName, Int32 lod)
        {
            return String.Format("{0}_LOD{1}{2}", Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName)), lod, Path.GetExtension(fileName));
        }

        /// <summary>
        /// The sections appear in a fixed order: header, the LODS list only for models with more
        /// than one LOD, animations, then behaviours. The last two use the inverse of the condition
        /// under which Write logs the disabled-animations warning.
        /// </summary>
        private void WriteModelXML(String filename, ObjectModel model)
        {
            StreamWriter xmlFile;

            xmlFile = new StreamWriter(filename);

            xmlFile.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // The doubled braces are escapes for String.Format, so the GUID is written wrapped in
            // one pair of literal braces.
            xmlFile.WriteLine("<ModelInfo guid=\"{{{0}}}\" version=\"1.1\">", model.GUID);

            if (model.GetNumberOfLODs() > 1)
            {
                WriteXMLLOD(xmlFile, model, filename);
            }

            if (!model.DisallowAnimationExport || LicenseValidator.Instance.ContainsProductFeature(ProductFeatures.ExportAnimations))
            {
                WriteXMLAnimation(xmlFile, model);
            }

            if (!model.DisallowAnimationExport || LicenseValidator.Instance.ContainsProductFeature(ProductFeatures.ExportAnimations))
            {
                // The Behaviors element is opened only when at least one node has a visibility
                // condition or a mouse rectangle. Even then, the two helpers may write no
                // components inside it.
                if (model.HasVisibilityConditions() || model.HasMouseRectangles())
                {
                    xmlFile.WriteLine("  <Behaviors>");
                    WriteXMLVisibilityCondition(xmlFile, model);
                    WriteXMLMouseRect(xmlFile, model);
                    xmlFile.WriteLine("  </Behaviors>");
                }
            }

            xmlFile.WriteLine("</ModelInfo>");
            xmlFile.Close();
        }

        /// <summary>
        /// Returns true when any animation on the node has the same name as its
        /// VisibilityCondition. The loop does not stop at the first match, so all animations are
        /// always scanned.
        /// </summary>
        private bool VisibilityConditionHasMatchingAnimation(SceneGraphNode node)
        {
            bool found = false;

            foreach (Animation animation in node.GetAnimations())
            {
                if (animation.Name == node.VisibilityCondition)
                {
                    found = true;
                }
            }

            return (found);
        }

        /// <summary>
        /// Same name check as VisibilityConditionHasMatchingAnimation, but against MouseRectangle.
        /// </summary>
        private bool MouseRectangleHasMatchingAnimation(SceneGraphNode node)
        {
            bool found = false;

            foreach (Animation animation in node.GetAnimations())
            {
                if (animation.Name == node.MouseRectangle)
                {
                    found = true;
                }
            }

            return (found);
        }

        /// <summary>
        /// A component is written only when the node has a condition, no animation on the node
        /// shares its name, and ModelDef returns XML for it. The ID joins node and condition with
        /// _Vis_, and the returned XML is re-indented and nested under the component.
        /// </summary>
        private void WriteXMLVisibilityCondition(StreamWriter xmlFile, ObjectModel model)
        {
            foreach (SceneGraphNode node in model.NodeList)
            {
                if ((node.VisibilityCondition != null) && (!VisibilityConditionHasMatchingAnimation(node)))
                {
                    XmlNode visibilityCondition;

                    visibilityCondition = ModelDef.Instance.GetVisibilityXml(node.VisibilityCondition);

                    if (visibilityCondition != null)
                    {
                        xmlFile.WriteLine("    <Component ID=\"{0}_Vis_{1}\" Node=\"{0}\">", node.Name, node.VisibilityCondition);
                        foreach (String line in PrettyXML(visibilityCondition.OuterXml))
                        {
                            xmlFile.WriteLine("      {0}", line);
                        }
                        xmlFile.WriteLine("    </Component>");
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the visibility components, using MouseRectangle,
        /// GetMouseRectXml and an ID joined with _MouseRect_.
        /// </summary>
        private void WriteXMLMouseRect(StreamWriter xmlFile, ObjectModel model)
        {
            foreach (SceneGraphNode node in model.NodeList)
            {
                if ((node.MouseRectangle != null) && (!MouseRectangleHasMatchingAnimation(node)))
                {
                    XmlNode mouseRect;

                    mouseRect = ModelDef.Instance.GetMouseRectXml(node.MouseRectangle);

                    if (mouseRect != null)
                    {
                        xmlFile.WriteLine("    <Component ID=\"{0}_MouseRect_{1}\" Node=\"{0}\">", node.Name, node.MouseRectangle);
                        foreach (String line in PrettyXML(mouseRect.OuterXml))
                        {
                            xmlFile.WriteLine("      {0}", line);
                        }
                        xmlFile.WriteLine("    </Component>");
                    }
                }
            }
        }

        /// <summary>
        /// Reparsing with XElement produces indented text, which is split on Environment.NewLine so
        /// callers can add their own prefix to each line. Malformed XML makes XElement.Parse throw.
        /// </summary>
        private String[] PrettyXML(string dirtyXML)
        {
            return System.Xml.Linq.XElement.Parse(dirtyXML).ToString().Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);
        }

        /// <summary>
        /// Keeps the longest length seen for each animation name across all nodes. If two nodes
        /// both carry door with lengths 50 and 80, the entry for door is 80.
        /// </summary>
        private Dictionary<String, Double> GetAnimationLengthDict(ObjectModel model)
        {
            Dictionary<String, Double> result = new Dictionary<string, double>();

            foreach (SceneGraphNode sceneNode in model.NodeList)
            {
                foreach (Animation anim in sceneNode.GetAnimations())
                {
                    if (!result.ContainsKey(anim.Name))
                    {
                        result.Add(anim.Name, anim.GetLength());
                    }
                    else
                    {
                        result[anim.Name] = Math.Max(anim.GetLength(), result[anim.Name]);
                    }
                }
            }

            return (result);
        }

        /// <summary>
        /// Skips the first and last lines of the pretty-printed document, which drops the outer
        /// element's opening and closing tags and writes only its inner content into ModelInfo. A
        /// document that prints as one line writes nothing.
        /// </summary>
        private void WriteXMLAnimation(StreamWriter xmlFile, ObjectModel model)
        {
            XmlDocument animationModelDef;
            String[] animationModelDefLines;

            animationModelDef = ModelDef.Instance.GetModelDefUsedOnly(model.GetAnimationNames(), GetAnimationLengthDict(model));

            animationModelDefLines = PrettyXML(animationModelDef.InnerXml);

            for (Int32 i = 1; i < animationModelDefLines.Length - 1; i++)
            {
                xmlFile.WriteLine(animationModelDefLines[i]);
            }
        }

        /// <summary>
        /// Each LOD entry pairs a minimum size, computed from the LOD value and the LODResolution
        /// setting and formatted with the invariant culture, with the file name Write gives that
        /// LOD. Both sides iterate GetLODs(false) with a counter starting at 0, so the names agree.
        /// </summary>
        private void WriteXMLLOD(StreamWriter xmlFile, ObjectModel model, String filename)
        {
            ObjectModel3DSettingsWrapper model3DSettings = new ObjectModel3DSettingsWrapper();
            Double lodResolution = model3DSettings.LODResolution;
            int lodIndex = 0;
            String strippedFilename = Path.ChangeExtension(Path.GetFileName(filename), "gltf");

            xmlFile.WriteLine("  <LODS>");
            foreach (Int32 lod in model.GetLODs(false))
            {
                xmlFile.WriteLine("    <LOD minSize=\"{0}\" ModelFile=\"{1}\"/>", LODCalculator.LODToMinimumSize(lod, lodResolution).ToString(System.Globalization.NumberFormatInfo.InvariantInfo), GetLODModelName(strippedFilename, lodIndex));
                lodIndex++;
            }
            xmlFile.WriteLine("  </LODS>");
        }

        /// <summary>
        /// Precomputes glTF indices in NodeList order. WriteNode emits these indices as child and
        /// mesh references but appends nodes and meshes in its own depth-first order. The
        /// references are only right while NodeList order matches that walk.
        /// </summary>
        private void FillDictionaries()
        {
            nodeDictionary = new Dictionary<SceneGraphNode, int>();

            partDictionary = new Dictionary<ModelPart, int>();

            materialDictionary = new Dictionary<Material, int>();

            Int32 nodeCount = 0;
            Int32 partCount = 0;
            Int32 materialCount = 0;

            //Fill up materials first
            foreach (Material mat in obj.MaterialList)
            {
                materialDictionary.Add(mat, materialCount);
                materialCount++;
            }

            foreach (SceneGraphNode sgn in obj.NodeList)
            {
                nodeDictionary.Add(sgn, nodeCount);
                nodeCount++;
                if (sgn.HasAnimation())
                {
                    // An animated node takes two consecutive indices. For NodeList [root, door
                    // (animated), handle], root gets 0, door gets 1, its animation node takes 2,
                    // and handle gets 3.
                    nodeCount++; //Need extra node for the animation itself (animation writer works by modifying property of parent, which will break extension/whatever sits near the part)
                }

                if (sgn is ModelPart)
                {
                    partDictionary.Add(sgn as ModelPart, partCount);
                    partCount++;
                }
                else if (sgn is AttachedPlatform && settings.UseMSFSExtensions)
                {
                    //Will need a model part in order to calculate, but the platform itself lacks this explicitly
                    ModelPart runwayEquivalent = (sgn as AttachedPlatform).AsModelPart(0, 0, 0);
                    // WriteNode calls AsModelPart again and looks the result up here. The lookup
                    // succeeds only if ModelPart equality treats the two results as the same key.
                    partDictionary.Add(runwayEquivalent, partCount);
                    partCount++;

                    // The platform's material is added only if no earlier material equals it, so
                    // shared materials keep a single index.
                    if (!materialDictionary.ContainsKey(runwayEquivalent.Material))
                    {
                        materialDictionary.Add(runwayEquivalent.Material, materialCount);
                        materialCount++;
                    }
                }
            }
        }

        /// <summary>
        /// Each view index recorded here is what accessors reference as bufferView. CreateBuffers
        /// emits views in dictionary order and leaves out empty ones, so the written positions
        /// match these indices only while every earlier view holds data.
        /// </summary>
        private void PrepareBufferViews()
        {
            //One buffer view per buffer type; views that stay empty are skipped when the buffers are created
            Int32 bufferViewCount = 0;

            bufferViewIndexDict = new Dictionary<BufferType, int>();
            bufferViewWriterDict = new Dictionary<BufferType, BinaryWriter>();

            AddBufferView(BufferType.Index, bufferViewCount++);
            AddBufferView(BufferType.Position, bufferViewCount++);
            AddBufferView(BufferType.Normal, bufferViewCount++);
            AddBufferView(BufferType.TextureCoordinate, bufferViewCount++);
            if (obj.HasVertexColor())
            {
                AddBufferView(BufferType.Color, bufferViewCount++);
            }
            // A single input view serves both translation and rotation samplers. The two output
            // views are created separately because their element sizes differ.
            if (obj.HasAnimation(AnimationType.All, true))
            {
                AddBufferView(BufferType.AnimationInput, bufferViewCount++);
            }
            if (obj.HasAnimation(AnimationType.Translate, true))
            {
                AddBufferView(BufferType.AnimationOutputVector, bufferViewCount++);

            }
            if (obj.HasAnimation(AnimationType.Quaternion, true))
            {
                AddBufferView(BufferType.AnimationOutputQuaternion, bufferViewCount++);
            }
        }

        /// <summary>
        /// Gives the type its own MemoryStream-backed writer and records its view index. Adding the
        /// same type twice throws, since both dictionaries use Add.
        /// </summary>
        private void AddBufferView(BufferType bufferType, int index)
        {
            bufferViewWriterDict.Add(bufferType, new BinaryWriter(new MemoryStream()));
            bufferViewIndexDict.Add(bufferType, index);
        }

        /// <summary>
        /// Returns the bytes per element, all using 4-byte components. Color and quaternion are 4
        /// floats (16 bytes), position, normal and translation are 3 floats (12), texture
        /// coordinates are 2 floats (8), and indices and key times are one 4-byte value.
        /// CreateBuffers never requests the Index stride.
        /// </summary>
        private int GetByteStride(BufferType type)
        {
            switch (type)
            {
                case BufferType.Color:
                    return 16;
                case BufferType.Position:
                    return 12;
                case BufferType.Normal:
                    return 12;
                case BufferType.TextureCoordinate:
                    return 8;
                case BufferType.Index:
                    return 4;
                case BufferType.AnimationInput:
                    return 4;
                case BufferType.AnimationOutputVector:
                    return 12;
                case BufferType.AnimationOutputQuaternion:
                    return 16;
                default:
                    throw new Exception("Unexpected buffer view type " + type.ToString());
            }
        }

        //All buffer view data, wrapped up into one buffer for the entirety
        private void CreateBuffers(String binFileName)
        {
            BinaryWriter buffer;

            // FileMode.Create replaces any existing file of that name.
            buffer = new BinaryWriter(new FileStream(binFileName, FileMode.Create));

            //Add bufferviews to glTF
            JArray bufferViews = new JArray();
            glTF.Add(new JProperty("bufferViews", bufferViews));

            foreach (KeyValuePair<BufferType, BinaryWriter> bufferView in bufferViewWriterDict)
            {
                // Views with no data get no bufferViews entry and contribute no bytes.
                if (bufferView.Value.BaseStream.Length > 0)
                {
                    JObject bufferViewJObject = new JObject();
                    bufferViewJObject.Add(new JProperty("buffer", 0));
                    // The offset is the current length of the .bin file, that is, the total of all
                    // earlier views. For example, a 120-byte index view followed by a 288-byte
                    // position view gives the position view byteOffset 120. Every value written is
                    // 4 bytes, so offsets stay multiples of 4.
                    bufferViewJObject.Add(new JProperty("byteOffset", buffer.BaseStream.Length));
                    bufferViewJObject.Add(new JProperty("byteLength", bufferView.Value.BaseStream.Length));
                    // Only index views leave out byteStride.
                    if (bufferView.Key != BufferType.Index)
                    {
                        bufferViewJObject.Add(new JProperty("byteStride", GetByteStride(bufferView.Key)));
                    }
                    bufferViews.Add(bufferViewJObject);

                    // The writer left the stream positioned at its end, so it is rewound before
                    // the bytes are read back for copying.
                    bufferView.Value.BaseStream.Position = 0;
                    Byte[] content = new Byte[bufferView.Value.BaseStream.Length];
                    bufferView.Value.BaseStream.Read(content, 0, content.Length);
                    buffer.Write(content);
                }
            }

            // There is always exactly one buffer, index 0, which every view references. Its uri is
            // the bare file name, so the .bin file must stay next to the .gltf file.
            JArray buffers = new JArray();
            glTF.Add(new JProperty("buffers", buffers));
            buffers.Add(
                new JObject(
                    new JProperty("byteLength", buffer.BaseStream.Length),
                    new JProperty("uri", Path.GetFileName(binFileName))));
            // Closing flushes the data to disk and releases the .bin file.
            buffer.Close();
        }

        //Add accessors to glTF, then all "primary" elements (the nodes, meshes, animations etc. already written as JObjects / appended to JArrays)
        private void AddElements()
        {
            //Add nodes and meshes
            glTF.Add(new JProperty("nodes", nodes));
            glTF.Add(new JProperty("meshes", meshes));
            glTF.Add(new JProperty("accessors", accessors));

            //Animations
            if (animationDictionary.Count() > 0)
            {
                JArray animations = new JArray();
                foreach (KeyValuePair<String, object> item in animationDictionary)
                {
                    // The values are stored as object, so the dynamic cast lets JArray.Add take
                    // them as the JObjects built in WriteAnimations.
                    animations.Add((dynamic)item.Value);
                }
                glTF.Add(new JProperty("animations", animations));
            }

            //Add materials for ALL parts + the needed textures
            textureList = new List<String>();
            materials = new JArray();
            foreach (Material mat in materialDictionary.Keys)
            {
                WriteMaterial(mat);
            }

            //Write array of textures and corresponding array of images
            JArray gltfTextures = new JArray();
            JArray gltfImages = new JArray();
            foreach (String texture in textureList)
            {
                // textureList holds no duplicates, so IndexOf returns the loop position, and
                // texture i points to image i.
                gltfTextures.Add(new JObject(new JProperty("source", textureList.IndexOf(texture)), new JProperty("name", Path.GetFileNameWithoutExtension(texture))));
                String url = texture;
                // This reads ObjectWriterSettings.Default directly, not the wrapper. When set, a
                // texture listed as textures/wood.png is written with the uri wood.png.
                if (ObjectWriterSettings.Default.OnlyWriteTextureName)
                {
                    url = Path.GetFileName(texture);
                }

                gltfImages.Add(new JObject(new JProperty("uri", url)));
            }

            glTF.Add(new JProperty("materials", materials));

            if (gltfTextures.Children().Count() > 0)
            {
                glTF.Add(new JProperty("textures", gltfTextures));
            }

            if (gltfImages.Children().Count() > 0)
            {
                glTF.Add(new JProperty("images", gltfImages));
            }

            // Removes the early placeholder when no extension was used or extensions are off;
            // otherwise copies the collected names into it. AddExtension records nothing while
            // extensions are off, so both conditions usually coincide.
            if (extensions.Count() == 0 || (!settings.UseMSFSExtensions))
            {
                glTF.Remove("extensionsUsed");
            }
            else
            {
                foreach (String extension in extensions)
                {
                    extensionsUsed.Add(extension);
                }
            }
        }

        /*
         * Materials
         */
        private void WriteMaterial(Material mat)
        {
            JObject material = new JObject();
            JObject extension = new JObject();

            // Core PBR data, alpha handling and the general extension options come first for every
            // material type.
            AddSharedMaterialAttributes(mat, material, extension);

            //This is purposely not written as a generic "custom shader +  param list" so that certain compatibility guarantees can be given
            if (settings.UseMSFSExtensions)
            {
                // JObject.Add throws if a property name already exists. Each case therefore
                // combines helpers that add different extension keys and at most one extras
                // property.
                switch (mat.MaterialType)
                {
                    case MaterialType.Standard: //DetailMap + Anisotropic
                        AddDetailTextureAttributes(mat, material, extension);
                        AddAnisotropicAttributes(mat, material, extension);
                        break;
                    case MaterialType.WorldBase: //DetailMap, standard + ClearCoat
                        AddDetailTextureAttributes(mat, material, extension);
                        AddClearCoatAttributes(mat, material, extension);
                        break;
                    case MaterialType.Decal: //DetailMap, (standard) + DecalAttributes
                        AddDetailTextureAttributes(mat, material, extension);
                        AddDecalAttributes(mat, material, extension);
                        break;
                    case MaterialType.EnvironmentOccluder: //EnvironmentOccluderAttributes, standard non-extension
                        AddEnvironmentOccluderAttributes(mat, material, extension);
                        break;
                    case MaterialType.FakeTerrain: //DetailMap, (standard) + FakeTerrainAttributes
                        AddDetailTextureAttributes(mat, material, extension);
                        AddFakeTerrainAttributes(mat, material, extension);
                        break;
                    case MaterialType.FresnelFade: //FresnelFadeAttributes, standard non-extension
                        AddFresnelFadeAttributes(mat, material, extension);
                        break;
                    case MaterialType.GeoDecal: //DetailMap, (standard) + DecalAttributes + GeoDecalAttributes
                        AddDetailTextureAttributes(mat, material, extension);
                        AddDecalAttributes(mat, material, extension);
                        AddGeoDecalFrostedAttributes(mat, material, extension);
                        break;
                    case MaterialType.Glass: //DetailMap, standard + Glassattributes
                        AddDetailTextureAttributes(mat, material, extension);
                        AddGlassAttributes(mat, material, extension);
                        break;
                    case MaterialType.Hair: //Anisotropicattributes + SSSAttributes + HairAttributes
                        AddAnisotropicAttributes(mat, material, extension);
                        AddSSSAttributes(mat, material, extension);
                        AddHairAttributes(mat, material, extension);
                        break;
                    case MaterialType.Invisible: //InvisibleAttributes, standard non-extension
                        AddInvisibleAttributes(mat, material, extension);
                        break;
                    case MaterialType.ParallaxWindow: //ParallaxAttributes, standard non-extension
                        AddParallaxWindowAttributes(mat, material, extension);
                        break;
                    case MaterialType.Porthole: //DetailMap, standard + PortholeAttributes
                        AddDetailTextureAttributes(mat, material, extension);
                        AddPortholeAttributes(mat, material, extension);
                        break;
                    case MaterialType.SimpleSSS: //SSSAttributes
                        AddSSSAttributes(mat, material, extension);
                        break;
                    case MaterialType.Canvas: //DetailMap, standard + DayNightsSwitchAttributes
                        AddDetailTextureAttributes(mat, material, extension);
                        AddDayNightSwitchAttributes(mat, material, extension);
                        break;
                    case MaterialType.Windshield: //DetailMap, standard + WindshieldAttributes
                        AddDetailTextureAttributes(mat, material, extension);
                        AddWindshieldAttributes(mat, material, extension);
                        break;
                    // An unlisted type still gets its shared attributes and is written; only the
                    // type-specific data is missing, and a warning is logged.
                    default:
                        RaiseLogEvent(String.Format("Material type {0} not yet supported for exporting", mat.MaterialType), EventLogLevel.Warning);
                        break;
                }
            }


            // An empty extensions object is never attached, so materials with no extension data
            // carry no extensions property.
            if (settings.UseMSFSExtensions && extension.Children().Count() > 0)
            {
                material.Add("extensions", extension);
            }

            // Appending here makes the material's index equal to the count of materials written
            // before it. AddSharedMaterialAttributes relies on that count for fallback names.
            materials.Add(material);
        }

        private void AddDayNightSwitchAttributes(Material mat, JObject material, JObject extension)
        {
            // Only enabled switches are written; a disabled one adds neither the extension nor its
            // name.
            if (mat.DayNightSwitch)
            {
                AddExtension("ASOBO_material_day_night_switch");
                extension.Add(new JProperty("ASOBO_material_day_night_switch", new JObject(new JProperty("enabled", true))));
            }
        }

        private void AddInvisibleAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_invisible");
            extension.Add(new JProperty("ASOBO_material_invisible", new JObject(new JProperty("enabled", true))));
        }

        private void AddEnvironmentOccluderAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_environment_occluder");
            extension.Add(new JProperty("ASOBO_material_environment_occluder", new JObject(new JProperty("enabled", true))));
        }

        private void AddGlassAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_glass");
            extension.Add(new JProperty("ASOBO_material_glass", new JObject(new JProperty("glassReflectionMaskFactor", mat.GlassReflectionMaskFactor),
                                                                             new JProperty("glassDeformationFactor", mat.GlassDeformationFactor))));
        }

        //NB: From the parsing side, we only know that this is used, not any other paramters. The rest are included in the overlay itself.
        private void AddAnisotropicAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_anisotropic");
            // The anisotropic direction texture is registered through AddTexture and written under
            // the wetnessAOTexture key.
            extension.Add(new JProperty("ASOBO_material_anisotropic", new JObject(new JProperty("wetnessAOTexture", AddTexture(mat.AnisotropicDirectionTexture)))));
        }

        private void AddClearCoatAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_clear_coat");
            // The clear coat texture is written under the dirtTexture key.
            extension.Add(new JProperty("ASOBO_material_clear_coat", new JObject(new JProperty("dirtTexture", AddTexture(mat.ClearCoatTexture)))));
        }

        private void AddFakeTerrainAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_fake_terrain");
            extension.Add(new JProperty("ASOBO_material_fake_terrain", new JObject(new JProperty("enabled", true))));
        }

        private void AddDecalAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_blend_gbuffer");
            // Every blend factor is always written, together with enabled, whenever this is
            // called.
            extension.Add(new JProperty("ASOBO_material_blend_gbuffer",
                                            new JObject(
                                                new JProperty("enabled", true),
                                                new JProperty("baseColorBlendFactor", mat.BaseColorBlendFactor),
                                                new JProperty("metallicBlendFactor", mat.MetallicBlendFactor),
                                                new JProperty("roughnessBlendFactor", mat.RoughnessBlendFactor),
                                                new JProperty("normalBlendFactor", mat.NormalBlendFactor),
                                                new JProperty("emissiveBlendFactor", mat.EmissiveBlendFactor),
                                                new JProperty("occlusionBlendFactor", mat.OcclusionBlendFactor))));
        }

        private void AddGeoDecalFrostedAttributes(Material mat, JObject material, JObject extension)
        {
            // Adds only a material code in extras; no extension name is registered for it.
            material.Add(new JProperty("extras", new JObject(new JProperty("ASOBO_material_code", "GeoDecalFrosted"))));
        }

        private void AddParallaxWindowAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_parallax_window");
            // All parallax values are written unconditionally, and the behind-window texture is
            // registered in the texture list.
            extension.Add(new JProperty("ASOBO_material_parallax_window",
                                        new JObject(
                                            new JProperty("parallaxScale", mat.ParallaxScale),
                                            new JProperty("roomSizeXScale", mat.RoomSizeXScale),
                                            new JProperty("roomSizeYScale", mat.RoomSizeYScale),
                                            new JProperty("roomNumberXY", mat.RoomNumberXY),
                                            new JProperty("corridor", mat.Corridor),
                                            new JProperty("behindWindowMapTexture", AddTexture(mat.BehindWindowTexture)))));
        }

        private void AddHairAttributes(Material mat, JObject material, JObject extension)
        {
        }

        private void AddWindshieldAttributes(Material mat, JObject material, JObject extension)
        {
            // Adds a material code in extras as well as the windshield extension that follows.
            material.Add(new JProperty("extras", new JObject(new JProperty("ASOBO_material_code", "Windshield"))));
            JObject windModel = new JObject();
            // The wiper mask texture is included only when it is non-empty, while the rain-drop
            // scale and all four wiper states are always written.
            if (mat.WiperMaskTexture != String.Empty)
            {
                windModel.Add(new JProperty("wiperMaskTexture", AddTexture(mat.WiperMaskTexture)));
            }
            windModel.Add(new JProperty("rainDropScale", mat.RainDropScale));
            windModel.Add(new JProperty("wiper1State", mat.Wiper1State));
            windModel.Add(new JProperty("wiper2State", mat.Wiper2State));
            windModel.Add(new JProperty("wiper3State", mat.Wiper3State));
            windModel.Add(new JProperty("wiper4State", mat.Wiper4State));

            AddExtension("ASOBO_material_windshield");
            extension.Add(new JProperty("ASOBO_material_windshield", windModel));
        }

        private void AddPortholeAttributes(Material mat, JObject material, JObject extension)
        {
            // Like GeoDecalFrosted, marks the material only through its extras code.
            material.Add(new JProperty("extras", new JObject(new JProperty("ASOBO_material_code", "Porthole"))));
        }

        private void AddSSSAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_SSS");
            // The SSS color is written with all four channels, alpha included.
            extension.Add(new JProperty("ASOBO_material_SSS", new JObject(new JProperty("SSSColor", AddColor(mat.SSSColor, 4)))));
        }

        private void AddFresnelFadeAttributes(Material mat, JObject material, JObject extension)
        {
            AddExtension("ASOBO_material_fresnel_fade");
            extension.Add(new JProperty("ASOBO_material_fresnel_fade",
                                        new JObject(
                                            new JProperty("fresnelFactor", mat.FresnelFactor),
                                            new JProperty("fresnelOpacityOffset", mat.FresnelOpacityOffset))));
        }

        /// <summary>
        /// Each detail texture is added only when its path is non-empty. The normal texture carries
        /// DetailNormalScale, which AddTexture leaves out when it is 1.0.
        /// </summary>
        private void AddDetailTextureAttributes(Material mat, JObject material, JObject extension)
        {
            JObject detailJson = new JObject();

            if (mat.DetailTexture != String.Empty)
            {
                detailJson.Add(new JProperty("detailColorTexture", AddTexture(mat.DetailTexture)));
            }

            if (mat.DetailNormalTexture != String.Empty)
            {
                detailJson.Add(new JProperty("detailNormalTexture", AddTexture(mat.DetailNormalTexture, mat.DetailNormalScale)));
            }

            if (mat.DetailMetalRoughAOTexture != String.Empty)
            {
                detailJson.Add(new JProperty("detailMetalRoughAOTexture", AddTexture(mat.DetailMetalRoughAOTexture)));
            }

            if (mat.DetailBlendMaskTexture != String.Empty)
            {
                detailJson.Add(new JProperty("blendMaskTexture", AddTexture(mat.DetailBlendMaskTexture)));
            }

            // UV scale, offset, threshold and the extension name are added only when at least one
            // detail texture was added, so a material without detail textures gets no detail
            // extension at all.
            if (detailJson.Children().Count() > 0)
            {
                detailJson.Add(new JProperty("UVScale", mat.DetailMapScale));
                detailJson.Add(new JProperty("UVOffset", new JArray(mat.DetailOffsetU, mat.DetailOffsetV)));
                detailJson.Add(new JProperty("blendThreshold", mat.DetailBlendThreshold));


                AddExtension("ASOBO_material_detail_map");
                extension.Add(new JProperty("ASOBO_material_detail_map", detailJson));
            }
        }

        private void AddSharedMaterialAttributes(Material mat, JObject material, JObject extension)
        {
            // The fallback name uses the material's future position in materials as two digits.
            // For example, an unnamed third material is written as material02.
            if (mat.Name != null && mat.Name != String.Empty)
            {
                material.Add(new JProperty("name", mat.Name));
            }
            else
            {
                material.Add(new JProperty("name", String.Format("material{0}", materials.Count.ToString("00"))));
            }

            //Set metallicroughness parameters for base material = values of passed mat object
            JObject pbrMetallicRoughness = new JObject();
            material.Add(new JProperty("pbrMetallicRoughness", pbrMetallicRoughness));
            // The base color keeps all four RGBA channels, unscaled.
            pbrMetallicRoughness.Add(new JProperty("baseColorFactor", AddColor(mat.DiffuseColor, 4)));
            pbrMetallicRoughness.Add(new JProperty("roughnessFactor", mat.Roughness));
            pbrMetallicRoughness.Add(new JProperty("metallicFactor", mat.Metallic));
            if (mat.DiffuseTexture != String.Empty)
            {
                pbrMetallicRoughness.Add(new JProperty("baseColorTexture", AddTexture(mat.DiffuseTexture)));
            }
            // MetalSmoothAOTexture also becomes the occlusion texture further down. AddTexture
            // returns the same index both times because the texture list holds no duplicates.
            if (mat.MetalSmoothAOTexture != String.Empty)
            {
                pbrMetallicRoughness.Add(new JProperty("metallicRoughnessTexture", AddTexture(mat.MetalSmoothAOTexture)));
            }
            // With an emissive texture and the EmissiveTextureWhiteColor setting on, the factor is
            // forced to [1,1,1] so the texture shows unchanged. Otherwise it is the color times
            // EmissiveFactor; for example, color (1, 0.5, 0) with factor 2 gives [2, 1, 0].
            if (mat.EmissiveTexture != String.Empty && settings.EmissiveTextureWhiteColor)
            {
                material.Add(new JProperty("emissiveFactor", AddColor(new Color(1, 1, 1), 3, 1)));
            }
            else
            {
                material.Add(new JProperty("emissiveFactor", AddColor(mat.EmissiveColor, 3, mat.EmissiveFactor)));
            }

            if (mat.EmissiveTexture != String.Empty)
            {
                material.Add(new JProperty("emissiveTexture", AddTexture(mat.EmissiveTexture)));
            }

            if (mat.NormalTexture != String.Empty)
            {
                material.Add(new JProperty("normalTexture", AddTexture(mat.NormalTexture, mat.BumpMapScale)));
            }

            if (mat.MetalSmoothAOTexture != String.Empty)
            {
                material.Add(new JProperty("occlusionTexture", AddTexture(mat.MetalSmoothAOTexture)));
            }

            // DITHER becomes the dither extension only when extensions are on, and then no
            // alphaMode is written. Without extensions, DITHER reaches SetAlphaMode, which turns
            // it into OPAQUE.
            if (mat.AlphaMode != Material.EAlphaMode.OPAQUE)
            {
                if (settings.UseMSFSExtensions && mat.AlphaMode == Material.EAlphaMode.DITHER)
                {
                    AddExtension("ASOBO_material_alphamode_dither");
                    extension.Add(new JProperty("ASOBO_material_alphamode_dither", new JObject(new JProperty("enabled", true))));
                }
                else
                {
                    material.Add(new JProperty("alphaMode", SetAlphaMode(mat.AlphaMode)));
                }
            }

            // The cutoff is written only for MASK, the one mode that uses it.
            if (mat.AlphaMode == Material.EAlphaMode.MASK)
            {
                material.Add(new JProperty("alphaCutoff", mat.MaskedThreshold));
            }

            // A zero ZBias writes nothing; any other value becomes the draw order offset.
            if (settings.UseMSFSExtensions && mat.ZBias != 0) //For render order priorities
            {
                AddExtension("ASOBO_material_draw_order");
                extension.Add(new JProperty("ASOBO_material_draw_order", new JObject(new JProperty("drawOrderOffset", mat.ZBias))));
            }

            if (settings.UseMSFSExtensions && mat.NoShadow == true)
            {
                AddExtension("ASOBO_material_shadow_options");
                extension.Add(new JProperty("ASOBO_material_shadow_options", new JObject(new JProperty("noCastShadow", mat.NoShadow))));
            }

            if (mat.DoubleSided == true)
            {
                material.Add(new JProperty("doubleSided", true));
            }

            if (settings.UseMSFSExtensions)
            {
                // The extension is added when any of the four flags is set, and then all four are
                // written, false ones included.
                if (mat.AOUseUV2 || mat.ClampUVX || mat.ClampUVY || mat.ClampUVZ)
                {
                    AddExtension("ASOBO_material_UV_options");
                    extension.Add(new JProperty("ASOBO_material_UV_options",
                                                new JObject(
                                                    new JProperty("AOUseUV2", mat.AOUseUV2),
                                                    new JProperty("clampUVX", mat.ClampUVX),
                                                    new JProperty("clampUVY", mat.ClampUVY),
                                                    new JProperty("clampUVZ", mat.ClampUVZ))));
                }
            }

            if (settings.UseMSFSExtensions)
            {
                // Road and Collision can both appear in one tags array; the extension is left out
                // when neither applies.
                if (mat.RoadMaterial || mat.CollisionMaterial)
                {
                    AddExtension("ASOBO_tags");
                    JArray tags = new JArray();
                    if (mat.RoadMaterial)
                    {
                        tags.Add("Road");
                    }

                    if (mat.CollisionMaterial)
                    {
                        tags.Add("Collision");
                    }

                    extension.Add(new JProperty("ASOBO_tags", new JObject(new JProperty("tags", tags))));
                }
            }
        }

        /// <summary>
        /// Does nothing while extensions are off, and adds each name only once however many
        /// materials or lights use it.
        /// </summary>
        private void AddExtension(String name)
        {
            if (settings.UseMSFSExtensions && !extensions.Contains(name))
            {
                extensions.Add(name);
            }
        }

        /// <summary>
        /// Any mode other than MASK and BLEND, including DITHER, maps to OPAQUE.
        /// </summary>
        private String SetAlphaMode(Material.EAlphaMode alphaMode)
        {
            if (alphaMode == Material.EAlphaMode.MASK)
            {
                return "MASK";
            }
            else if (alphaMode == Material.EAlphaMode.BLEND)
            {
                return "BLEND";
            }
            else
            {
                return "OPAQUE";
            }
        }

        /// <summary>
        /// Used for the position min and max arrays, written in x, y, z order.
        /// </summary>
        private JArray AddVector(Vector3d vector)
        {
            JArray jarr = new JArray();
            jarr.Add(vector.x);
            jarr.Add(vector.y);
            jarr.Add(vector.z);
            return jarr;
        }

        /// <summary>
        /// The multiplier scales alpha as well when count is 4. Any count other than 4 gives three
        /// entries. For example, (0.5, 0.5, 0.5, 1) with count 4 and multiplier 2 gives [1, 1, 1,
        /// 2].
        /// </summary>
        private JArray AddColor(Color col, Int32 count, double multiplier = 1.0)
        {
            JArray jarr = new JArray();
            jarr.Add(col.r * multiplier);
            jarr.Add(col.g * multiplier);
            jarr.Add(col.b * multiplier);
            if (count == 4)
            {
                jarr.Add(col.a * multiplier);
            }

            return jarr;
        }

        /// <summary>
        /// Returns a texture reference whose index is the texture's position in textureList, which
        /// AddElements later turns into the same index in textures. Scale is left out at exactly
        /// 1.0.
        /// </summary>
        private JObject AddTexture(String texture, Double scale = 1.0)
        {
            //Unique texture list
            if (!textureList.Contains(texture))
            {
                textureList.Add(texture);
            }

            JObject jobj = new JObject();
            jobj.Add(new JProperty("index", textureList.IndexOf(texture)));
            if (scale != 1.0)
            {
                jobj.Add(new JProperty("scale", scale));
            }
            return jobj;
        }

        //Start with two top-level objects.
        private void WriteAsset()
        {
            glTF.Add(new JProperty("asset", new JObject(new JProperty("version", "2.0"), new JProperty("generator", "ModelConverterX"))));
            extensionsUsed = new JArray();
            glTF.Add(new JProperty("extensionsUsed", extensionsUsed));
        }

        //Then write the scene
        private void WriteScenes()
        {
            glTF.Add(new JProperty("scene", 0));
            glTF.Add(
                 new JProperty("scenes",
                     new JArray(
                         new JObject(
                             new JProperty("nodes",
                                 new JArray(0))))));
        }

        /// <summary>
        /// Renames any node that has no name or whose name is not unique. For example, an unnamed
        /// node at index 7 becomes node7, and a duplicate door at index 7 becomes node7_door,
        /// keeping the old name as a suffix.
        /// </summary>
        private void AssignNodeNames(ObjectModel model)
        {
            foreach (SceneGraphNode node in model.NodeList)
            {
                if ((!node.HasName) || (!model.NameIsUnique(node.Name)))
                {
                    String newNodeName = String.Format("node{0}", model.NodeList.IndexOf(node)); //Approximately the same order as writing, so quasi-predictable based on GLTF index
                    
                    if (node.HasName)
                    {
                        newNodeName = newNodeName + "_" + node.Name; //Keep the original name if there is one as a suffix
                    }
                    node.Name = newNodeName;
                }
            }
        }

        /// <summary>
        /// Appends the node before its children, in pre-order, so a node's glTF index equals the
        /// count of nodes written before it.
        /// </summary>
        private void WriteNode(SceneGraphNode node)
        {
            JObject gltfNode = new JObject();
            gltfNode.Add(new JProperty("name", node.Name));
            nodes.Add(gltfNode);

            //Write translation, rotation and scale for all nodes that are not at identity
            Transformation transformation = node.GetTransformation(0.0, true);
            if (transformation.Matrix != Matrix.IdentityMatrix(4))
            {
                Vector3d translation = transformation.GetTranslation();
                Vector rotation = transformation.GetRotationAsQuaternion();
                Vector3d scales = transformation.GetScales();
                gltfNode.Add(new JProperty("translation", new JArray(translation.x, translation.y, translation.z)));
                // The quaternion components are written in the order rotation.Data holds them.
                gltfNode.Add(new JProperty("rotation", new JArray(rotation.Data[0], rotation.Data[1], rotation.Data[2], rotation.Data[3])));
                gltfNode.Add(new JProperty("scale", new JArray(scales.x, scales.y, scales.z)));
            }

            //Animations are also nodes, but parents of the node they actually affect
            if (node.HasAnimation())
            {
                //The first entry (first child of child list) will be the animated node = parent...
                gltfNode.Add(new JProperty("children", new JArray(nodeDictionary[node] + 1))); //Count of nodes written to root node obj = index into nodelist in order of writing!

                //Then continue for a second node = animation
                gltfNode = new JObject();
                // Only the first animation's name is used. For example, the node at NodeList index
                // 4 whose first animation is door gets the name node4_anim_door.
                gltfNode.Add(new JProperty("name", String.Format("node{0}_anim_{1}", obj.NodeList.IndexOf(node), node.GetAnimations()[0].Name)));
                nodes.Add(gltfNode);

                //No matter the amount of different channels (each applying to a unique node), all of these need to be added to the same JObject animation
                //(i.e. not a JArray of WriteChannel() return values)
                WriteAnimations(node.GetAnimations());
            }

            // For an animated node, gltfNode now refers to the animation node, so the children and
            // mesh attach under it. The child indices come in nodeDictionary order, not in the
            // order of node.Children.
            if (node.Children.Count > 0)
            {
                gltfNode.Add(new JProperty("children", new JArray(nodeDictionary.Where(x => node.Children.Contains(x.Key)).Select(x => x.Value))));
            }

            //Reference to mesh
            if (node is ModelPart)
            {
                // The mesh index comes from partDictionary, while WriteMesh appends the mesh now.
                // The two agree only while parts are reached in the order FillDictionaries counted
                // them.
                gltfNode.Add(new JProperty("mesh", partDictionary[node as ModelPart]));
                WriteMesh(node as ModelPart);
            }

            //Lights and runways each have a JProperty "extensions" and their contents
            if (settings.UseMSFSExtensions)
            {
                if (node is AttachedLight)
                {
                    // WriteLight returns a whole extensions property, which becomes the light
                    // node's only extensions entry.
                    gltfNode.Add(WriteLight(node as AttachedLight));
                }
                else if (node is AttachedPlatform)
                {
                    // Platforms are written as a mesh built from a fresh AsModelPart, looked up in
                    // the partDictionary key added for the same platform.
                    ModelPart partEquivalent = (node as AttachedPlatform).AsModelPart(0, 0, 0);
                    gltfNode.Add(new JProperty("mesh", partDictionary[partEquivalent]));
                    WriteMesh(partEquivalent);
                }
            }

            //Nodes can have children, for example translation nodes for animations
            foreach (SceneGraphNode childNode in node.Children)
            {
                WriteNode(childNode);
            }

        }

        /// <summary>
        /// Each part becomes one mesh with one triangle primitive (mode 4). Its accessors are new
        /// for every part, and each starts at the byte offset its view had reached.
        /// </summary>
        private void WriteMesh(ModelPart part)
        {
            /* Meshes are accessed via their (mesh => primitives => indices => accessor index =) accessor index,
               NOT via the start and endpoint of their relevant data per the buffer view itself
             * => Accessors are unique per mesh
            */
            JObject gltfMesh = new JObject();
            meshes.Add(gltfMesh); //Create and attain handle

            AccessorIndices accessorIndices = WriteBufferData(part);
            JObject attribs = new JObject(
                    new JProperty("POSITION", accessorIndices.Position),
                    new JProperty("NORMAL", accessorIndices.Normal),
                    new JProperty("TEXCOORD_0", accessorIndices.TextureCoordinate));
            // COLOR_0 is added only when the part reports colors, so the -1 placeholder for a
            // missing color accessor is never referenced.
            if (part.HasColors)
            {
                attribs.Add(new JProperty("COLOR_0", accessorIndices.Color));
            }

            gltfMesh.Add(new JProperty("primitives",
                new JArray(
                    new JObject(
                        new JProperty("attributes", attribs),
                        new JProperty("indices", accessorIndices.Index),
                        new JProperty("mode", 4),
                        new JProperty("material", materialDictionary[part.Material])
                    )
                )
            ));

            // The mesh name is the part index padded to three digits, for example part007.
            gltfMesh.Add(new JProperty("name", String.Format("part{0}", partDictionary[part].ToString("000"))));
        }

        /// <summary>
        /// Scans the positions as x, y, z triples. An empty array leaves min at Double.MaxValue and
        /// max at Double.MinValue, and any incomplete trailing triple is ignored.
        /// </summary>
        private void CalculateMinMax(float[] positions, out Vector3d min, out Vector3d max)
        {
            //glTF *requires* min and max for POSITION attribute
            min = new Vector3d(Double.MaxValue, Double.MaxValue, Double.MaxValue);
            max = new Vector3d(Double.MinValue, Double.MinValue, Double.MinValue);
            for (int i = 0; i < positions.Length / 3; i++)
            {
                if (positions[3 * i] < min.x)
                {
                    min.x = positions[3 * i];
                }
                if (positions[3 * i] > max.x)
                {
                    max.x = positions[3 * i];
                }

                if (positions[3 * i + 1] < min.y)
                {
                    min.y = positions[3 * i + 1];
                }
                if (positions[3 * i + 1] > max.y)
                {
                    max.y = positions[3 * i + 1];
                }

                if (positions[3 * i + 2] < min.z)
                {
                    min.z = positions[3 * i + 2];
                }
                if (positions[3 * i + 2] > max.z)
                {
                    max.z = positions[3 * i + 2];
                }
            }
        }

        //Read attribs from mesh => write correspondingly to the buffer views and add the accessors
        private AccessorIndices WriteBufferData(ModelPart part)
        {
            // Each accessor's index is taken as the current accessor count just before AddAccessor
            // appends it. Its byteOffset is the current length of its view, so a second part
            // following a 100-vertex part gets a position byteOffset of 1200.
            AccessorIndices accessorIndices = new AccessorIndices();

            //Get data from MP
            float[] vertices = part.PositionArray;
            float[] normals = part.NormalArray;
            float[] texcoords = part.TextureCoordinateArray;
            float[] colors = part.ColorArray;
            uint[] indices = part.IndexArray;

            //Calculate min & max, needed for writing POSITION accessor
            Vector3d min, max;
            CalculateMinMax(vertices, out min, out max);

            //Add accessor for entire buffer view (but to start position)
            accessorIndices.Position = accessors.Children().Count();
            // The constant 5126 is the glTF float component type. The count is the number of
            // vertices, derived from the position array.
            AddAccessor(bufferViewIndexDict[BufferType.Position], bufferViewWriterDict[BufferType.Position].BaseStream.Length, 5126, (vertices.Length / 3), "VEC3", min, max);

            //No min-max for normals, but same procedure as above for normals... etc.
            accessorIndices.Normal = accessors.Children().Count();
            // Normals, texture coordinates and colors all use the vertex count from positions, so
            // their arrays must hold at least that many entries.
            AddAccessor(bufferViewIndexDict[BufferType.Normal], bufferViewWriterDict[BufferType.Normal].BaseStream.Length, 5126, (vertices.Length / 3), "VEC3");

            accessorIndices.TextureCoordinate = accessors.Children().Count();
            AddAccessor(bufferViewIndexDict[BufferType.TextureCoordinate], bufferViewWriterDict[BufferType.TextureCoordinate].BaseStream.Length, 5126, (vertices.Length / 3), "VEC2");

            accessorIndices.Color = -1;
            if (colors != null)
            {
                accessorIndices.Color = accessors.Children().Count();
                AddAccessor(bufferViewIndexDict[BufferType.Color], bufferViewWriterDict[BufferType.Color].BaseStream.Length, 5126, (vertices.Length / 3), "VEC4");
            }

            //Write VBO data to buffers
            for (int i = 0; i < vertices.Length / 3; i++)
            {
                bufferViewWriterDict[BufferType.Position].Write(vertices[i * 3]);
                bufferViewWriterDict[BufferType.Position].Write(vertices[i * 3 + 1]);
                bufferViewWriterDict[BufferType.Position].Write(vertices[i * 3 + 2]);

                // Materials flagged AssumeVerticalNormal get (0, 1, 0) for every vertex, and the
                // part's normals are not read.
                if (part.Material.AssumeVerticalNormal)
                {
                    bufferViewWriterDict[BufferType.Normal].Write(0.0f);
                    bufferViewWriterDict[BufferType.Normal].Write(1.0f);
                    bufferViewWriterDict[BufferType.Normal].Write(0.0f);
                }
                else
                {
                    bufferViewWriterDict[BufferType.Normal].Write(normals[i * 3]);
                    bufferViewWriterDict[BufferType.Normal].Write(normals[i * 3 + 1]);
                    bufferViewWriterDict[BufferType.Normal].Write(normals[i * 3 + 2]);
                }

                bufferViewWriterDict[BufferType.TextureCoordinate].Write(texcoords[i * 2]);
                // FS objects do not use OpenGL V texture coordinates but those used by DirectX.
                bufferViewWriterDict[BufferType.TextureCoordinate].Write(1.0f - texcoords[i * 2 + 1]);


                // Colors are four floats per vertex and are written only when the part has a color
                // array.
                if (colors != null)
                {
                    bufferViewWriterDict[BufferType.Color].Write(colors[i * 4]);
                    bufferViewWriterDict[BufferType.Color].Write(colors[i * 4 + 1]);
                    bufferViewWriterDict[BufferType.Color].Write(colors[i * 4 + 2]);
                    bufferViewWriterDict[BufferType.Color].Write(colors[i * 4 + 3]);
                }
            }

            accessorIndices.Index = accessors.Children().Count();
            // The constant 5125 is the glTF unsigned-int component type. The indices refer to
            // vertices of this part only, because each part has its own accessors.
            AddAccessor(bufferViewIndexDict[BufferType.Index], bufferViewWriterDict[BufferType.Index].BaseStream.Length, 5125, (indices.Length), "SCALAR");

            foreach (uint indiceVal in indices)
            {
                // The unchecked cast keeps the same 32 bits, so BinaryWriter writes bytes
                // identical to the unsigned value.
                Int32 signedVal = ((Int32)indiceVal);
                bufferViewWriterDict[BufferType.Index].Write(signedVal);
            }

            return (accessorIndices);
        }

        /// <summary>
        /// min and max are written only when both are given, which WriteBufferData does only for
        /// positions.
        /// </summary>
        private void AddAccessor(int view, long offset, int componentType, int count, String type, Vector3d min = null, Vector3d max = null)
        {
            JObject accessor = new JObject(
                    new JProperty("bufferView", view),
                    new JProperty("byteOffset", offset),
                    new JProperty("componentType", componentType),
                    new JProperty("count", count),
                    new JProperty("type", type));

            if (min != null && max != null)
            {
                accessor.Add(new JProperty("min", AddVector(min)));
                accessor.Add(new JProperty("max", AddVector(max)));
            }

            accessors.Add(accessor);
        }

        /// <summary>
        /// Used for animation key times and always writes single-element min and max arrays.
        /// </summary>
        private void AddAccessor(int view, long offset, int componentType, int count, String type, double min, double max)
        {
            JObject accessor = new JObject(
                    new JProperty("bufferView", view),
                    new JProperty("byteOffset", offset),
                    new JProperty("componentType", componentType),
                    new JProperty("count", count),
                    new JProperty("type", type));
            accessor.Add(new JProperty("min", new JArray(min)));
            accessor.Add(new JProperty("max", new JArray(max)));

            accessors.Add(accessor);
        }


        //Animation methods: each animation of the node gets a channel and a sampler in the animation with the same name
        private void WriteAnimations(List<Animation> nodeAnims)
        {
            // Animations with no keys are skipped entirely and create no channel, no sampler and
            // no animation entry.
            foreach (Animation anim in nodeAnims)
            {
                if (anim.Keys.Count > 0)
                {
                    // All channels with the same animation name, from any node, go into one glTF
                    // animation object, created on first use.
                    if (!animationDictionary.ContainsKey(anim.Name))
                    {
                        //Unique against the name of the animation as well
                        animationDictionary.Add(anim.Name, new JObject(new JProperty("channels", new JArray()), new JProperty("name", anim.Name), new JProperty("samplers", new JArray())));
                    }

                    //Write a channel for the appropriate animation + the animation itself (sampler)
                    dynamic animation = animationDictionary[anim.Name];
                    Int32 inputNodeId = nodes.Children().Count() - 1; //The node id of the node that this channel relates to (always the last written node)
                    // The new sampler's index is the current sampler count. For example, if door
                    // already has 2 samplers, the new channel uses sampler 2, and the sampler
                    // appended on the next line lands at index 2.
                    Int32 samplerId = (animation.samplers as JArray).Children().Count(); //The node's index in its relevant animation
                    (animation.channels as JArray).Add(WriteChannel(anim, inputNodeId, samplerId)); //Write and append the channel
                    (animation.samplers as JArray).Add(WriteSampler(anim)); //Write and append the sampler
                }
            }
        }

        private JObject WriteChannel(Animation anim, int nodeIndex, int samplerIndex)
        {
            //The channel takes its data from the sampler at samplerIndex and affects the node at nodeIndex
            JObject channel = new JObject();
            channel.Add(new JProperty("sampler", samplerIndex));
            // GetAnimationPath throws for any type other than Translate or Quaternion, so such an
            // animation stops the write here, before its sampler exists.
            channel.Add(new JProperty("target",
                new JObject(
                    new JProperty("node", nodeIndex),
                    new JProperty("path", GetAnimationPath(anim.Type))
                    )));

            return channel;
        }

        private String GetAnimationPath(AnimationType animType)
        {
            if (animType == AnimationType.Translate)
            {
                return "translation";
            }
            else if (animType == AnimationType.Quaternion)
            {
                return "rotation";
            }
            else
            {
                throw new Exception("Unexpected animation type " + animType.ToString());
            }
        }

        /// <summary>
        /// Quaternion animations write to the quaternion output view; every other type goes to the
        /// vector output view. Interpolation is always LINEAR.
        /// </summary>
        private JObject WriteSampler(Animation anim)
        {
            BufferType outputBufferType = BufferType.AnimationOutputVector;
            if (anim.Type == AnimationType.Quaternion)
            {
                outputBufferType = BufferType.AnimationOutputQuaternion;
            }

            JObject sampler = new JObject();
            sampler.Add(new JProperty("input", accessors.Children().Count()));
            // The input accessor's max is the scaled animation length, not the scaled time of the
            // last key, and its min is fixed at 0. With AnimationScaling 2 and length 10 the max
            // is 20, and a key at time 3 is stored as 6.
            AddAccessor(bufferViewIndexDict[BufferType.AnimationInput], bufferViewWriterDict[BufferType.AnimationInput].BaseStream.Length, 5126, anim.Keys.Count(), "SCALAR", 0.0, this.settings.AnimationScaling * anim.GetLength());
            sampler.Add(new JProperty("interpolation", "LINEAR"));
            sampler.Add(new JProperty("output", accessors.Children().Count()));
            AddAccessor(bufferViewIndexDict[outputBufferType], bufferViewWriterDict[outputBufferType].BaseStream.Length, 5126, anim.Keys.Count(), GetSamplerType(anim.Type));

            foreach (AnimationKey key in anim.Keys)
            {
                bufferViewWriterDict[BufferType.AnimationInput].Write(Convert.ToSingle(this.settings.AnimationScaling * key.Time));
                // The first three data values are written for every key, and the fourth only for
                // quaternions, matching VEC3 and VEC4.
                bufferViewWriterDict[outputBufferType].Write(Convert.ToSingle(key.Data[0]));
                bufferViewWriterDict[outputBufferType].Write(Convert.ToSingle(key.Data[1]));
                bufferViewWriterDict[outputBufferType].Write(Convert.ToSingle(key.Data[2]));

                if (anim.Type == AnimationType.Quaternion)
                {
                    bufferViewWriterDict[outputBufferType].Write(Convert.ToSingle(key.Data[3]));
                }
            }
            return sampler;
        }

        private String GetSamplerType(AnimationType animType)
        {
            if (animType == AnimationType.Translate)
            {
                return "VEC3";
            }
            else if (animType == AnimationType.Quaternion)
            {
                return "VEC4";
            }
            else
            {
                throw new Exception("Unexpected animation type " + animType.ToString());
            }
        }

        /// <summary>
        /// Builds the extensions property for a light node and registers the light extension name.
        /// </summary>
        private JProperty WriteLight(AttachedLight light)
        {
            AddExtension("ASOBO_macro_light");
            JProperty sceneExtension = new JProperty("extensions",
                                                               new JObject(
                                                                   new JProperty("ASOBO_macro_light",
                                                                                 new JObject(
                                                                                     new JProperty("color", new JArray(light.Color.r, light.Color.g, light.Color.b)),
                                                                                     new JProperty("intensity", light.Strength),
                                                                                     new JProperty("cone_angle", (light.Type == AttachedLight.LightType.SPOT ? 2 * light.OuterConeAngle : 360)), //Default is 360, spotlights need the full cone angle
                                                                                     new JProperty("has_simmetry", light.HasSimmetry),
                                                                                     new JProperty("flash_frequency", light.FlashFrequency),
                                                                                     new JProperty("flash_duration", light.FlashDuration),
                                                                                     new JProperty("flash_phase", light.FlashPhase),
                                                                                     new JProperty("rotation_speed", light.RotationSpeed),
                                                                                     new JProperty("day_night_cycle", !light.ShowDuringDay)))));            
            return sceneExtension;
        }
    }

}
