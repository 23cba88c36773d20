/*
 * Reads an OpenFlight (.flt) file into an ObjectModel scene graph and returns it wrapped in a
 * Scenery. Read walks the stream one record at a time, and ProcessNextOpcode dispatches each
 * record to a handler by its opcode. Handlers share mutable state: the node just created, the
 * model part that receives triangles, the active LOD, and parallel stacks that PushTree and
 * PopTree keep in step for parent, child count, switch mask, light flag and LOD. Face records pick
 * the model part, and the vertex list records after them fill it with triangles from offsets into
 * the vertex palette. After the stream ends, PostProcessLODs maps the provisional negative LOD ids
 * onto real levels.
 */
using System.Collections.Generic;
using System.IO;
using EvviRex.Interfaces;
using EvviRex.ObjectModel3D;
using EvviRex.Utils;
using System;
using EvviRex.Geometry;
using System.Text;

namespace EvviRex.ObjectReader
{
    /// <summary>
    /// Implements the scenery reader interface and raises log and progress events. One instance
    /// holds parse state for one file, and external references are read by fresh nested instances.
    /// </summary>
    class FLTReader : ISceneryReader, TransmitEventLogMessage, TransmitProgressMessage
    {
        /// <summary>
        /// Big-endian reader over the open file, created in Read and closed at the end of it.
        /// </summary>
        private BigEndianBinaryReader fltReader;

        /// <summary>
        /// Model being built and the part that receives triangles from the vertex lists that follow
        /// a face record.
        /// </summary>
        private ObjectModel currentObject;
        private ModelPart currentModelPart;
        /// <summary>
        /// Most recently created node; transform, translate, matrix and external-reference records
        /// attach their data to it.
        /// </summary>
        private SceneGraphNode currentNode;
        /// <summary>
        /// Parents for new nodes: PushTree pushes currentNode and PopTree restores the previous
        /// parent.
        /// </summary>
        private Stack<SceneGraphNode> attachTo;
        /// <summary>
        /// Each entry is the switch mask for one nesting level; it is pushed by PushTree and popped
        /// by PopTree together with the other stacks.
        /// </summary>
        private Stack<byte[]> maskStack;
        /// <summary>
        /// Number of nodes created so far at each nesting level, used as the child index for switch
        /// masks.
        /// </summary>
        private Stack<int> childCountStack;
        private Stack<bool> isLightStack;
        /// <summary>
        /// Active LOD id per nesting level, so that a pop restores the parent's LOD.
        /// </summary>
        private Stack<int> lodStack;
        private List<Color> colorPalette;
        private Dictionary<int, Material> materialPalette;
        private Dictionary<int, string> texturePalette;
        /// <summary>
        /// Distinct (switchIn, switchOut) pairs; the pair at index i has provisional LOD id -(i+1).
        /// </summary>
        private List<List<double>> lodList;
        /// <summary>
        /// Stream position of the vertex palette record, or -1 until one is seen; vertex list
        /// offsets are relative to it.
        /// </summary>
        private long vertexPaletteOffset;
        /// <summary>
        /// Grows by 5 per open subface level and is copied into each face material as ZBias.
        /// </summary>
        private int zbias;
        private int activeLOD;
        /// <summary>
        /// Mask chosen by the latest switch record, moved onto maskStack by the next PushTree.
        /// </summary>
        private byte[] currentMask;
        private bool lightActive;
        /// <summary>
        /// Counter for naming attached lights, shared across all vertex lists in the file.
        /// </summary>
        private int numAttach;
        private string currentFile;
        /// <summary>
        /// Full paths of the files that are referencing this one through external references,
        /// compared case-insensitively, so a nested read can refuse to reopen an ancestor.
        /// </summary>
        private HashSet<string> parentFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public event EventLogMessage EventLogMessage;

        public event ProgressMessage ProgressMessage;

        void RaiseLogEvent(string message, EventLogLevel level)
        {
            // Subscribers get the message tagged with this reader's name and the current local
            // time; with no subscriber nothing happens.
            EventLogMessage?.Invoke(message, "FLTReader", DateTime.Now, level);
        }

        void RaiseProgressEvent(double progress)
        {
            ProgressMessage?.Invoke(progress, "Reading FLT");
        }

        /// <summary>
        /// Registering with the EventDistributor lets it forward this reader's log and progress
        /// events; the finalizer unregisters again.
        /// </summary>
        public FLTReader()
        {
            EventDistributor.Instance.RegisterComponent(this);
        }

        ~FLTReader()
        {
            EventDistributor.Instance.UnRegisterComponent(this);
        }

        public bool HasParentReader()
        {
            return false;
        }

        public string[] GetExtension()
        {
            return new[] { "flt" };
        }

        public string[] GetDescription()
        {
            return new[] { "OpenFlight" };
        }

        /// <summary>
        /// Closes the stream and drops the palettes and stacks so a finished reader holds no parse
        /// data.
        /// </summary>
        public void CleanUp()
        {
            if (fltReader != null)
                fltReader.Close();
            fltReader = null;

            currentObject = null;
            currentModelPart = null;
            attachTo = null;
            colorPalette = null;
            materialPalette = null;
            texturePalette = null;
            vertexPaletteOffset = -1;
            zbias = 0;
            activeLOD = 0;
            lodList = null;
            childCountStack = null;
            isLightStack = null;
            maskStack = null;
            lightActive = false;
            numAttach = 0;
        }

        /// <summary>
        /// Accepts a file when its extension is .flt in any letter case and its first big-endian
        /// 16-bit value is 1, the opcode that ProcessNextOpcode hands to ReadHeader.
        /// </summary>
        public bool CanRead(string filename)
        {
            if ((Path.GetExtension(filename.ToLower())) == ".flt")
            {

                fltReader = new BigEndianBinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
                ushort ID = fltReader.ReadUInt16();
                fltReader.Close();

                return (ID == 1);
            }
            return false;
        }
         
        /// <summary>
        /// Builds one ObjectModel for the file, so the returned Scenery holds at most one item and
        /// is empty when no model part was produced.
        /// </summary>
        public Scenery Read(string filename)
        {
            RaiseLogEvent("Starting reading of file " + filename, EventLogLevel.Info);
            RaiseProgressEvent(0);

            // initialize stuff
            currentObject = new ObjectModel(ObjectReaderSettings.Default.UpAxis, -999);
            // The root node is the parent until the first push record, so top-level nodes attach
            // directly to it.
            attachTo = new Stack<SceneGraphNode>();
            attachTo.Push(currentObject.RootNode);
            InitializePalettes();
            // Stored as a full path so AddExternalModel can resolve relative external names and
            // detect self-references.
            currentFile = Path.GetFullPath(filename);

            // open with reader
            fltReader = new BigEndianBinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

            while (fltReader.BaseStream.Position < fltReader.BaseStream.Length)
            {
                ProcessNextOpcode();
                // Progress is the fraction of bytes consumed, for example 0.25 after 1000 of 4000
                // bytes.
                RaiseProgressEvent((double)fltReader.BaseStream.Position / fltReader.BaseStream.Length);
            }

            fltReader.Close();

            // parse LOD data
            PostProcessLODs();

            RaiseLogEvent("Finished reading objects", EventLogLevel.Info);
            RaiseProgressEvent(1);

            // cleanup model and create scenery
            var scenery = new Scenery();
            // CleanUp on the model runs before the part count is checked, and only a model with
            // parts is named and added.
            currentObject.CleanUp();
            if (currentObject.ModelPartList.Count > 0)
            {
                currentObject.Name = Path.GetFileNameWithoutExtension(filename);
                currentObject.FilePath = filename;
                currentObject.SetAlphaTextures();
                scenery.AddItem(currentObject);
            }

            return scenery;
        }

        /// <summary>
        /// Converts the provisional ids from GetLOD into levels from LODCalculator, shifted by one.
        /// For example, with pairs (100,0) and (500,100) in lodList, parts tagged -1 and -2 are
        /// each moved to lodCalc.GetLOD(switchIn, switchOut) + 1.
        /// </summary>
        private void PostProcessLODs()
        {
            // LOD were not sorted by switch-in/out distance as single objects are not required to have
            // distance-sorted LOD-ranges
            // determine assigned lod for loaded switch distances and move all parts to the correct
            // lod
            LODCalculator lodCalc = new LODCalculator(currentObject);
            if (lodList.Count > 0)
            {
                foreach (List<double> list in lodList)
                {
                    // Recomputes the provisional id from the list position in the same way GetLOD
                    // assigned it.
                    int oldLOD = -(lodList.IndexOf(list) + 1);
                    int newLOD = (lodCalc.GetLOD(list[0], list[1]) + 1); // plus 1 as the LOD zero is outside
                   currentObject.MoveLOD(oldLOD, newLOD);
                }
            }
            else
            {
                // when there are no lod definitions move everything to the detail level for single object models
                currentObject.MoveLOD(0, 100);
            }
        }

        /// <summary>
        /// Resets all per-file state so the stacks start balanced: the child-count stack gets a
        /// root entry and the current mask starts empty.
        /// </summary>
        private void InitializePalettes()
        {
            colorPalette = new List<Color>();
            materialPalette = new Dictionary<int, Material>();
            texturePalette = new Dictionary<int, string>();
            vertexPaletteOffset = -1;
            zbias = 0;
            activeLOD = 0;
            numAttach = 0;
            lodList = new List<List<double>>();
            childCountStack = new Stack<int>();
            isLightStack = new Stack<bool>();
            lodStack = new Stack<int>();
            childCountStack.Push(0);
            maskStack = new Stack<byte[]>();
            currentMask = new byte[0];
        }

        /// <summary>
        /// A record starts with a 16-bit opcode and a 16-bit length that counts those four header
        /// bytes, so each handler must consume exactly length-4 bytes to leave the stream at the
        /// next record.
        /// </summary>
        private void ProcessNextOpcode()
        {
            int opcode = fltReader.ReadUInt16();
            int length = fltReader.ReadUInt16();
            if (ObjectReaderSettings.Default.DebugMode)
                RaiseLogEvent("Processing FLT opcode " + opcode + " at position " + (fltReader.BaseStream.Position - 4), EventLogLevel.Info);

            switch (opcode)
            {
                case 1: ReadHeader(length); break;
                case 2: // NodeRecords
                // Group and object records become nodes; NodeActive is evaluated before AddNewNode
                // increments the child count, so the first child of a level is checked as index 0.
                case 4: AddNewNode(NodeActive()); SkipOpcodeContent(length); break;
                case 5: ReadFaceRecord(length); break;
                case 10: PushTree(); break;
                case 11: PopTree(); break;
                case 14: ReadDOFRecord(); break;
                    case 19: PushSubface(); break;
                case 20: PopSubface(); break;
                // check for metricopcodes - skipping since no model information
                case 21:
                case 22: SkipOpcodeContent(length); break;
                case 31: SkipOpcodeContent(length); break;
                    case 32: ReadColorPalette(length); break;
                case 33: SkipOpcodeContent(length); break;
                // skip mesh and text records
                case 52:
                case 53: SkipOpcodeContent(length); break;
                case 49: ReadMatrixRecord(); break;
                case 63: ReadExternalReferenceRecord(length); break;
                case 64: ReadTexturePaletteRecord(); break;
                case 67: ReadVertexPaletteRecord(); break;
                // skip vertex records as already parsed in readvertexlist
                case 68:
                case 69:
                case 70:
                case 71: SkipOpcodeContent(length); break;
                case 72: ReadVertexListRecord(length); break;
                case 73: ReadLODRecord(length); break;
                case 78: ReadTranslateRecord(); break;
                case 83: SkipOpcodeContent(length); break;
                case 96: ReadSwitchRecord(); break;
                case 100: SkipOpcodeContent(length); break;
                case 102: SkipOpcodeContent(length); break;
                case 112: SkipOpcodeContent(length); break;
                case 113: ReadMaterialPaletteRecord(); break;
                case 128: SkipOpcodeContent(length); break;
                case 129: SkipOpcodeContent(length); break;
                case 130: ReadLightPointIndex(); break;
                    default:
                    RaiseLogEvent("Unknown FLT opcode " + opcode + " at position " + (fltReader.BaseStream.Position - 4), EventLogLevel.Warning);
                    // Unknown records are skipped by their length, so one unsupported opcode does
                    // not misalign the rest of the stream.
                    SkipOpcodeContent(length);
                    break;
            }
        }

        /// <summary>
        /// Looks up the current child index in the enclosing switch mask. Bytes are indexed from
        /// the end of the mask and bits from the least significant. For a 4-byte mask, child 3
        /// tests byte 3 bit value 8, and child 9 tests byte 2 bit value 2; a child beyond the mask
        /// is inactive.
        /// </summary>
        private bool NodeActive()
        {
            // check if active index of current top level switch is 1
            // if there is no top level switch all nodes are active
            byte[] mask = maskStack.Peek();
            if (mask.Length == 0)
                return true;

            int childID = childCountStack.Peek();

            // Children past the mask's bit count give a negative byte index and are treated as
            // inactive.
            int byteID = mask.Length - childID / 8 - 1;
            if (byteID < 0)
                return false;
            int bitID = childID % 8;
            byte bitMask = (byte)Math.Pow(2, bitID);
            if ((mask[byteID] & bitMask) == bitMask)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Marks the following subtree as lights; PushTree stores the flag so vertex lists beneath
        /// it create lights instead of polygons.
        /// </summary>
        private void ReadLightPointIndex()
        {
            lightActive = true;
            fltReader.ReadBytes(24);
        }

        /// <summary>
        /// Reads all masks of the switch but keeps only the one at the active index; if the index
        /// matches no mask, currentMask keeps its previous value.
        /// </summary>
        private void ReadSwitchRecord()
        {
            fltReader.ReadBytes(12);
            int index = fltReader.ReadInt32();
            int numberOfMasks = fltReader.ReadInt32();
            int numberOfWords = fltReader.ReadInt32();
            long remaining = fltReader.BaseStream.Length - fltReader.BaseStream.Position;
            // Rejects negative counts and mask tables larger than the rest of the file before
            // allocating; the product is computed as long so large counts do not overflow.
            if (numberOfMasks < 0 || numberOfWords < 0 || (long)numberOfMasks * numberOfWords * 4 > remaining)
                throw new InvalidDataException("Invalid switch record at position " + fltReader.BaseStream.Position);
            for (int i = 0; i < numberOfMasks; i++)
            {
                byte[] mask = fltReader.ReadBytes(numberOfWords * 4);
                if (index == i)
                    currentMask = mask;
            }
            // The switch becomes a node itself, and its mask applies to its children once the next
            // push record runs.
            AddNewNode();
        }

        private void ReadTranslateRecord()
        {
            // After skipping 28 bytes, three doubles are read as the translation applied to the
            // most recent node.
            fltReader.ReadBytes(28);
            Vector3d pos = new Vector3d(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            Transformation t = new Transformation();
            t.SetTranslation(pos);
            // add transform item to current node
            currentNode.TransformItems.Add(t);
        }

        /// <summary>
        /// Reads a 200-character file name. When the name does not exist as given but does exist
        /// relative to the directory of the current file, the combined path is used.
        /// </summary>
        private void ReadExternalReferenceRecord(int length)
        {
            string filename = new string(fltReader.ReadChars(200));
            filename = RemoveAfterFirstNull(filename);
            if (!File.Exists(filename) && File.Exists(Path.Combine(Path.GetDirectoryName(currentFile), filename)))
                filename = Path.Combine(Path.GetDirectoryName(currentFile), filename);
            // The remainder is skipped using the record length minus the name and the four header
            // bytes.
            fltReader.ReadBytes(length - 200 - 4);

            // A node is created even when the file is missing, so child counting for switch masks
            // stays consistent.
            AddNewNode();
            if (File.Exists(filename))
            {
                RaiseLogEvent("Reading external " + filename, EventLogLevel.Info);
                AddExternalModel(filename);
            }
            else
                RaiseLogEvent("Failed to read external " + filename, EventLogLevel.Warning);
        }

        /// <summary>
        /// Reads the referenced file with a new FLTReader and hangs the root node of each resulting
        /// model under the node created for the reference.
        /// </summary>
        private void AddExternalModel(string filename)
        {
            // assign model to current node
            // load other ModelReader and start parsing
            string fullPath = Path.GetFullPath(filename);
            // Refuses a file that is the current one or any ancestor in the chain of external
            // references, which prevents infinite recursion on cyclic references.
            if (string.Equals(fullPath, currentFile, StringComparison.OrdinalIgnoreCase) || parentFiles.Contains(fullPath))
            {
                RaiseLogEvent("Skipping recursive external " + filename, EventLogLevel.Warning);
                return;
            }
            FLTReader newReader = new FLTReader();
            // The child inherits the whole ancestor set plus this file, so cycles of any length
            // are caught.
            newReader.parentFiles.UnionWith(parentFiles);
            if (currentFile != null)
                newReader.parentFiles.Add(currentFile);
            Scenery scenery;
            scenery = newReader.Read(filename);
            // read data from extrenal and add to the current node
            foreach (ObjectModel objMod in scenery.ObjectModelList)
                currentNode.AddChild(objMod.RootNode);
        }

        /// <summary>
        /// Reads the degrees-of-freedom record: origin and two reference points, then translation,
        /// rotation and scale values each followed by padding, with z read before y and x.
        /// </summary>
        private void ReadDOFRecord()
        {
            fltReader.ReadBytes(12);
            Vector3d origin = new Vector3d(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            Vector3d point1 = new Vector3d(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            Vector3d point2 = new Vector3d(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            fltReader.ReadBytes(16);

            double zTrans = fltReader.ReadDouble();
            fltReader.ReadBytes(24);
            double yTrans = fltReader.ReadDouble();
            fltReader.ReadBytes(24);
            double xTrans = fltReader.ReadDouble();
            fltReader.ReadBytes(24);

            double pitch = fltReader.ReadDouble();
            fltReader.ReadBytes(24);
            double roll = fltReader.ReadDouble();
            fltReader.ReadBytes(24);
            double heading = fltReader.ReadDouble();
            fltReader.ReadBytes(24);

            double zScale = fltReader.ReadDouble();
            fltReader.ReadBytes(24);
            double yScale = fltReader.ReadDouble();
            fltReader.ReadBytes(24);
            double xScale = fltReader.ReadDouble();
            fltReader.ReadBytes(16);

            AddNewNode();
            // Rotation is built from roll, pitch and heading in ZXY order and combined with the
            // translation, then appended to the new node.
            Transformation rotTransform = new Transformation();
            rotTransform.SetRotation(roll, pitch, heading, AxisRotationOrder.ZXY);
            rotTransform.SetTranslation(xTrans, yTrans, zTrans);
            currentNode.TransformItems.Add(rotTransform);

            Transformation scaleTransform = new Transformation();
            rotTransform.SetScale(xScale, yScale, zScale);
            currentNode.TransformItems.Add(scaleTransform);
        }

        /// <summary>
        /// Every call creates the node and advances the child count for the current level, but the
        /// node is attached to the parent only when active; an inactive node still becomes
        /// currentNode and can collect children of its own that never reach the graph.
        /// </summary>
        private void AddNewNode(bool active = true)
        {
            // create new scene graph node
            currentNode = new SceneGraphNode();
            if (active)
                attachTo.Peek().AddChild(currentNode);
            // Pop-and-push replaces the top count with one more, for example from 2 to 3 after the
            // third sibling.
            childCountStack.Push(childCountStack.Pop() + 1);
        }

        /// <summary>
        /// Creates the LOD node and makes its range the active LOD; PushTree saves it so faces
        /// beneath inherit it until the matching pop.
        /// </summary>
        private void ReadLODRecord(int length)
        {
            AddNewNode();
            fltReader.ReadBytes(12);
            double switchIn = fltReader.ReadDouble();
            double switchOut = fltReader.ReadDouble();
            // Skips the rest of the record: 4 header bytes, 12 skipped bytes and two doubles total
            // 32.
            fltReader.ReadBytes(length - 32);
            activeLOD = GetLOD(switchIn, switchOut);
        }

        /// <summary>
        /// Returns a provisional negative id for a switch range, reusing the id of an identical
        /// pair. For example, the first pair gets -1, a new second pair gets -2, and repeating the
        /// first pair returns -1 again.
        /// </summary>
        private int GetLOD(double switchIn, double switchOut)
        {
            // check if item is already in the list
            foreach (List<double> list in lodList)
            {
                // Ranges are compared with exact equality, so ranges differing by any rounding get
                // separate ids.
                if (list[0] == switchIn && list[1] == switchOut)
                    return -(lodList.IndexOf(list) + 1);
            }
            // create new lod item
            List<double> newList = new List<double>();
            newList.Add(switchIn);
            newList.Add(switchOut);
            lodList.Add(newList);
            // return number of new added item
            return -(lodList.IndexOf(newList) + 1);
        }

        /// <summary>
        /// Subface push and pop adjust the bias by 5, so a face nested two subface levels deep gets
        /// ZBias 10.
        /// </summary>
        private void PopSubface()
        {
            zbias -= 5;
        }

        private void PushSubface()
        {
            zbias += 5;
        }

        private void ReadVertexPaletteRecord()
        {
            // Stores the start of the record header, not its body. Only 4 bytes of content are
            // consumed, so the vertex records that follow are read later as ordinary records and
            // skipped.
            vertexPaletteOffset = fltReader.BaseStream.Position - 4;
            fltReader.ReadBytes(4);
        }

        /// <summary>
        /// The record body is a list of 4-byte offsets, so a length of 16 gives (16-4)/4 = 3
        /// vertices. Each offset is resolved through ReadVertex.
        /// </summary>
        private void ReadVertexListRecord(int length)
        {
            Polygon currentPoly = new Polygon();
            int numVertex = (length - 4) / 4;
            for (int i = 0; i < numVertex; i++)
            {
                int vOffset = fltReader.ReadInt32();
                var vertex = ReadVertex(vOffset);
                // check to add lights instead of vertices
                if (isLightStack.Peek())
                {
                    AttachedLight light = new AttachedLight(AttachedLight.LightType.Vertex);
                    light.Name = "light_" + numAttach.ToString("00");
                    light.Position = vertex.Coor;
                    attachTo.Peek().AddChild(light);
                    numAttach++;
                }
                else
                    currentPoly.AddVertex(vertex);
            }
            // add triangle to current modelpart
            if (!isLightStack.Peek())
            {
                if (currentModelPart != null)
                    currentModelPart.AddTriangles(Triangulator.TriangulatePolygon(currentPoly));
            }

        }

        /// <summary>
        /// Seeks to the vertex palette offset plus p, reads one vertex record and restores the
        /// position so record-by-record reading continues where it left off. Out-of-range offsets
        /// or a missing palette give a default Vertex and a warning.
        /// </summary>
        private Vertex ReadVertex(int p)
        {
            long oldPos = fltReader.BaseStream.Position;
            long target = vertexPaletteOffset + p;
            if (vertexPaletteOffset < 0 || p < 0 || target + 4 > fltReader.BaseStream.Length)
            {
                RaiseLogEvent("Invalid FLT vertex offset " + p + " at position " + (oldPos - 4), EventLogLevel.Warning);
                return new Vertex();
            }
            fltReader.BaseStream.Position = target;
            int opcode = fltReader.ReadUInt16();
            // The vertex record's length field is read only to move past it.
            fltReader.ReadUInt16();
            Vertex vertex = new Vertex();
            switch (opcode)
            {
                case 68: vertex = ReadVertexColorRecord(); break;
                case 69: vertex = ReadVertexColorNormalRecord(); break;
                case 70: vertex = ReadVertexColorNormalUVRecord(); break;
                case 71: vertex = ReadVertexColorUVRecord(); break;
                    default:RaiseLogEvent("Unknown FLT opcode " + opcode + " at position " + (fltReader.BaseStream.Position - 4), EventLogLevel.Warning);break;
            }
            fltReader.BaseStream.Position = oldPos;
            return vertex;
        }

        /// <summary>
        /// Reads draw type, texture, material and color index from fixed positions. The fixed parts
        /// add up to 72 bytes, and the rest of the record is skipped.
        /// </summary>
        private void ReadFaceRecord(int length)
        {
            fltReader.ReadBytes(14);
            int drawType = fltReader.ReadByte();
            fltReader.ReadBytes(9);
            int textureIndex = fltReader.ReadInt16();
            int materialIndex = fltReader.ReadInt16();
            fltReader.ReadBytes(36);
             int colorIndex = fltReader.ReadInt32();
            fltReader.ReadBytes(length - 4 - 14 - 1 - 9 - 2 - 2 - 36 - 4);

            // determine material
            Material faceMaterial = DetermineFaceMatrial(drawType, textureIndex, materialIndex, colorIndex);

            // find according ModelPart from scenery and node
            currentModelPart = currentObject.GetPart(currentNode, faceMaterial, activeLOD, false);
        }

        /// <summary>
        /// Combines the palettes into a new material per face. The material palette entry is cloned
        /// so color changes do not alter the palette, the color index scales its diffuse color, and
        /// texture, bias and double-sidedness are added.
        /// </summary>
        private Material DetermineFaceMatrial(int drawType, int textureIndex, int materialIndex, int colorIndex)
        {
            Material mat = new Material();

            // assign material from palette
            if (materialIndex != -1 && materialPalette.ContainsKey(materialIndex))
                mat = materialPalette[materialIndex].Clone();

            // assign stored color
            if (colorIndex >= 0)
            {
                Color baseColor;
                // add color palette components
                if (colorIndex / 128 < colorPalette.Count)
                    baseColor = colorPalette[colorIndex / 128];
                else
                    baseColor = new Color(1, 1, 1, 1);

                double brightness = (colorIndex % 128) / 127.0;
                // multiply with material color if material is present
                Color multColor;
                // The palette color is multiplied with the material diffuse color only when the
                // face names a material, and the alpha values are multiplied without the
                // brightness.
                if (materialIndex != -1)
                    multColor = mat.DiffuseColor;
                    else
                    multColor = new Color(1, 1, 1, 1);
                mat.DiffuseColor = new Color(brightness * (baseColor.r * multColor.r), brightness * (baseColor.g * multColor.g),
                    brightness * (baseColor.b * multColor.b), baseColor.a * multColor.a);
            }

            // assign texture
            if (textureIndex != -1 && texturePalette.ContainsKey(textureIndex))
            {
                string texture = texturePalette[textureIndex];
                // Forward slashes in texture paths are turned into backslashes.
                texture = texture.Replace('/', '\\');
                mat.DiffuseTexture = texture;
            }

            // assign zbias
            mat.ZBias = (double)zbias;

            // assign materials
            if (drawType == 1)
            {
                mat.DoubleSided = true;
            }
            return mat;
        }

        /// <summary>
        /// Reads sixteen floats into the matrix row by row, filling matrix[i, j] with j varying
        /// fastest, and appends it to the most recent node.
        /// </summary>
        private void ReadMatrixRecord()
        {
            double[,] matrix = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    matrix[i, j] = fltReader.ReadSingle();
            Transformation t = new Transformation();
            t.Matrix = new Matrix(matrix);

            // add transform item to current node
            currentNode.TransformItems.Add(t);
        }

        /// <summary>
        /// Pops every per-level stack together so they stay aligned; the light flag and LOD fall
        /// back to the enclosing level, or to off and 0 at the top.
        /// </summary>
        private void PopTree()
        {
            // handle parents
            attachTo.Pop();
            // handle children
            childCountStack.Pop();
            // handle node active
            maskStack.Pop();
            // handle light active
            isLightStack.Pop();
            lightActive = isLightStack.Count > 0 && isLightStack.Peek();
            lodStack.Pop();
            activeLOD = lodStack.Count > 0 ? lodStack.Peek() : 0;
        }

        /// <summary>
        /// The node created last becomes the parent of what follows, and a fresh child count starts
        /// at 0. The pending switch mask applies to this level and is then cleared so it does not
        /// leak to later siblings.
        /// </summary>
        private void PushTree()
        {
            // handle parents
            attachTo.Push(currentNode);
            // handle children
            childCountStack.Push(0);
            // handle mask stack
            maskStack.Push(currentMask);
            currentMask = new byte[0];
            // handle lightstack
            isLightStack.Push(lightActive);
            lodStack.Push(activeLOD);
        }

        /// <summary>
        /// Reads coordinates as doubles, then normal and texture coordinates as floats, skipping
        /// the leading 4 bytes and the trailing 12.
        /// </summary>
        private Vertex ReadVertexColorNormalUVRecord()
        {
            Vertex v = new Vertex();
            fltReader.ReadBytes(4);
            v.Coor.x = fltReader.ReadDouble();
            v.Coor.y = fltReader.ReadDouble();
            v.Coor.z = fltReader.ReadDouble();
            v.Normal.x = fltReader.ReadSingle();
            v.Normal.y = fltReader.ReadSingle();
            v.Normal.z = fltReader.ReadSingle();
            v.TexCoor.x = fltReader.ReadSingle();
            v.TexCoor.y = fltReader.ReadSingle();
            fltReader.ReadBytes(12);
            return v;
        }

        private Vertex ReadVertexColorRecord()
        {
            Vertex v = new Vertex();
            fltReader.ReadBytes(4);
            // Only the position is used from this layout; the trailing 8 bytes are skipped.
            v.Coor = new Vector3d(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            fltReader.ReadBytes(8);
            return v;
        }

        private Vertex ReadVertexColorNormalRecord()
        {
            Vertex v = new Vertex();
            fltReader.ReadBytes(4);
            v.Coor = new Vector3d(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            v.Normal = new Vector3d(fltReader.ReadSingle(), fltReader.ReadSingle(), fltReader.ReadSingle(), Vector3d.VectorType.Direction);
            fltReader.ReadBytes(12);
            return v;
        }

        private Vertex ReadVertexColorUVRecord()
        {
            Vertex v = new Vertex();
            fltReader.ReadBytes(4);
            v.Coor = new Vector3d(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            v.TexCoor = new Vector2d(fltReader.ReadSingle(), fltReader.ReadSingle());
            fltReader.ReadBytes(8);
            return v;
        }

        /// <summary>
        /// Stores the texture file name under the index that face records refer to; a repeated
        /// index makes Dictionary.Add throw.
        /// </summary>
        private void ReadTexturePaletteRecord()
        {
            string filename = new string(fltReader.ReadChars(200));
            filename = RemoveAfterFirstNull(filename);
            int tIndex = fltReader.ReadInt32();
            fltReader.ReadBytes(8);
            texturePalette.Add(tIndex, filename);
        }

        /// <summary>
        /// Cuts a fixed-width string at its first null character, for example a 200-character field
        /// holding a short name padded with nulls.
        /// </summary>
        private string RemoveAfterFirstNull(string s)
        {
            int index = s.IndexOf('\0');
            return s.Remove(index);
        }

        /// <summary>
        /// Reads one palette material: its index, four RGB colors and an alpha stored into the
        /// diffuse color. A repeated index makes Dictionary.Add throw.
        /// </summary>
        private void ReadMaterialPaletteRecord()
        {
            Material mat = new Material();
            int materialIndex = fltReader.ReadInt32();
            fltReader.ReadBytes(16);
            mat.AmbientColor = ReadColor();
            mat.DiffuseColor = ReadColor();
            mat.SpecularColor = ReadColor();
            mat.EmissiveColor = ReadColor();
            fltReader.ReadBytes(4);
            float alpha = fltReader.ReadSingle();
            mat.DiffuseColor.a = alpha;
            fltReader.ReadBytes(4);
            materialPalette.Add(materialIndex, mat);
        }

        private Color ReadColor()
        {
            float red = fltReader.ReadSingle();
            float green = fltReader.ReadSingle();
            float blue = fltReader.ReadSingle();
            return new Color(red, green, blue);
        }

        /// <summary>
        /// Records with a length of 4 or less have no content, so nothing is read.
        /// </summary>
        private void SkipOpcodeContent(int length)
        {
            if (length > 4)
                fltReader.ReadBytes(length - 4);
        }

        /// <summary>
        /// After 128 skipped bytes, 1024 entries of four bytes are read in alpha, blue, green, red
        /// order and scaled to 0..1. The color index of a face record selects from them.
        /// </summary>
        private void ReadColorPalette(int length)
        {
            fltReader.ReadBytes(128);
            for (int i = 0; i < 1024; i++)
            {
                double alpha = fltReader.ReadByte() / 255.0;
                double blue = fltReader.ReadByte() / 255.0;
                double green = fltReader.ReadByte() / 255.0;
                double red = fltReader.ReadByte() / 255.0;
                colorPalette.Add(new Color(red, green, blue, alpha));
            }
            // 132 covers the 4 header bytes and the 128 skipped bytes; any extra bytes beyond the
            // 1024 entries are skipped to keep the stream aligned.
            if (length > 132 + 1024 * 4) // workarround for some flts with additional 4 bytes
                fltReader.ReadBytes(length - (132 + 1024 * 4));
        }

        /// <summary>
        /// Creates a node for the header and gives it a scale transform from the unit byte; other
        /// unit codes leave the transform without a scale.
        /// </summary>
        private void ReadHeader(int length)
        {
            fltReader.ReadBytes(58);
            // create new node with
            AddNewNode();

            Transformation optrans = new Transformation();
            currentNode.TransformItems.Add(optrans);
            int unit = fltReader.ReadByte();
            if (unit == 1) optrans.SetScale(1000.0); // km
            else if (unit == 4) optrans.SetScale(0.3048); // feet 
            else if (unit == 5) optrans.SetScale(0.0254); // inch
            else if (unit == 8) optrans.SetScale(1852.0); // nautical miles
            // 63 is the 4 header bytes, the 58 skipped bytes and the unit byte.
            fltReader.ReadBytes(length - 63);
        }
    }
}
