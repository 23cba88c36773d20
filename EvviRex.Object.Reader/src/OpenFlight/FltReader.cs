/*
 * Converts an OpenFlight (.flt) file, a big-endian stream of records that each start with a 2-byte
 * opcode and a 2-byte length, into an ObjectModel scene graph returned inside a Scenery.
 * ReadFormat calls ProcessNextOpcode until the stream ends, and each handler reads its record's
 * body so the next read lands on the next opcode. Push and pop records save and restore the
 * current parent node, child counter, switch mask, light flag and LOD on parallel stacks. Palette
 * records fill the colour, material and texture lookups and record where the vertex palette
 * starts, so face and vertex-list records can use them later. When reading ends, PostProcessLods
 * turns the temporary negative LOD numbers into final ones; external references are read by nested
 * readers.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Material = EvviRex.Object.DataModel.Material;

namespace EvviRex.Object.Reader.OpenFlight
{
    /// <summary>
    /// Record handlers share the fields below, so one instance reads one file at a time;
    /// InitializePalettes must run before the first record is processed.
    /// </summary>
    internal class FltReader : ObjectReader
    {
        /// <summary>
        /// Bit tested in a face record's flags word; when it is set the face gets no model part, so
        /// the vertex lists that follow it are dropped.
        /// </summary>
        private const int hiddenFlag = 0x4000000;

        /// <summary>
        /// Stream for the file being read; handlers read from it in sequence, and ReadVertex is the
        /// only method that seeks away and back.
        /// </summary>
        private BigEndianBinaryReader fltReader;
        private ObjectModel currentObject;
        /// <summary>
        /// Target of the triangles from vertex list records; set by each face record and null when
        /// the face is hidden or no face has been read yet.
        /// </summary>
        private ModelPart currentModelPart;
        /// <summary>
        /// Most recently created node; PushTree makes it the parent, and DOF, matrix and face
        /// records attach their data to it.
        /// </summary>
        private SceneGraphNode currentNode;
        /// <summary>
        /// Top is the parent for newly created nodes; the root sits at the bottom, and each push
        /// record adds one level.
        /// </summary>
        private Stack<SceneGraphNode> attachTo;
        /// <summary>
        /// Holds one switch mask per push level; an empty array means every child at that level is
        /// active.
        /// </summary>
        private Stack<byte[]> maskStack;
        /// <summary>
        /// Number of children created so far at each level; NodeActive uses it as the index of the
        /// child about to be added.
        /// </summary>
        private Stack<int> childCountStack;
        private Stack<bool> isLightStack;
        private Stack<int> lodStack;
        private List<Color> colorPalette;
        /// <summary>
        /// Maps a material index from the file to its material; DetermineFaceMatrial clones entries
        /// before changing them.
        /// </summary>
        private Dictionary<int, Material> materialPalette;
        private Dictionary<int, string> texturePalette;
        /// <summary>
        /// Each distinct switch-in/switch-out pair seen in LOD records; entry i stands for the
        /// temporary LOD number -(i+1).
        /// </summary>
        private List<LodDetails> lodList;
        /// <summary>
        /// Absolute stream position of the vertex palette record; vertex list offsets are added to
        /// it, and it stays -1 until that record is read.
        /// </summary>
        private long vertexPaletteOffset;
        /// <summary>
        /// Raised by 5 for each open subface level and copied into every face material.
        /// </summary>
        private int zbias;
        private int activeLOD;
        private byte[] currentMask;
        /// <summary>
        /// Set by a light point index record and saved by the next PushTree, so vertex lists one
        /// level deeper become attached lights.
        /// </summary>
        private bool lightActive;
        /// <summary>
        /// Running counter used to name attached lights light_00, light_01 and so on, across the
        /// whole file.
        /// </summary>
        private int numAttach;
        private string currentFile;
        /// <summary>
        /// Full paths of the files whose external references led to this reader, compared with
        /// ordinal (case-sensitive) equality.
        /// </summary>
        private HashSet<string> parentFiles = new(StringComparer.Ordinal);

        /// <summary>
        /// Registers the "flt" extension, the "OpenFlight" name and ShortFormat.FLT with the base
        /// reader; ObjectReader gives meaning to the remaining arguments.
        /// </summary>
        internal FltReader() : base(false, new string[] { "flt" }, new string[] { "OpenFlight" }, new ShortFormat[] { ShortFormat.FLT }, new ObjectProcessorType[1], false, TextureLayoutStyle.NotSpecified, false, false)
        {
        }

        /// <summary>
        /// Closes any open stream and drops per-file state; the collections are created again by
        /// InitializePalettes at the start of the next ReadFormat.
        /// </summary>
        internal override void CleanUp()
        {
            if (fltReader != null) { fltReader.Close(); }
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
        /// Accepts a file only if its lower-cased extension is .flt and its first opcode is 1, the
        /// header record. It opens and closes its own stream for this check.
        /// </summary>
        public override bool CanRead(string filename)
        {
            if (Path.GetExtension(filename.ToLower()) == ".flt")
            {
                fltReader = new BigEndianBinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
                UInt16 opcode = fltReader.ReadUInt16();
                fltReader.Close();
                if (opcode == 1)
                {
                    return true;
                }
            }
            return false;
        }

        internal override Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            currentObject = new ObjectModel(ObjectReaderSettings.Default.UpAxisDefaultZ, -999);
            attachTo = new Stack<SceneGraphNode>();
            attachTo.Push(currentObject.RootNode);
            // The full path is needed both to resolve relative external references and to detect
            // circular ones.
            currentFile = Path.GetFullPath(filename);
            InitializePalettes();
            fltReader = new BigEndianBinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            // Each pass consumes one whole record; progress is reported as a fraction from 0 to 1
            // of the bytes read.
            while (fltReader.BaseStream.Position < fltReader.BaseStream.Length)
            {
                ProcessNextOpcode();
                this.RaiseProgressEvent((double)(fltReader.BaseStream.Position / (double)fltReader.BaseStream.Length));
            }
            fltReader.Close();
            // Must run after every record has been read, because faces inside LOD nodes were
            // stored under temporary negative LOD numbers.
            PostProcessLods();
            Scenery scenery = new Scenery();
            scenery.AddItem(currentObject);
            return scenery;
        }

        /// <summary>
        /// When the LOD ranges give at least two distinct distances, every interval between
        /// neighbouring distances becomes its own LOD. Each temporary LOD that covers that interval
        /// is copied into it, and then every temporary LOD is removed. For example, one LOD record
        /// with switch-in 500 and switch-out 0 gives the interval 0–500 and the pixel size from
        /// LodCalculator plus one, and LOD -1 is copied there. With no LOD records, or only one
        /// distinct distance, LOD 0 is moved to 100 instead.
        /// </summary>
        private void PostProcessLods()
        {
            List<LodDetails> overlappingLods = ProcessOverlappingLods();
            LodCalculator lodCalculator = new(currentObject);
            if (overlappingLods.Count > 0)
            {
                foreach (LodDetails lod in overlappingLods)
                {
                    int pixelSize = lodCalculator.GetLod(lod.SwitchIn, lod.SwitchOut) + 1;
                    foreach (int halfLod in lod.Lods)
                    {
                        currentObject.CopyLod(halfLod, pixelSize);
                    }
                }
                // Removes -1 through -n, one for each lodList entry, after all copies have been
                // made.
                for (int index = 0; index < lodList.Count; index++)
                {
                    currentObject.RemoveLod(-(index + 1));
                }
                currentObject.RemoveDuplicateAttachPoints();
            }
            else
            {
                currentObject.MoveLod(0, 100);
            }
        }

        /// <summary>
        /// Builds one entry for each pair of neighbouring sorted distances, using the lower one as
        /// SwitchOut and the higher as SwitchIn. It then lists every temporary LOD whose range
        /// strictly contains the interval's midpoint. For example, LODs [in 100, out 0] (-1) and
        /// [in 400, out 100] (-2) give the distances 0, 100, 400. The interval 0–100 has midpoint
        /// 50 and gets -1, and 100–400 has midpoint 250 and gets -2.
        /// </summary>
        private List<LodDetails> ProcessOverlappingLods()
        {
            List<double> sortedLodRanges = GetSortedLodRanges();
            List<LodDetails> overlappingLods = [];
            for (int index = 1; index < sortedLodRanges.Count; index++)
            {
                LodDetails lodDetails = new();
                lodDetails.SwitchOut = sortedLodRanges[index - 1];
                lodDetails.SwitchIn = sortedLodRanges[index];
                double middle = (lodDetails.SwitchIn + lodDetails.SwitchOut) / 2;
                for (int subIndex = 0; subIndex < lodList.Count; subIndex++)
                {
                    if (lodList[subIndex].SwitchOut < middle && lodList[subIndex].SwitchIn > middle)
                    {
                        lodDetails.Lods.Add(-(subIndex + 1));
                    }
                }
                overlappingLods.Add(lodDetails);
            }
            return overlappingLods;
        }

        /// <summary>
        /// Collects every switch-in and switch-out distance once, using exact double equality, and
        /// sorts them in ascending order.
        /// </summary>
        private List<double> GetSortedLodRanges()
        {
            List<double> lodNumbers = [];
            foreach (LodDetails lod in lodList)
            {
                if (!lodNumbers.Contains(lod.SwitchIn))
                {
                    lodNumbers.Add(lod.SwitchIn);
                }
                if (!lodNumbers.Contains(lod.SwitchOut))
                {
                    lodNumbers.Add(lod.SwitchOut);
                }
            }
            lodNumbers.Sort();
            return lodNumbers;
        }

        private void InitializePalettes()
        {
            colorPalette = [];
            materialPalette = [];
            texturePalette = [];
            vertexPaletteOffset = -1;
            zbias = 0;
            activeLOD = 0;
            numAttach = 0;
            lodList = [];
            childCountStack = new Stack<int>();
            isLightStack = new Stack<bool>();
            lodStack = new Stack<int>();
            // A zero counter at the outermost level lets AddNewNode count top-level nodes before
            // any push record.
            childCountStack.Push(0);
            maskStack = new Stack<byte[]>();
            currentMask = [];
        }

        /// <summary>
        /// The length read here includes the 4-byte opcode and length header, so handlers that take
        /// it subtract 4 or compare against absolute record offsets.
        /// </summary>
        private void ProcessNextOpcode()
        {
            UInt16 opcode = fltReader.ReadUInt16();
            UInt16 length = fltReader.ReadUInt16();
            switch (opcode)
            {
                case 1:
                    ReadHeader(length);
                    break;
                case 5:
                    ReadFaceRecord(length);
                    break;
                case 10:
                    PushTree();
                    break;
                case 11:
                    PopTree();
                    break;
                case 14:
                    ReadDofRecord();
                    break;
                case 19:
                    PushSubface();
                    break;
                case 20:
                    PopSubface();
                    break;
                case 32:
                    ReadColorPalette(length);
                    break;
                case 49:
                    ReadMatrixRecord();
                    break;
                case 63:
                    ReadExternalReferenceRecord(length);
                    break;
                case 64:
                    ReadTexturePaletteRecord();
                    break;
                case 67:
                    ReadVertexPaletteRecord();
                    break;
                case 72:
                    ReadVertexListRecord(length);
                    break;
                case 73:
                    ReadLODRecord(length);
                    break;
                case 96:
                    ReadSwitchRecord();
                    break;
                case 113:
                    ReadMaterialPaletteRecord();
                    break;
                case 130:
                    ReadLightPointIndex();
                    break;
                // These node records are checked against the enclosing switch mask; their bodies
                // are skipped.
                case 2:
                case 4:
                    AddNewNode(NodeActive());
                    SkipOpcodeContent(length);
                    break;
                case 21:
                case 22:
                case 31:
                case 33:
                case 52:
                case 53:
                // Vertex records 68–71 are skipped in sequence here, because ReadVertex later
                // reads them directly through vertex list offsets.
                case 68:
                case 69:
                case 70:
                case 71:
                case 76:
                case 78:
                case 79:
                case 80:
                case 81:
                case 82:
                case 83:
                case 94:
                case 100:
                case 102:
                case 112:
                case 128:
                case 129:
                    SkipOpcodeContent(length);
                    break;
                default:
                    // The header has already been consumed, so Position - 4 is the start of the
                    // unknown record.
                    RaiseLogEvent("Unknown FLT opcode " + opcode.ToString() + " at position " + (this.fltReader.BaseStream.Position - 4).ToString(), EvviRex.Interfaces.Events.EventLogLevel.Information);
                    SkipOpcodeContent(length);
                    break;
            }
        }

        /// <summary>
        /// Tests the mask bit of the child about to be added. Bits are counted from the last byte
        /// of the mask upward, lowest bit first. For example, child 9 of a 4-byte mask uses byte 4
        /// - 1 - 1 = 2 and bit 1 (flag 2). Peek needs at least one PushTree level.
        /// </summary>
        private bool NodeActive()
        {
            byte[] bytes = maskStack.Peek();
            if (bytes.Length == 0)
            {
                return true;
            }
            int childCount = childCountStack.Peek();
            int byteOffset = (bytes.Length - (childCount / 8)) - 1;
            int bitOffset = childCount % 8;
            byte flag = (byte)Math.Pow(2, bitOffset);
            if ((bytes[byteOffset] & flag) == flag)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Consumes a fixed 24-byte body after the header and marks the node level that the next
        /// push opens as holding lights.
        /// </summary>
        private void ReadLightPointIndex()
        {
            lightActive = true;
            fltReader.ReadBytes(24);
        }

        /// <summary>
        /// Reads the active mask number, the number of masks and the number of 32-bit words per
        /// mask, so each mask is count * 4 bytes. Only the active mask is kept; the next PushTree
        /// applies it to the switch's children.
        /// </summary>
        private void ReadSwitchRecord()
        {
            // Positie 4
            fltReader.ReadBytes(12);
            // 16
            int active = fltReader.ReadInt32();
            // 20
            int number = fltReader.ReadInt32();
            // 24
            int count = fltReader.ReadInt32();
            for (int subMask = 0; subMask < number; subMask++)
            {
                // 28
                byte[] mask = fltReader.ReadBytes(count * 4);
                if (active == subMask)
                {
                    currentMask = mask;
                }
            }
            // The switch node itself is always added, whatever the enclosing mask says.
            AddNewNode();
        }

        /// <summary>
        /// The 200-character path is cut at its first null. If the file does not exist as written
        /// but exists relative to the current file's folder, that combined path is used. The
        /// external model is then attached under the node created here.
        /// </summary>
        private void ReadExternalReferenceRecord(int length)
        {
            // Position 4
            string filename = new string(fltReader.ReadChars(200));
            // Position 204
            filename = RemoveAfterFirstNull(filename);
            if (!File.Exists(filename) && File.Exists(Path.Combine(Path.GetDirectoryName(currentFile), filename)))
            {
                filename = Path.Combine(Path.GetDirectoryName(currentFile), filename);
            }
            fltReader.ReadBytes(length - 204);
            AddNewNode();
            if (System.IO.File.Exists(filename))
            {
                RaiseLogEvent("Reading external " + filename, EvviRex.Interfaces.Events.EventLogLevel.Information);
                AddExternalModel(filename);
            }
            else
            {
                RaiseLogEvent("Failed to read external " + filename, EvviRex.Interfaces.Events.EventLogLevel.Information);
            }
        }

        /// <summary>
        /// Copies the ancestor chain and adds this file, then skips any reference whose full path
        /// is already in the chain. For example, when A references B and B references A, the reader
        /// for B has the chain {A} and skips A. Every root node of the nested result becomes a
        /// child of the node that ReadExternalReferenceRecord just created.
        /// </summary>
        private void AddExternalModel(string filename)
        {
            HashSet<string> chain = new(parentFiles, StringComparer.Ordinal);
            if (currentFile != null)
            {
                chain.Add(currentFile);
            }
            if (chain.Contains(Path.GetFullPath(filename)))
            {
                RaiseLogEvent("Skipping circular external reference " + filename, EvviRex.Interfaces.Events.EventLogLevel.Information);
                return;
            }
            FltReader r = new FltReader { parentFiles = chain };
            var item = r.Read(filename);
            foreach (ObjectModel model in item.ObjectModelList)
            {
                currentNode!.AddChild(model.RootNode);
            }
        }

        /// <summary>
        /// Three big-endian doubles in X, Y, Z order.
        /// </summary>
        private Vector3D ReadVector()
        {
            double x, y, z;
            x = fltReader.ReadDouble();
            y = fltReader.ReadDouble();
            z = fltReader.ReadDouble();
            return new Vector3D(x, y, z);
        }

        /// <summary>
        /// Reads the DOF local frame, the min/max/current limits for translation and rotation, and
        /// the scales, and consumes 384 bytes in total. It then builds the node's transform list:
        /// the local frame, scale, rotation, translation and the inverse of the local frame.
        /// Placing the frame transform first and its inverse last expresses the items between them
        /// in the DOF's own axes.
        /// </summary>
        private void ReadDofRecord()
        {
            // Position 4
            string shortId = new string(fltReader.ReadChars(8));
            //position 12
            fltReader.ReadBytes(4);
            //position 16
            Vector3D originNoOffset = ReadVector();
            //position 40
            Vector3D xAxisPointNoOffset = ReadVector();
            //Position 64
            Vector3D yAxisPointNoOffset = ReadVector();
            //Position 88
            double zMin, zMax, zCurrent;
            zMin = fltReader.ReadDouble();
            zMax = fltReader.ReadDouble();
            zCurrent = fltReader.ReadDouble();
            // Position 112
            fltReader.ReadBytes(8);
            // Position 120
            double yMin, yMax, yCurrent;
            yMin = fltReader.ReadDouble();
            yMax = fltReader.ReadDouble();
            yCurrent = fltReader.ReadDouble();
            // Position 144
            fltReader.ReadBytes(8);
            // Position 152
            double xMin, xMax, xCurrent;
            xMin = fltReader.ReadDouble();
            xMax = fltReader.ReadDouble();
            xCurrent = fltReader.ReadDouble();
            // Position 176
            fltReader.ReadBytes(8);
            // Position 184
            double pitchMin, pitchMax, pitchCurrent;
            pitchMin = fltReader.ReadDouble();
            pitchMax = fltReader.ReadDouble();
            pitchCurrent = fltReader.ReadDouble();
            // Position 208
            fltReader.ReadBytes(8);
            // Position 216
            double rollMin, rollMax, rollCurrent;
            rollMin = fltReader.ReadDouble();
            rollMax = fltReader.ReadDouble();
            rollCurrent = fltReader.ReadDouble();
            // Position 240
            fltReader.ReadBytes(8);
            // Position 248
            double yawMin, yawMax, yawCurrent;
            yawMin = fltReader.ReadDouble();
            yawMax = fltReader.ReadDouble();
            yawCurrent = fltReader.ReadDouble();
            // Position 272
            fltReader.ReadBytes(24);
            // Position 296
            double scaleZ = fltReader.ReadDouble();
            // Position 304
            fltReader.ReadBytes(24);
            // Position 328
            double scaleY = fltReader.ReadDouble();
            // Position 336
            fltReader.ReadBytes(24);
            // Position 360
            double scaleX = fltReader.ReadDouble();
            // Position 368
            fltReader.ReadBytes(16);
            // Position 384
            if (ObjectReaderSettings.Default.DebugMode)
            {
                RaiseLogEvent("Reading DOF record " + shortId, EvviRex.Interfaces.Events.EventLogLevel.Information);
                RaiseLogEvent($"x:{xMin}/{xCurrent}/{xMax} y:{yMin}/{yCurrent}/{yMax} z:{zMin}/{zCurrent}/{zMax}", EvviRex.Interfaces.Events.EventLogLevel.Information);
                RaiseLogEvent($"p:{pitchMin}/{pitchCurrent}/{pitchMax} r:{rollMin}/{rollCurrent}/{rollMax} y:{yawMin}/{yawCurrent}/{yawMax}", EvviRex.Interfaces.Events.EventLogLevel.Information);
            }

            // Nieuwe knoop gemaakt
            AddNewNode();

            // The frame axes run from the origin to the two axis points; z is their cross product.
            Vector3D xAxis = (xAxisPointNoOffset - originNoOffset).Normalize();
            Vector3D yAxis = (yAxisPointNoOffset - originNoOffset).Normalize();
            Vector3D zAxis = xAxis.Cross(yAxis);
            Transformation trans1 = new Transformation();
            trans1.SetRotation(new Matrix(xAxis, yAxis, zAxis));
            trans1.SetTranslation(originNoOffset);
            currentNode!.TransformItems.Add(trans1);
            Transformation trans2 = new Transformation();
            trans2.SetScale(scaleX, scaleY, scaleZ);
            currentNode.TransformItems.Add(trans2);
            // With animation enabled and any angle range non-zero, five rotation keys interpolate
            // linearly from min to max. For example, pitch 0..40 gives keys at 0, 25, 50, 75 and
            // 100 with pitch 0, 10, 20, 30, 40. Otherwise the static rotation uses the current
            // angles, passed as roll, pitch, yaw in XYZ extrinsic order.
            if (ObjectReaderSettings.Default.ReadDofAsAnimation && (pitchMin != pitchMax || rollMin != rollMax || yawMin != yawMax))
            {
                Animation ani = new Animation();
                Quaternion rot = Transformation.RotationAnglesToQuaternion(pitchMin, rollMin, yawMin);
                ani.AddKey(new AnimationKeyRotation(0, rot), true);
                rot = Transformation.RotationAnglesToQuaternion(pitchMin * 0.75 + pitchMax * 0.25, rollMin * 0.75 + rollMax * 0.25, yawMin * 0.75 + yawMax * 0.25);
                ani.AddKey(new AnimationKeyRotation(25, rot), true);
                rot = Transformation.RotationAnglesToQuaternion(pitchMin * 0.5 + pitchMax * 0.5, rollMin * 0.5 + rollMax * 0.5, yawMin * 0.5 + yawMax * 0.5);
                ani.AddKey(new AnimationKeyRotation(50, rot), true);
                rot = Transformation.RotationAnglesToQuaternion(pitchMin * 0.25 + pitchMax * 0.75, rollMin * 0.25 + rollMax * 0.75, yawMin * 0.25 + yawMax * 0.75);
                ani.AddKey(new AnimationKeyRotation(75, rot), true);
                rot = Transformation.RotationAnglesToQuaternion(pitchMax, rollMax, yawMax);
                ani.AddKey(new AnimationKeyRotation(100, rot), true);
                currentNode.TransformItems.Add(ani);
            }
            else
            {
                Transformation transRotate = new Transformation();
                transRotate.SetRotation(rollCurrent, pitchCurrent, yawCurrent, AxisRotationOrder.XYZ_Extrinsic);
                currentNode.TransformItems.Add(transRotate);
            }

            // A translation range becomes two keys, min at 0 and max at 100; otherwise the current
            // offsets are applied as a fixed translation.
            if (ObjectReaderSettings.Default.ReadDofAsAnimation && (xMin != xMax || yMin != yMax || zMin != zMax))
            {
                Animation ani = new Animation();
                ani.AddKey(new AnimationKeyTranslation(0, xMin, yMin, zMin), true);
                ani.AddKey(new AnimationKeyTranslation(100, xMax, yMax, zMax), true);
                currentNode.TransformItems.Add(ani);
            }
            else
            {
                Transformation transTrans = new Transformation();
                transTrans.SetTranslation(xCurrent, yCurrent, zCurrent);
                currentNode.TransformItems.Add(transTrans);
            }
            Transformation trans3 = trans1.Inverse();
            currentNode.TransformItems.Add(trans3);
        }

        private void AddNewNode()
        {
            AddNewNode(true);
        }

        /// <summary>
        /// Create's a new node and add is to the scene graph
        /// </summary>
        /// <param name="active">Set false to skip</param>
        private void AddNewNode(bool active)
        {
            currentNode = new SceneGraphNode();
            if (active)
            {
                attachTo.Peek().AddChild(currentNode);
            }
            childCountStack.Push(childCountStack.Pop() + 1);
        }

        /// <summary>
        /// Adds the LOD node first, then reads the switch-in distance at offset 16 and the
        /// switch-out distance at offset 24 and skips the rest of the record. Faces read until the
        /// matching PopTree use the temporary LOD number returned by GetLod.
        /// </summary>
        private void ReadLODRecord(int length)
        {
            AddNewNode();

            // Position 4;
            fltReader.ReadBytes(12);
            // Position 16
            double switchInDistance = fltReader.ReadDouble();
            // Positiion 24
            double switchOutDistance = fltReader.ReadDouble();
            fltReader.ReadBytes(length - 32);
            activeLOD = GetLod(switchInDistance, switchOutDistance);
        }

        /// <summary>
        /// Returns -(index+1) for a pair already in lodList, or appends the pair and returns the
        /// new negative number. For example, the first pair gives -1, a different pair -2, and the
        /// first pair again -1.
        /// </summary>
        private int GetLod(double switchIn, double switchOut)
        {
            foreach (LodDetails details in lodList)
            {
                if (details.SwitchIn == switchIn && details.SwitchOut == switchOut)
                {
                    return -(lodList.IndexOf(details) + 1);
                }
            }
            LodDetails details2 = new();
            details2.SwitchIn = switchIn;
            details2.SwitchOut = switchOut;
            lodList.Add(details2);
            return -(lodList.IndexOf(details2) + 1);
        }

        private void PopSubface()
        {
            zbias -= 5;
        }

        private void PushSubface()
        {
            zbias += 5;
        }

        /// <summary>
        /// The header has already been consumed, so Position - 4 is the record start that vertex
        /// list offsets refer to; the vertex records that follow are skipped by the main loop.
        /// </summary>
        private void ReadVertexPaletteRecord()
        {
            // Position 4
            vertexPaletteOffset = fltReader.BaseStream.Position - 4;
            // And there's more, but it does not need to be processed.
            fltReader.ReadBytes(4);
        }

        /// <summary>
        /// Each 4-byte entry is an offset into the vertex palette, so a 16-byte record holds (16 -
        /// 4) / 4 = 3 vertices. At a light level each vertex becomes a named point light under the
        /// level's parent node. Otherwise the vertices form one polygon, which is triangulated into
        /// the current model part, or dropped when there is none.
        /// </summary>
        private void ReadVertexListRecord(int length)
        {
            Polygon pol = new();
            int vertexCount = (length - 4) / 4;
            for (int vertexIndex = 0; vertexIndex < vertexCount; vertexIndex++)
            {
                Int32 offset = fltReader.ReadInt32();
                Vertex vertex = ReadVertex(offset, out Color col);
                if (isLightStack.Peek())
                {
                    // Switch used to encode attached
                    AttachedLight lightPoint = new(LightType.Point, LightCategory.Strobe)
                    {
                        Name = "light_" + numAttach.ToString("00"),
                        Position = vertex.Coor,
                        Color = col
                    };
                    attachTo.Peek().AddChild(lightPoint);
                    numAttach++;
                }
                else
                {
                    pol.AddVertex(vertex);
                }
            }
            if (!isLightStack.Peek() && currentModelPart != null)
            {
                currentModelPart.AddTriangles(Triangulator.TriangulatePolygon(pol));
            }
        }

        /// <summary>
        /// Saves the stream position, seeks to the vertex palette start plus the offset, reads that
        /// vertex record and returns to the saved position. The colour defaults to white. Opcode 70
        /// leaves it white, and an unknown opcode also returns an empty Vertex.
        /// </summary>
        private Vertex ReadVertex(Int32 p, out Color col)
        {
            long headerPosition = fltReader.BaseStream.Position;
            fltReader.BaseStream.Position = vertexPaletteOffset + p;
            int opcode = fltReader.ReadUInt16();
            UInt16 length = fltReader.ReadUInt16();
            Vertex vertex = new();
            col = new Color(1, 1, 1, 1);
            switch (opcode)
            {
                case 68:
                    vertex = ReadVertexColorRecord(out col);
                    break;
                case 69:
                    vertex = ReadVertexColorNormalRecord(out col);
                    break;
                case 70:
                    vertex = ReadVertexColorNormalUVRecord();
                    break;
                case 71:
                    vertex = ReadVertexColorUVRecord(out col);
                    break;
                // Morphed vertex is not supported
                // Hardware accelerated vertex...
                // Vertex with increased precision
                default:
                    RaiseLogEvent("Unknown FLT opcode " + opcode.ToString() + " at position " + (this.fltReader.BaseStream.Position - 4).ToString(), EvviRex.Interfaces.Events.EventLogLevel.Information);
                    break;
            }
            fltReader.BaseStream.Position = headerPosition;
            return vertex;
        }

        /// <summary>
        /// Reads the draw type at offset 18, texture index at 28, material index at 30, flags at 44
        /// and colour index at 68, then skips to the record end. The part chosen from the node,
        /// material and active LOD receives the vertex lists that follow.
        /// </summary>
        private void ReadFaceRecord(int length)
        {
            // Position 4
            fltReader.ReadBytes(14);
            // Position 18
            int drawType = fltReader.ReadByte();
            // Position 19
            fltReader.ReadBytes(9);
            // Position 28
            int textureIndex = fltReader.ReadInt16();
            // Where the magic happens;
            // Position 30
            int materialIndex = fltReader.ReadInt16();
            // Position 32
            fltReader.ReadBytes(12);
            // Position 44
            int flags = fltReader.ReadInt32();
            // Position 48
            fltReader.ReadBytes(20);
            // Position 68
            int colorIndex = fltReader.ReadInt32();
            // Position 72
            fltReader.ReadBytes(length - 72);
            Material material = DetermineFaceMatrial(drawType, textureIndex, materialIndex, colorIndex);
            if ((flags & hiddenFlag) == hiddenFlag)
            {
                currentModelPart = null;
                return;
            }
            currentModelPart = ObjectModel.GetPart(currentNode!, material, activeLOD);
        }

        /// <summary>
        /// Gets the color associated with the color index.
        /// The result is not complete, this is only the color as specified in the color palette
        /// This data still needs to be adjusted for intensity and material
        /// </summary>
        /// <param name="colorIndex">Index number in the color palette</param>
        /// <returns>Color obect</returns>
        private Color GetColor(int colorIndex)
        {
            Color colour = new(1, 1, 1, 1);
            if ((colorIndex >= 0) && ((colorIndex / 128) < colorPalette.Count))
            {
                colour = colorPalette[colorIndex / 128];
            }
            return colour;
        }

        /// <summary>
        /// The diffuse colour is palette colour × intensity × material diffuse, with white used
        /// when no material index is given. Alpha is multiplied without intensity. For example,
        /// colour index 300 uses entry 2 and intensity (300 % 128) / 127 = 44 / 127 ≈ 0.35. A draw
        /// type of 1 makes the material double-sided.
        /// </summary>
        private Material DetermineFaceMatrial(int drawType, int textureIndex, int materialIndex, int colorIndex)
        {
            Material material = new();
            if ((materialIndex != -1) && materialPalette.ContainsKey(materialIndex))
            {
                // NOTE: This material should be cloned, I shouldn't be changing the material itself...
                material = materialPalette[materialIndex].Clone();
            }
            Color colour = GetColor(colorIndex);

            if (colorIndex >= 0)
            {
                double colorIntensity = (colorIndex % 128) / (double)(128 - 1);
                Color faceColor;
                if (materialIndex != -1)
                {
                    faceColor = material.DiffuseColor;
                }
                else
                {
                    faceColor = new Color(1, 1, 1, 1);
                }
                material.DiffuseColor =
                    new Color(
                        (colorIntensity * (colour.r * faceColor.r)),
                        (colorIntensity * (colour.g * faceColor.g)),
                        (colorIntensity * (colour.b * faceColor.b)),
                        colour.a * faceColor.a);
            }

            if ((textureIndex != -1) && texturePalette.ContainsKey(textureIndex))
            {
                string texture = texturePalette[textureIndex];
                // Forward slashes in the texture path become backslashes.
                texture = texture.Replace('/', '\\');
                material.DiffuseTexture = texture;
            }

            // Enabling z Bias to prevent z-fighting with decalls (runway number) on the same face.
            material.ZBias = zbias;

            if (drawType == 1)
            {
                material.DoubleSided = true;
            }
            return material;
        }

        /// <summary>
        /// Sixteen floats are stored column by column, and the resulting transform is appended to
        /// the current node's existing items.
        /// </summary>
        private void ReadMatrixRecord()
        {
            double[,] m = new double[4,4];
            // Matrix is column based!
            for (int col = 0; col < 4; col++)
            {
                for (int row = 0; row < 4; row++)
                {
                    m[row,col] = fltReader.ReadSingle();
                }
            }
            Transformation trans = new();
            trans.Matrix = new Matrix(m);
            currentNode!.TransformItems.Add(trans);
        }

        /// <summary>
        /// Undoes PushTree. The light flag and LOD fall back to the enclosing level's saved values,
        /// or to false and 0 when no level is left.
        /// </summary>
        private void PopTree()
        {
            attachTo.Pop();
            childCountStack.Pop();
            maskStack.Pop();
            isLightStack.Pop();
            lightActive = isLightStack.Count > 0 && isLightStack.Peek();
            lodStack.Pop();
            activeLOD = lodStack.Count > 0 ? lodStack.Peek() : 0;
        }

        /// <summary>
        /// Makes the current node the parent of following nodes and starts a new child count. It
        /// saves the pending switch mask, light flag and LOD for this level. currentMask is cleared
        /// so a switch's mask applies only to its own children.
        /// </summary>
        private void PushTree()
        {
            attachTo.Push(currentNode!);
            childCountStack.Push(0);
            maskStack.Push(currentMask);
            currentMask = new byte[0];
            isLightStack.Push(lightActive);
            lodStack.Push(activeLOD);
        }

        /// <summary>
        /// Skips 4 bytes, then reads double coordinates, a float normal and float UV, and skips the
        /// 12 bytes after them; no colour is read.
        /// </summary>
        private Vertex ReadVertexColorNormalUVRecord()
        {
            // For the time being the color, and mesh id are not supported
            Vertex vertex = new();
            fltReader.ReadBytes(4);
            vertex.Coor.X = fltReader.ReadDouble();
            vertex.Coor.Y = fltReader.ReadDouble();
            vertex.Coor.Z = fltReader.ReadDouble();
            vertex.Normal.X = fltReader.ReadSingle();
            vertex.Normal.Y = fltReader.ReadSingle();
            vertex.Normal.Z = fltReader.ReadSingle();
            vertex.TexCoor.X = fltReader.ReadSingle();
            vertex.TexCoor.Y = fltReader.ReadSingle();
            fltReader.ReadBytes(12);
            return vertex;
        }

        /// <summary>
        /// After the coordinates it skips 4 bytes and resolves the colour index at offset 32
        /// through the colour palette.
        /// </summary>
        private Vertex ReadVertexColorRecord(out Color col)
        {
            Vertex vertex = new();
            fltReader.ReadBytes(4);
            vertex.Coor = new Vector3D(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            fltReader.ReadBytes(4);
            //; Position 32
            int colorIndex = fltReader.ReadInt32();
            col = GetColor(colorIndex);
            return vertex;
        }

        private Vertex ReadVertexColorNormalRecord(out Color col)
        {
            Vertex vertex = new();
            fltReader.ReadBytes(4);
            vertex.Coor = new Vector3D(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            vertex.Normal = new Vector3D(fltReader.ReadSingle(), fltReader.ReadSingle(), fltReader.ReadSingle(), Vector3D.VectorType.Normal);
            fltReader.ReadBytes(4);
            int colorIndex = fltReader.ReadInt32();
            col = GetColor(colorIndex);
            fltReader.ReadBytes(4);
            return vertex;
        }

        private Vertex ReadVertexColorUVRecord(out Color col)
        {
            Vertex vertex = new();
            fltReader.ReadBytes(4);
            vertex.Coor = new Vector3D(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            vertex.TexCoor = new Vector2D(fltReader.ReadSingle(), fltReader.ReadSingle());
            fltReader.ReadBytes(4);
            int colorIndex = fltReader.ReadInt32();
            col = GetColor(colorIndex);
            return vertex;
        }

        /// <summary>
        /// Reads a 200-character null-padded name, then its index, and skips 8 bytes;
        /// Dictionary.Add throws if the same index appears twice.
        /// </summary>
        private void ReadTexturePaletteRecord()
        {
            string name = new string(fltReader.ReadChars(200));
            name = RemoveAfterFirstNull(name);
            int index = fltReader.ReadInt32();
            fltReader.ReadBytes(8);
            texturePalette.Add(index, name);
        }

        /// <summary>
        /// Fixed-width text fields are padded with nulls, so "abc\0\0" becomes "abc", and a string
        /// with no null is returned unchanged.
        /// </summary>
        static string RemoveAfterFirstNull(string s)
        {
            int nullIndex = s.IndexOf('\0');
            return nullIndex >= 0 ? s.Remove(nullIndex) : s;
        }

        /// <summary>
        /// Reads the material index, then ambient, diffuse, specular and emissive colours as three
        /// floats each, and stores the alpha at offset 76 in the diffuse colour. A repeated index
        /// makes Dictionary.Add throw.
        /// </summary>
        private void ReadMaterialPaletteRecord()
        {
            Material material = new();
            int index = fltReader.ReadInt32();
            //Position 8
            fltReader.ReadBytes(16);
            //Position 24
            material.AmbientColor = ReadColor();
            //Position 36
            material.DiffuseColor = ReadColor();
            //Position 48
            material.SpecularColor = ReadColor();
            //Position 60
            material.EmissiveColor = ReadColor();
            //Position 72
            fltReader.ReadBytes(4);
            //Position 76
            double alpha = fltReader.ReadSingle();
            material.DiffuseColor.a = alpha;
            //Position 80
            fltReader.ReadBytes(4);
            // Position 84
            materialPalette.Add(index, material);
        }

        /// <summary>
        /// Three floats in R, G, B order; the alpha is left to the three-argument Color
        /// constructor.
        /// </summary>
        private Color ReadColor()
        {
            double red = fltReader.ReadSingle();
            double green = fltReader.ReadSingle();
            double blue = fltReader.ReadSingle();
            return new Color(red, green, blue);
            // No need to normalize
        }

        /// <summary>
        /// The length includes the 4-byte header already read, so lengths of 4 or less skip
        /// nothing.
        /// </summary>
        private void SkipOpcodeContent(int length)
        {
            if (length > 4)
            {
                fltReader.ReadBytes(length - 4);
            }
        }

        /// <summary>
        /// Skips 128 reserved bytes, then reads 1024 four-byte entries stored as alpha, blue,
        /// green, red and scales each to 0..1. The fixed part is 4 + 128 + 4096 = 4228 bytes, and
        /// anything longer is skipped.
        /// </summary>
        private void ReadColorPalette(int length)
        {
            fltReader.ReadBytes(128);
            const int maxColour = 1024;
            for (int colourIndex = 0; colourIndex < maxColour; colourIndex++)
            {
                double alpha = fltReader.ReadByte() / 255.0;
                double blue = fltReader.ReadByte() / 255.0;
                double green = fltReader.ReadByte() / 255.0;
                double red = fltReader.ReadByte() / 255.0;
                colorPalette.Add(new Color(red, green, blue, alpha));
            }
            if (length > 4228)
            {
                fltReader.ReadBytes(length - 4228);
            }
        }

        /// <summary>
        /// Adds a node whose transform converts the file's unit byte at offset 62 into metres. The
        /// codes handled are 1 (×1000), 4 (×0.3048), 5 (×0.0254) and 8 (×1852); any other value
        /// leaves the scale unset. The following push record makes this node the parent of the
        /// model.
        /// </summary>
        private void ReadHeader(int length)
        {
            // Position 4
            fltReader.ReadBytes(58);

            // New matrix to modify the content
            AddNewNode();
            Transformation unitModifier = new();
            currentNode!.TransformItems.Add(unitModifier);
            int units = fltReader.ReadByte(); // Position 62
            if(units==1)
            {
                unitModifier.SetScale(1000);
            } else if (units == 4)
            {
                unitModifier.SetScale(0.3048);
            } else if (units == 5)
            {
                unitModifier.SetScale(0.0254);
            } else if (units == 8)
            {
                unitModifier.SetScale(1852);
            }

            fltReader.ReadBytes(length - 63);
        }
    }
}
