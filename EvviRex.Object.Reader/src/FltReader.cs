/*
 * Converts an OpenFlight file, which is a stream of big-endian records, into one ObjectModel that
 * is returned inside a Scenery. ReadFormat loops over the stream, and ProcessNextOpcode reads each
 * record's opcode and length and sends it to a handler. Push and pop records keep several parallel
 * stacks in step: attach parent, child count, switch mask, light flag and LOD. These stacks decide
 * where each new node goes and which LOD and mode later records use. Colour, material, texture and
 * vertex palette records are stored first, then looked up by face and vertex-list records, which
 * build materials and add triangles to model parts. While reading, LODs carry temporary negative
 * ids, and PostProcessLods remaps them to final LOD numbers after the stream ends.
 */
using EvviRex.Geometry;
using EvviRex.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;

namespace EvviRex.Object.Reader
{
    /// <summary>
    /// Registers for the flt extension and the FLT short format. A new instance is created for each
    /// external reference, so every nested file gets its own stacks and palettes.
    /// </summary>
    class FltReader : ObjectReader
    {
        /// <summary>
        /// Bit in a face record's flags word. When it is set, currentModelPart becomes null, so the
        /// vertex lists that follow that face add no triangles.
        /// </summary>
        private const int hiddenFlag = 0x4000000;

        /// <summary>
        /// Between records, the position sits on the next record header. ReadVertex seeks elsewhere
        /// but always restores the position before returning.
        /// </summary>
        private BigEndianBinaryReader fltReader;
        private ObjectModel currentObject;
        /// <summary>
        /// Model part that receives the triangles from vertex lists. It is null before the first
        /// visible face and after a hidden face, and vertex lists are dropped while it is null.
        /// </summary>
        private ModelPart currentModelPart;
        /// <summary>
        /// Node most recently made by AddNewNode. Matrix and DOF transforms go onto it, and
        /// PushTree makes it the parent for the records that follow.
        /// </summary>
        private SceneGraphNode currentNode;
        /// <summary>
        /// The top of this stack receives new nodes and lights. The bottom entry is the model root,
        /// pushed in ReadFormat.
        /// </summary>
        private Stack<SceneGraphNode> attachTo;
        /// <summary>
        /// Holds one switch mask per nesting level. An empty array means no switch applies, so
        /// every child at that level is active.
        /// </summary>
        private Stack<byte[]> maskStack;
        /// <summary>
        /// Counts the nodes created so far at each nesting level. NodeActive uses the count as the
        /// child's bit index in the switch mask.
        /// </summary>
        private Stack<int> childCountStack;
        /// <summary>
        /// For each level, records whether a light point index record came before the push. Vertex
        /// lists under such a level become lights instead of polygons.
        /// </summary>
        private Stack<bool> isLightStack;
        private Stack<int> lodStack;
        private List<Color> colorPalette;
        private Dictionary<int, Material> materialPalette;
        private Dictionary<int, string> texturePalette;
        /// <summary>
        /// Holds the distinct (switch-in, switch-out) pairs. Entry i is referred to as LOD id -(i +
        /// 1) until PostProcessLods remaps it.
        /// </summary>
        private List<LodDetails> lodList;
        /// <summary>
        /// File position of the vertex palette record header. Offsets in vertex lists are relative
        /// to this position. It is -1 until a palette record is read.
        /// </summary>
        private long vertexPaletteOffset;
        /// <summary>
        /// Rises by 5 for each open subface level and is copied into every face material.
        /// </summary>
        private int zbias;
        /// <summary>
        /// Is 0 outside any LOD record, otherwise the negative id from GetLod. Faces use it to
        /// choose their part.
        /// </summary>
        private int activeLOD;
        /// <summary>
        /// Mask chosen by the latest switch record. PushTree moves it onto maskStack, so it governs
        /// the children of that switch node only.
        /// </summary>
        private byte[] currentMask;
        private bool lightActive;
        /// <summary>
        /// Running counter used to name lights light_00, light_01 and so on.
        /// </summary>
        private int numAttach;
        private string modelFolder;

        /// <summary>
        /// Create file reader for the given file
        /// </summary>
        internal FltReader() : base(false, new string[] { "flt" }, new string[] { "OpenFlight" },
                                    new ShortFormat[] { ShortFormat.FLT }, new ObjectProcessorType[1],
                                    false, TextureLayoutStyle.ModelFolder) { }

        /// <summary>
        /// Closes any open stream and drops per-file state. ReadFormat re-creates every collection
        /// through InitializePalettes, so the instance can read another file afterwards.
        /// </summary>
        public override void CleanUp()
        {
            if (fltReader != null)
            {
                fltReader.Close();
            }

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
        /// Checks the extension without regard to case, then reads the first big-endian 16-bit
        /// value. A file is accepted only when that value is the header opcode 1. The stream is
        /// closed again before returning.
        /// </summary>
        public override bool CanRead(string filename)
        {
            if (Path.GetExtension(filename.ToLower()) == ".flt")
            {
                fltReader = new BigEndianBinaryReader(new FileInfo(filename)
                                            .Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

                UInt16 opcode = fltReader.ReadUInt16();
                fltReader.Close();

                return opcode == 1;
            }

            return false;
        }

        /// <summary>
        /// The root must be pushed before the loop so the header record's node attaches to it. The
        /// liveries argument is not used.
        /// </summary>
        override internal Scenery ReadFormat(string filename, List<string> liveries = null)
        {
            currentObject = new ObjectModel(ObjectReaderSettings.Default.UpAxis, -999);
            modelFolder = Path.GetDirectoryName(filename) ?? string.Empty;
            attachTo = new Stack<SceneGraphNode>();
            attachTo.Push(currentObject.RootNode);

            InitializePalettes();

            fltReader = new BigEndianBinaryReader(new FileInfo(filename)
                                        .Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);

            // Each handler must leave the stream at the next record header. If a handler consumes
            // a different byte count than its record holds, every later record is misread.
            while (fltReader.BaseStream.Position < fltReader.BaseStream.Length)
            {
                ProcessNextOpcode();
                // Progress is the fraction of bytes consumed, raised once per record.
                RaiseProgressEvent((double)fltReader.BaseStream.Position / fltReader.BaseStream.Length);
            }
            fltReader.Close();

            PostProcessLods();
            
            Scenery scenery = new Scenery();
            scenery.AddItem(currentObject);

            return scenery;
        }

        /// <summary>
        /// If any LOD bands exist, each band gets a LOD number from LodCalculator, and every
        /// temporary LOD covering that band is copied to that number plus one. Example: records (in
        /// 2000, out 0) and (in 500, out 0) give bands 0–500 holding ids -1 and -2, and 500–2000
        /// holding only -1. When there are no bands, all geometry sits in LOD 0 and moves to 100.
        /// </summary>
        private void PostProcessLods()
        {
            // separate overlapping lods
            var overlappingLods = ProcessOverlappingLods();
            LodCalculator lodCalculator = new LodCalculator(currentObject);

            if (overlappingLods.Count > 0)
            {
                foreach (LodDetails lodDetails in overlappingLods)
                {
                    int result = lodCalculator.GetLOD(lodDetails.SwitchIn, lodDetails.SwitchOut);

                    foreach (int lod in lodDetails.Lods)
                    {
                        currentObject.CopyLod(lod, result + 1);
                    }
                }

                // Removes the temporary ids -1 to -n once their geometry has been copied into the
                // remapped LODs.
                for (int i = 0; i < lodList.Count; i++)
                {
                    currentObject.RemoveLod(-(i + 1));
                }

                currentObject.RemoveDuplicateAttachPoints();
            }
            else // single LOD object
            {
                currentObject.MoveLod(0, 100);
            }
        }

        /// <summary>
        /// Each pair of neighbouring sorted range values forms a band; SwitchOut is the smaller
        /// bound and SwitchIn the larger. A LOD record covers the band when its own out &lt; band
        /// midpoint &lt; its in. Testing the midpoint avoids ties at shared boundaries. Example:
        /// band 500–2000 has midpoint 1250, so a record (in 2000, out 0) covers it and (in 500, out
        /// 0) does not.
        /// </summary>
        private List<LodDetails> ProcessOverlappingLods()
        {
            List<double> sortedLodRanges = GetSortedLodRanges();
            List<LodDetails> allLods = new List<LodDetails>();

            for (int i = 1; i < sortedLodRanges.Count; i++)
            {
                LodDetails lod = new LodDetails();
                lod.SwitchOut = sortedLodRanges[i - 1];
                lod.SwitchIn = sortedLodRanges[i];
                double mid = (lod.SwitchIn + lod.SwitchOut) / 2;

                for (int j = 0; j < lodList.Count; j++)
                {
                    if (lodList[j].SwitchOut < mid && lodList[j].SwitchIn > mid)
                    {
                        lod.Lods.Add(-(j + 1));
                    }
                }

                allLods.Add(lod);
            }

            return allLods;
        }

        /// <summary>
        /// Returns every distinct switch-in and switch-out value in ascending order. Duplicates are
        /// found by exact double equality, so n distinct values give n - 1 bands.
        /// </summary>
        private List<double> GetSortedLodRanges()
        {
            List<double> sortedLodRanges = new List<double>();
            foreach (LodDetails lodInfo in lodList)
            {
                if (!sortedLodRanges.Contains(lodInfo.SwitchIn))
                {
                    sortedLodRanges.Add(lodInfo.SwitchIn);
                }
                if (!sortedLodRanges.Contains(lodInfo.SwitchOut))
                {
                    sortedLodRanges.Add(lodInfo.SwitchOut);
                }
            }
            sortedLodRanges.Sort();
            return sortedLodRanges;
        }

        /// <summary>
        /// Resets all per-file state. The child count stack is seeded with one 0 so nodes at the
        /// top level can be counted before any push.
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

            lodList = new List<LodDetails>();

            childCountStack = new Stack<int>();
            isLightStack = new Stack<bool>();
            lodStack = new Stack<int>();
            childCountStack.Push(0);
            maskStack = new Stack<byte[]>();
            currentMask = new byte[] { };
        }

        /// <summary>
        /// Each record starts with a big-endian uint16 opcode and a uint16 length. The length
        /// counts the 4-byte header as well. Handlers called without the length rely on fixed
        /// record sizes.
        /// </summary>
        private void ProcessNextOpcode()
        {
            int opcode = fltReader.ReadUInt16();
            int length = fltReader.ReadUInt16();

            switch (opcode)
            {
                case 1: ReadHeader(length); break;
                case 5: ReadFaceRecord(length); break;
                case 10: PushTree(); break;
                case 11: PopTree(); break;
                case 14: ReadDofRecord(); break;
                case 19: PushSubface(); break;
                case 20: PopSubface(); break;
                case 32: ReadColorPalette(length); break;
                case 49: ReadMatrixRecord(); break;
                case 63: ReadExternalReferenceRecord(length); break;
                case 64: ReadTexturePaletteRecord(); break;
                case 67: ReadVertexPaletteRecord(); break;
                case 72: ReadVertexListRecord(length); break;
                case 73: ReadLODRecord(length); break;
                case 96: ReadSwitchRecord(); break;
                case 113: ReadMaterialPaletteRecord(); break;
                case 130: ReadLightPointIndex(); break;

                // These records create a node, attached only when the switch mask allows it. The
                // rest of the record body is skipped.
                case 2: case 4:
                    AddNewNode(NodeActive());
                    SkipOpcodeContent(length); break;

                // not supported
                case 21: case 22: case 31: case 33: case 52: case 53: case 68: case 69: case 70: case 71:
                case 76: case 78: case 79: case 80: case 81: case 82: case 83: case 94: case 100: case 102: case 112:
                case 128: case 129:
                    SkipOpcodeContent(length); break;
                default:
                    // Subtracting 4 reports the position of the header that held the unknown
                    // opcode.
                    RaiseLogEvent("Unknown FLT opcode " + opcode + " at position " + (fltReader.BaseStream.Position - 4), EventLogLevel.error);
                    SkipOpcodeContent(length);
                    break;
            }
        }

        /// <summary>
        /// The child index is the number of nodes already created at this level, before AddNewNode
        /// increments it. Mask bytes are counted from the end of the array. Example: a 4-byte mask
        /// and child 9 give maskIndex 4 - 1 - 1 = 2 and bit 1, value 2. An index outside the mask
        /// means the child is inactive.
        /// </summary>
        private bool NodeActive()
        {
            byte[] mask = maskStack.Peek();
            if (mask.Length == 0)
            {
                return true;
            }

            int children = childCountStack.Peek();

            int maskIndex = mask.Length - children / 8 - 1;
            if (maskIndex < 0 || maskIndex >= mask.Length)
            {
                return false;
            }
            int bitIndex = children % 8;
            byte bitValue = (byte)Math.Pow(2, bitIndex);

            if ((mask[maskIndex] & bitValue) == bitValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Marks the next push as a light level, then skips the remaining 24 body bytes.
        /// </summary>
        private void ReadLightPointIndex()
        {
            lightActive = true;
            fltReader.ReadBytes(24);
        }

        /// <summary>
        /// After 12 skipped bytes, the record gives the index of the active mask, the number of
        /// masks and each mask's length in 32-bit words. The bounds check multiplies in long so a
        /// bad count cannot overflow. It throws InvalidDataException when the masks would run past
        /// the end of the file.
        /// </summary>
        private void ReadSwitchRecord()
        {
            fltReader.ReadBytes(12);

            // This local shadows the field. It holds the index of the mask to keep, not mask
            // bytes.
            int currentMask = fltReader.ReadInt32();

            int numMasks = fltReader.ReadInt32();
            int maskLength = fltReader.ReadInt32();
            long remaining = fltReader.BaseStream.Length - fltReader.BaseStream.Position;
            if (numMasks < 0 || maskLength < 0 || (long)numMasks * maskLength * 4 > remaining)
            {
                throw new InvalidDataException("Invalid switch record mask data at position " + fltReader.BaseStream.Position);
            }
            for (int i = 0; i < numMasks; i++)
            {
                byte[] mask = fltReader.ReadBytes(maskLength * 4);
                // Only the active mask is kept. If no mask matches the index, the field keeps its
                // earlier value.
                if (currentMask == i)
                {
                    this.currentMask = mask;
                }
            }

            // The switch node is created after the masks are read, so the following push makes the
            // mask govern this node's children.
            AddNewNode();
        }

        /// <summary>
        /// Reads a 200-character name and cuts it at the first NUL. If the name is not found as
        /// given, it is tried relative to the model's folder. Bytes past the name are skipped by
        /// subtracting the name and the 4-byte header. A node is always added, so a file that
        /// cannot be found leaves an empty node and logs an error.
        /// </summary>
        private void ReadExternalReferenceRecord(int length)
        {
            string filename = new string(fltReader.ReadChars(200));
            filename = RemoveAfterFirstNull(filename);
            if (!File.Exists(filename) && File.Exists(modelFolder + Path.DirectorySeparatorChar + filename))
            {
                filename = modelFolder + Path.DirectorySeparatorChar + filename;
            }
            fltReader.ReadBytes(length - 200 - 4);

            AddNewNode();

            if (File.Exists(filename))
            {
                RaiseLogEvent("Reading external " + filename, EventLogLevel.info);
                AddExternalModel(filename);
            }
            else
            {
                RaiseLogEvent("Failed to read external " + filename, EventLogLevel.error);
            }
        }

        /// <summary>
        /// The nested reader builds its own model, and the root node of each object it returns
        /// becomes a child of the node made for the reference.
        /// </summary>
        private void AddExternalModel(string filename)
        {
            FltReader reader = new FltReader();
            Scenery scenery = reader.Read(filename, null);

            foreach (ObjectModel objModel in scenery.ObjectModelList)
            {
                currentNode.AddChild(objModel.RootNode);
            }
        }

        private Vector3D ReadVector()
        {
            return new Vector3D(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
        }

        /// <summary>
        /// Reads a fixed layout: 8-character name, 4 skipped bytes, then origin and two points as
        /// doubles. Next come min/max/current triples for z, y and x translation and for pitch,
        /// roll and yaw, each followed by 8 padding bytes, then the scale values. Transforms are
        /// added in this order: local frame, scale, rotation, translation, inverse frame. So the
        /// DOF motion sits between the frame and its inverse.
        /// </summary>
        private void ReadDofRecord()
        {
            string name = new string(fltReader.ReadChars(8));
            fltReader.ReadBytes(4);

            Vector3D originalOrigin = ReadVector();
            Vector3D originalX = ReadVector();
            Vector3D originalY = ReadVector();

            double zMin = fltReader.ReadDouble();
            double zMax = fltReader.ReadDouble();
            double zCurrent = fltReader.ReadDouble();
            fltReader.ReadBytes(8);
            double yMin = fltReader.ReadDouble();
            double yMax = fltReader.ReadDouble();
            double yCurrent = fltReader.ReadDouble();
            fltReader.ReadBytes(8);
            double xMin = fltReader.ReadDouble();
            double xMax = fltReader.ReadDouble();
            double xCurrent = fltReader.ReadDouble();
            fltReader.ReadBytes(8);
            double pitchMin = fltReader.ReadDouble();
            double pitchMax = fltReader.ReadDouble();
            double pitchCurrent = fltReader.ReadDouble();
            fltReader.ReadBytes(8);
            double rollMin = fltReader.ReadDouble();
            double rollMax = fltReader.ReadDouble();
            double rollCurrent = fltReader.ReadDouble();
            fltReader.ReadBytes(8);
            double yawMin = fltReader.ReadDouble();
            double yawMax = fltReader.ReadDouble();
            double yawCurrent = fltReader.ReadDouble();
            fltReader.ReadBytes(24);
            double scaleZ = fltReader.ReadDouble();
            fltReader.ReadBytes(24);
            double scaleY = fltReader.ReadDouble();
            fltReader.ReadBytes(24);
            double scaleX = fltReader.ReadDouble();
            fltReader.ReadBytes(16);

            if (ObjectReaderSettings.Default.DebugMode)
            {
                RaiseLogEvent("Reading DOF record " + name, EventLogLevel.info);
                RaiseLogEvent($"x:{xMin}/{xCurrent}/{xMax} y:{yMin}/{yCurrent}/{yMax} z:{zMin}/{zCurrent}/{zMax}", EventLogLevel.info);
                RaiseLogEvent($"p:{pitchMin}/{pitchCurrent}/{pitchMax} r:{rollMin}/{rollCurrent}/{rollMax} y:{yawMin}/{yawCurrent}/{yawMax}", EventLogLevel.info);
            }

            AddNewNode();

            // The x and y axes point from the origin to the two reference points, and z is their
            // cross product, giving the rotation of the local frame.
            Vector3D xAxis = (originalX - originalOrigin).Normalize();
            Vector3D yAxis = (originalY - originalOrigin).Normalize();
            Vector3D zAxis = xAxis.Cross(yAxis);

            Transformation m1 = new Transformation();
            m1.SetRotation(new Matrix(xAxis, yAxis, zAxis));
            m1.SetTranslation(originalOrigin);
            currentNode.TransformItems.Add(m1);

            Transformation s1 = new Transformation();
            s1.SetScale(scaleX, scaleY, scaleZ);
            currentNode.TransformItems.Add(s1);

            // When animation is enabled and any angle range is not empty, five keys at 0, 25, 50,
            // 75 and 100 blend linearly from min to max angles, converted to quaternions. Example:
            // pitch 0–40 gives keyed pitches 0, 10, 20, 30 and 40. Otherwise a fixed rotation uses
            // the current angles.
            if (ObjectReaderSettings.Default.ReadDofAsAnimation)
            {
                if (pitchMin != pitchMax || rollMin != rollMax || yawMin != yawMax)
                {
                    Animation a2 = new Animation();

                    Vector v2 = Transformation.RotationAnglesToQuaternion(pitchMin, rollMin, yawMin);
                    a2.AddKey(new AnimationKey(0.0, v2.Data[0], v2.Data[1], v2.Data[2], v2.Data[3]), true);

                    v2 = Transformation.RotationAnglesToQuaternion(pitchMin * 0.75 + pitchMax * 0.25, rollMin * 0.75 + rollMax * 0.25, yawMin * 0.75 + yawMax * 0.25);
                    a2.AddKey(new AnimationKey(25.0, v2.Data[0], v2.Data[1], v2.Data[2], v2.Data[3]), true);

                    v2 = Transformation.RotationAnglesToQuaternion(pitchMin * 0.5 + pitchMax * 0.5, rollMin * 0.5 + rollMax * 0.5, yawMin * 0.5 + yawMax * 0.5);
                    a2.AddKey(new AnimationKey(50.0, v2.Data[0], v2.Data[1], v2.Data[2], v2.Data[3]), true);

                    v2 = Transformation.RotationAnglesToQuaternion(pitchMin * 0.25 + pitchMax * 0.75, rollMin * 0.25 + rollMax * 0.75, yawMin * 0.25 + yawMax * 0.75);
                    a2.AddKey(new AnimationKey(75.0, v2.Data[0], v2.Data[1], v2.Data[2], v2.Data[3]), true);

                    v2 = Transformation.RotationAnglesToQuaternion(pitchMax, rollMax, yawMax);
                    a2.AddKey(new AnimationKey(100.0, v2.Data[0], v2.Data[1], v2.Data[2], v2.Data[3]), true);

                    currentNode.TransformItems.Add(a2);
                }
                else
                {
                    Transformation r1r = new Transformation();
                    // The current angles are passed as roll, pitch, yaw with ZYX rotation order.
                    r1r.SetRotation(rollCurrent, pitchCurrent, yawCurrent, AxisRotationOrder.ZYX);
                    currentNode.TransformItems.Add(r1r);
                }
            }
            else
            {
                Transformation r1r = new Transformation();
                r1r.SetRotation(rollCurrent, pitchCurrent, yawCurrent, AxisRotationOrder.ZYX);
                currentNode.TransformItems.Add(r1r);
            }

            // A translation animation has only two keys, min at 0 and max at 100. Without a range,
            // or with animation disabled, the current offsets are used.
            if (ObjectReaderSettings.Default.ReadDofAsAnimation)
            {
                if (xMin != xMax || yMin != yMax || zMin != zMax)
                {
                    Animation a1 = new Animation();
                    a1.AddKey(new AnimationKey(0.0, xMin, yMin, zMin), true);
                    a1.AddKey(new AnimationKey(100.0, xMax, yMax, zMax), true);
                    currentNode.TransformItems.Add(a1);
                }
                else
                {
                    Transformation m1t = new Transformation();
                    m1t.SetTranslation(xCurrent, yCurrent, zCurrent);
                    currentNode.TransformItems.Add(m1t);
                }
            }
            else
            {
                Transformation m1t = new Transformation();
                m1t.SetTranslation(xCurrent, yCurrent, zCurrent);
                currentNode.TransformItems.Add(m1t);
            }

            // Adding the inverse of the frame after the motion brings coordinates back out of the
            // DOF's local frame.
            Transformation m2 = m1.Inverse();
            currentNode.TransformItems.Add(m2);
        }

        private void AddNewNode()
        {
            AddNewNode(true);
        }

        /// <summary>
        /// The child count goes up even for inactive nodes, so mask bits stay aligned with record
        /// order. An inactive node is never attached to a parent, so its whole subtree stays out of
        /// the model's tree.
        /// </summary>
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
        /// The node is created before the ranges are read. Switch-in and switch-out are doubles
        /// after 12 skipped bytes. The rest is length - 32, which is the 4-byte header plus the 28
        /// bytes read. The new activeLOD is saved by the next push and restored by the matching
        /// pop.
        /// </summary>
        private void ReadLODRecord(int length)
        {
            AddNewNode();

            fltReader.ReadBytes(12);
            double switchInDist = fltReader.ReadDouble();
            double switchOutDist = fltReader.ReadDouble();
            fltReader.ReadBytes(length - 32);

            activeLOD = GetLod(switchInDist, switchOutDist);
        }

        /// <summary>
        /// Identical ranges share one id, so two records with (500, 0) both map to -1. Negative ids
        /// stay apart from the final LOD numbers until PostProcessLods remaps them.
        /// </summary>
        private int GetLod(double switchIn, double switchOut)
        {
            // if we've already got this LOD
            foreach (LodDetails existingLod in lodList)
            {
                if (existingLod.SwitchIn == switchIn && existingLod.SwitchOut == switchOut)
                {
                    return -(lodList.IndexOf(existingLod) + 1);
                }
            }

            // create new
            LodDetails newLod = new LodDetails();
            newLod.SwitchIn = switchIn;
            newLod.SwitchOut = switchOut;
            lodList.Add(newLod);
            return -(lodList.IndexOf(newLod) + 1);
        }

        private void PopSubface()
        {
            // Each subface level adds a step of 5. Popping a level takes it off again, so faces
            // after the pop return to the outer bias.
            zbias -= 5;
        }

        private void PushSubface()
        {
            zbias += 5;
        }

        private void ReadVertexPaletteRecord()
        {
            // Stores the position of the record header, 4 bytes back, because vertex list offsets
            // are measured from there. The 4 bytes that follow are skipped.
            vertexPaletteOffset = fltReader.BaseStream.Position - 4;
            fltReader.ReadBytes(4);
        }

        private void ReadVertexListRecord(int length)
        {
            Polygon polygon = new Polygon();

            // The body is a list of 32-bit offsets. Example: length 16 holds (16 - 4) / 4 = 3
            // vertices.
            int numVertices = (length - 4) / 4;

            for (int i = 0; i < numVertices; i++)
            {

                int offset = fltReader.ReadInt32();

                Color color;
                Vertex vertex = ReadVertex(offset, out color);

                // Under a light level, each vertex becomes an omnidirectional light at its
                // position with the vertex colour, attached to the current parent and not to the
                // polygon.
                if (isLightStack.Peek())
                {
                    AttachedLight light = new AttachedLight(LightType.Light, LightCategory.Omnidirectional);
                    light.Name = "light_" + numAttach.ToString("00");
                    light.Position = vertex.Coor;
                    light.Color = color;
                    attachTo.Peek().AddChild(light);
                    numAttach++;
                }
                else
                {
                    polygon.AddVertex(vertex);
                }

            }

            // The polygon is triangulated and added to the current part. If a hidden face left no
            // part, the triangles are dropped.
            if (!isLightStack.Peek() && currentModelPart != null)
            {
                currentModelPart.AddTriangles(Triangulator.TriangulatePolygon(polygon));
            }
        }

        /// <summary>
        /// Saves the stream position, reads the vertex record at palette offset + p, then restores
        /// the position so the vertex list can continue. The colour defaults to white. Record 70
        /// never sets the colour, and an unknown opcode returns a default vertex.
        /// </summary>
        private Vertex ReadVertex(int p, out Color col)
        {
            long current = fltReader.BaseStream.Position;

            fltReader.BaseStream.Position = vertexPaletteOffset + p;

            int opCode = fltReader.ReadUInt16();
            fltReader.ReadUInt16(); // length

            Vertex vertex = new Vertex();
            col = new Color(1, 1, 1, 1);

            switch (opCode)
            {
                case 68: vertex = ReadVertexColorRecord(out col); break;
                case 69: vertex = ReadVertexColorNormalRecord(out col); break;
                case 70: vertex = ReadVertexColorNormalUVRecord(); break;
                case 71: vertex = ReadVertexColorUVRecord(out col); break;
                default:
                    RaiseLogEvent("Unknown FLT opcode " + opCode + " at position " + (fltReader.BaseStream.Position - 4), EventLogLevel.error);
                    break;
            }

            fltReader.BaseStream.Position = current;

            return vertex;
        }

        /// <summary>
        /// Reads fixed offsets: draw type, texture index, material index, flags and colour index.
        /// The rest is length - 72, which is the 4-byte header plus the 68 bytes read. The part
        /// chosen here, by node, material and active LOD, receives every vertex list that follows
        /// until the next face record.
        /// </summary>
        private void ReadFaceRecord(int length)
        {
            fltReader.ReadBytes(14);
            int drawType = fltReader.ReadByte();
            fltReader.ReadBytes(9);
            int textureIndex = fltReader.ReadInt16();
            int materialIndex = fltReader.ReadInt16();
            fltReader.ReadBytes(12);
            int flags = fltReader.ReadInt32();
            fltReader.ReadBytes(20);
            int color = fltReader.ReadInt32();
            fltReader.ReadBytes(length - 72);

            Material material = DetermineFaceMatrial(drawType, textureIndex, materialIndex, color);

            if ((flags & hiddenFlag) == hiddenFlag)
            {
                currentModelPart = null;
            }
            else
            {
                currentModelPart = currentObject.GetPart(currentNode, material, activeLOD, false);
            }
        }


        /// <summary>
        /// A colour index holds the palette entry in its upper bits and an intensity in its low 7
        /// bits. Example: 300 gives entry 2 (300 / 128), and DetermineFaceMatrial uses the
        /// remainder 44 as intensity. Negative or out-of-range entries give white.
        /// </summary>
        private Color GetColor(int colorIndex)
        {
            Color colorOut = new Color(1, 1, 1, 1);
            if (colorIndex >= 0 && colorIndex / 128 < colorPalette.Count)
            {
                colorOut = colorPalette[colorIndex / 128];
            }
            return colorOut;
        }

        /// <summary>
        /// Starts from a clone of the palette material, so changes for one face do not alter the
        /// shared palette entry. If the material index is not in the palette, a fresh Material is
        /// used.
        /// </summary>
        private Material DetermineFaceMatrial(int drawType, int textureIndex, int materialIndex, int colorIndex)
        {

            Material newMaterial = new Material();

            if (materialIndex != -1 && materialPalette.ContainsKey(materialIndex))
            {
                newMaterial = materialPalette[materialIndex].Clone();
            }

            Color faceOwnColor = GetColor(colorIndex);
            // OpenFlight spec says intensity has no effect on colors, but it seems that it does :-/
            if (colorIndex >= 0)
            {
                // Intensity is remainder / 127. Example: index 255 gives entry 1 at full
                // intensity, while 128 gives entry 1 at intensity 0, which is black. Alpha is the
                // product of the two alphas, not scaled by intensity.
                double intensity = (colorIndex % 128) / (128d - 1d);

                Color l_modelobjectColor;
                if (materialIndex != -1)
                {
                    l_modelobjectColor = newMaterial.DiffuseColor;
                }
                else
                {
                    l_modelobjectColor = new Color(1.0, 1.0, 1.0, 1.0);
                }
                newMaterial.DiffuseColor = new Color(intensity * (faceOwnColor.r * l_modelobjectColor.r),
                                                     intensity * (faceOwnColor.g * l_modelobjectColor.g),
                                                     intensity * (faceOwnColor.b * l_modelobjectColor.b),
                                                     faceOwnColor.a * l_modelobjectColor.a);
            }

            if (textureIndex != -1 && texturePalette.ContainsKey(textureIndex))
            {
                string tex = texturePalette[textureIndex];
                // Forward slashes in the texture name are turned into backslashes before it is
                // stored on the material.
                tex = tex.Replace('/', '\\');
                newMaterial.DiffuseTexture = tex;
            }

            newMaterial.ZBias = zbias;
            // draw types: 0 - solid, closed (backfaces removed)
            //             1 - solid, unclosed (backfaces shown)
            //             2 - wireframe, closed (draw backfaces)
            //             3 - wireframe, unclosed (draw backfaces)
            //             4 - surround, closed (draw only backfaces)
            //             8 - wireframe, unclosed, unlit (draw wire using only vertex color)
            //             9 - wireframe, closed, unlit (draw wire using only vertex color)

            if (drawType == 1)
            {
                // Only draw type 1 is mapped. The other types listed above leave the material
                // single-sided.
                newMaterial.DoubleSided = true;
            }

            return newMaterial;
        }

        private void ReadMatrixRecord()
        {
            double[,] m = new double[4, 4];

            // The outer loop picks j and the inner loop fills m[i, j]. So each group of four
            // floats in the file fills one column of m.
            for (int j = 0; j < 4; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    m[i, j] = fltReader.ReadSingle();
                }
            }

            Transformation transformation = new Transformation();
            transformation.Matrix = new Matrix(m);
            // The matrix is appended to the most recently created node, which is the record that
            // came before it.
            currentNode.TransformItems.Add(transformation);
        }

        /// <summary>
        /// Must mirror PushTree by popping every stack together. The light flag and active LOD are
        /// restored from the new top, or default to false and 0 at the outermost level. currentMask
        /// is not restored.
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
        /// The last node becomes the parent for nested records. The pending switch mask moves onto
        /// the stack and is cleared, so deeper levels without their own switch treat all children
        /// as active.
        /// </summary>
        private void PushTree()
        {
            attachTo.Push(currentNode);
            childCountStack.Push(0);
            maskStack.Push(currentMask);
            currentMask = new byte[] { };
            isLightStack.Push(lightActive);
            lodStack.Push(activeLOD);
        }

        /// <summary>
        /// Skips 4 bytes, then reads double coordinates, float normal and float UV, and skips 12
        /// trailing bytes. The fields are set in place on the new vertex.
        /// </summary>
        private Vertex ReadVertexColorNormalUVRecord()
        {
            Vertex vertex = new Vertex();
            fltReader.ReadBytes(4);
            vertex.Coor.x = fltReader.ReadDouble();
            vertex.Coor.y = fltReader.ReadDouble();
            vertex.Coor.z = fltReader.ReadDouble();
            vertex.Normal.x = fltReader.ReadSingle();
            vertex.Normal.y = fltReader.ReadSingle();
            vertex.Normal.z = fltReader.ReadSingle();
            vertex.TexCoor.x = fltReader.ReadSingle();
            vertex.TexCoor.y = fltReader.ReadSingle();
            fltReader.ReadBytes(12);
            return vertex;
        }

        /// <summary>
        /// Skips 4 bytes, reads double coordinates, skips 4 more and reads a packed colour index
        /// that is resolved through GetColor.
        /// </summary>
        private Vertex ReadVertexColorRecord(out Color col)
        {
            Vertex vertex = new Vertex();
            fltReader.ReadBytes(4);
            vertex.Coor = new Vector3D(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            fltReader.ReadBytes(4);
            int colorIndex = fltReader.ReadInt32();
            col = GetColor(colorIndex);
            return vertex;
        }

        /// <summary>
        /// Same shape as the colour record, with a float normal after the coordinates and 4
        /// trailing bytes skipped.
        /// </summary>
        private Vertex ReadVertexColorNormalRecord(out Color col)
        {
            Vertex vertex = new Vertex();
            fltReader.ReadBytes(4);
            vertex.Coor = new Vector3D(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            vertex.Normal = new Vector3D(fltReader.ReadSingle(), fltReader.ReadSingle(), fltReader.ReadSingle(), Vector3D.VectorType.Normal);
            fltReader.ReadBytes(4);
            int colorIndex = fltReader.ReadInt32();

            col = GetColor(colorIndex);

            fltReader.ReadBytes(4);

            return vertex;
        }

        /// <summary>
        /// Coordinates are followed by float UV, then 4 skipped bytes and the packed colour index.
        /// </summary>
        private Vertex ReadVertexColorUVRecord(out Color col)
        {
            Vertex vertex = new Vertex();
            fltReader.ReadBytes(4);
            vertex.Coor = new Vector3D(fltReader.ReadDouble(), fltReader.ReadDouble(), fltReader.ReadDouble());
            vertex.TexCoor = new Vector2D(fltReader.ReadSingle(), fltReader.ReadSingle());
            fltReader.ReadBytes(4);
            int colorIndex = fltReader.ReadInt32();

            col = GetColor(colorIndex);

            return vertex;
        }

        /// <summary>
        /// Reads a 200-character name cut at the first NUL, then the index, and skips 8 bytes.
        /// Dictionary.Add throws if a texture index repeats.
        /// </summary>
        private void ReadTexturePaletteRecord()
        {
            string textureName = new string(fltReader.ReadChars(200));
            textureName = RemoveAfterFirstNull(textureName);
            int textureIndex = fltReader.ReadInt32();
            fltReader.ReadBytes(8);

            texturePalette.Add(textureIndex, textureName);
        }

        private string RemoveAfterFirstNull(string s)
        {
            int index = s.IndexOf('\0');
            return s.Remove(index);
        }

        /// <summary>
        /// Reads the index and skips 16 bytes, then reads four RGB colours in ambient, diffuse,
        /// specular, emissive order. After 4 skipped bytes, a float alpha is stored in the diffuse
        /// colour. A repeated index throws.
        /// </summary>
        private void ReadMaterialPaletteRecord()
        {

            Material material = new Material();
            int index = fltReader.ReadInt32();

            fltReader.ReadBytes(16);

            material.AmbientColor = ReadColor();
            material.DiffuseColor = ReadColor();
            material.SpecularColor = ReadColor();
            material.EmissiveColor = ReadColor();

            fltReader.ReadBytes(4);

            double alpha = fltReader.ReadSingle();
            material.DiffuseColor.a = alpha;

            fltReader.ReadBytes(4);

            materialPalette.Add(index, material);
        }

        private Color ReadColor()
        {
            double r = fltReader.ReadSingle();
            double g = fltReader.ReadSingle();
            double b = fltReader.ReadSingle();
            return new Color(r, g, b);
        }

        /// <summary>
        /// The length includes the 4-byte header, so lengths of 4 or less have no body to skip.
        /// </summary>
        private void SkipOpcodeContent(int length)
        {
            if (length > 4)
            {
                fltReader.ReadBytes(length - 4);
            }
        }

        /// <summary>
        /// Skips 128 bytes, then reads 1024 four-byte entries stored as alpha, blue, green, red and
        /// scales each to 0–1. Bytes beyond the fixed 4 + 128 + 4096 are skipped.
        /// </summary>
        private void ReadColorPalette(int length)
        {
            fltReader.ReadBytes(128);

            for (int i = 0; i < 1024; i++)
            {
                double a = fltReader.ReadByte() / 255.0;
                double b = fltReader.ReadByte() / 255.0;
                double g = fltReader.ReadByte() / 255.0;
                double r = fltReader.ReadByte() / 255.0;
                colorPalette.Add(new Color(r, g, b, a));
            }

            if (length > 128 + 4096 + 4)
            {
                fltReader.ReadBytes(length - 128 - 4096 - 4);
            }
        }

        /// <summary>
        /// Skips 58 bytes to reach the units byte. The node made here attaches to the root, and the
        /// next push makes it the parent of the whole hierarchy. Units 1, 4, 5 and 8 set scale
        /// factors 1000, 0.3048, 0.0254 and 1852; any other value leaves the transform at identity.
        /// The rest is length - 63, which is the header plus 59 bytes read.
        /// </summary>
        private void ReadHeader(int length)
        {
            fltReader.ReadBytes(58);

            AddNewNode();

            Transformation t = new Transformation();
            currentNode.TransformItems.Add(t);

            int units = fltReader.ReadByte();
            if (units == 1)
            {
                t.SetScale(1000);
            }
            else if (units == 4)
            {
                t.SetScale(0.3048);
            }
            else if (units == 5)
            {
                t.SetScale(0.0254);
            }
            else if (units == 8)
            {
                t.SetScale(1852);
            }

            fltReader.ReadBytes(length - 63);
        }
    }
}
