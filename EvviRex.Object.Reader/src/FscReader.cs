/*
 * Reads FSC object files and FSP part files into a Scenery holding one ObjectModel. ReadFormat
 * first opens the file to sort it by tag and major version, closes it, then reopens it and walks
 * the binary data strictly in file order. Object files go through a header, material list, texture
 * list and object list; each object sets the active LOD and then reads its parts. Each part
 * registers a scene node with its own and parent names, reads vertices and polygons (triangulated
 * into mesh parts) and animation keys. After every part is read, BuildHierarchy links the nodes by
 * name and UpdateLods moves ratio-based LODs. The reader fields carry the current stream, model,
 * LOD, node, vertex list and pivot between these calls.
 */
#pragma warning disable 612   // disable 'obsoleted methods' warnings

using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvviRex.Object.Reader
{
    /// <summary>
    /// Stateful reader: its fields hold the open stream and the model under construction for a
    /// single file, and CleanUp closes the stream and drops them.
    /// </summary>
    class FscReader : ObjectReader
    {
        /// <summary>
        /// Cast directly from the header integer, so 0 reads as Meter and 1 as Foot; only Foot adds
        /// a scale to the attach root.
        /// </summary>
        private enum FscUnit
        {
            Meter,
            Foot
        }

        /// <summary>
        /// Result of CheckFsdsFileType. Object and Part choose the reading path in ReadFormat,
        /// while Unsupported skips reading and an empty Scenery is returned.
        /// </summary>
        private enum FsdsFileType
        {
            Object,
            Part,
            Unsupported,
        }
        /// <summary>
        /// Opened anew by CanRead, CheckFsdsFileType and ReadFormat, each closing it before
        /// returning, so every pass starts at byte zero.
        /// </summary>
        private BinaryReader _fscReader;
        private ObjectModel _objectModel;
        /// <summary>
        /// Root node of the model, or the node carrying the foot scale; parts without a parent, or
        /// whose parent name matches no part, are attached here.
        /// </summary>
        private SceneGraphNode _attachRoot;
        /// <summary>
        /// Every part node in read order, with its own name and its parent name stored in the two
        /// dictionaries below; BuildHierarchy consumes all three.
        /// </summary>
        private List<SceneGraphNode> _partList;
        private Dictionary<SceneGraphNode, string> _nameDict;
        private Dictionary<SceneGraphNode, string> _parentDict;
        /// <summary>
        /// Set once per object by ReadObject and read by ReadPolygon, so every polygon of an object
        /// lands in that object's LOD.
        /// </summary>
        private int _activeLod;
        /// <summary>
        /// Distinct near/far ratio LOD values only; values taken from a "LOD_" name are not stored
        /// here and are not moved by UpdateLods.
        /// </summary>
        private List<int> _lodValues;
        private SceneGraphNode _localRoot;
        /// <summary>
        /// Vertices of the current part only; polygon vertex indices are resolved against this
        /// list.
        /// </summary>
        private List<Vertex> _vertexList;
        /// <summary>
        /// Pivot position and rotation of the current part. ReadKey uses them to make translation
        /// keys relative and rotation keys absolute.
        /// </summary>
        private Vector3D _axisLocation;
        private Vector3D _axisRotation;

        /// <summary>
        /// Passes the base the two extensions with their descriptions and short formats, paired by
        /// index, and requests the SetAlphaTextures processor; the remaining arguments are base
        /// options.
        /// </summary>
        internal FscReader() :
            base(false, new string[] { "fsc", "fsp" },
            ["FSDS object", "FSDS part"],
            [ShortFormat.FSC, ShortFormat.FSC],
            [ObjectProcessorType.SetAlphaTextures],
            false, TextureLayoutStyle.FS_P3D, false, false)
        { }


        /// <summary>
        /// BinaryReader.ReadString reads a 7-bit encoded length prefix, so for short tags the first
        /// byte equals the tag length. Only a first byte of 5 or 9 is worth reading as a string. An
        /// empty file peeks -1 and returns false.
        /// </summary>
        public override bool CanRead(string filename)
        {
            bool fscFileType = false;
            _fscReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);

            // The file starts with a length-prefixed tag: "FSCAD" (length 5) or "FSCADPART" (length 9).

            int firstByteChar = _fscReader.PeekChar();
            // Example: a file beginning with byte 9 then "FSCADPART" reads that string and
            // matches; a first byte of 9 followed by other text still returns false.
            if (firstByteChar == 5 || firstByteChar == 9)
            {
                string fileTag = _fscReader.ReadString();
                fscFileType = fileTag == "FSCAD" || fileTag == "FSCADPART";
            }

            // Closed before returning so the later opens in ReadFormat start from a fresh stream.
            _fscReader.Close();

            return fscFileType;
        }

        /// <summary>
        /// Closes any open stream and nulls every field, so a later ReadFormat starts with no model
        /// or part state from an earlier file.
        /// </summary>
        internal override void CleanUp()
        {
            if (_fscReader != null)
            {
                _fscReader.Close();
            }
            _fscReader = null;
            _objectModel = null;
            _fscReader = null;
            _attachRoot = null;
            _partList = null;
            _nameDict = null;
            _parentDict = null;
            _localRoot = null;
            _vertexList = null;
            _axisLocation = null;
            _axisRotation = null;
            _lodValues = null;
        }

        /// <summary>
        /// Consumes the two version integers that follow the tag. The stream advances whether or
        /// not the version passes; only a major version below 2 is rejected.
        /// </summary>
        private bool CheckSupportedVersion()
        {
            int formatMajor = _fscReader.ReadInt32();
            _fscReader.ReadInt32();  // formatMinor is not used
            if (formatMajor < 2)
            {
                RaiseLogEvent("FSC files prior to version 2 are not supported", EventLogLevel.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Classifies the file with its own short-lived reader and closes it before returning, so
        /// ReadFormat must reopen the file to read its content.
        /// </summary>
        private FsdsFileType CheckFsdsFileType(string filename)
        {
            _fscReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);

            FsdsFileType type = FsdsFileType.Unsupported;

            // The file starts with a length-prefixed tag: "FSCAD" (length 5) or "FSCADPART" (length 9).

            int firstByteChar = _fscReader.PeekChar();
            if (firstByteChar == 5)
            {
                // The && short-circuits, so the version is read only when the tag matches. A major
                // version below 2 logs an error in CheckSupportedVersion and then this second
                // error.
                if (_fscReader.ReadString() == "FSCAD" && CheckSupportedVersion())
                {
                    type = FsdsFileType.Object;
                }
                else
                {
                    RaiseLogEvent("The FSC file is from a not supported version", EventLogLevel.Error);
                }
            }
            else if (firstByteChar == 9)
            {
                if(_fscReader.ReadString() == "FSCADPART" && CheckSupportedVersion())
                {
                    type = FsdsFileType.Part;
                }
                else
                {
                    RaiseLogEvent("The FSP file is from a not supported version", EventLogLevel.Error);
                }
            }
            else
            {
                RaiseLogEvent("This is an unknown FSC or FSP file", EventLogLevel.Error);
            }

            _fscReader.Close();

            return type;
        }

        /// <summary>
        /// Skips the tag and both version integers that CheckFsdsFileType already validated,
        /// leaving the stream at the first content field.
        /// </summary>
        private void ReadFormatAndVersion()
        {
            _fscReader.ReadString();
            _fscReader.ReadInt32();
            _fscReader.ReadInt32();
        }

        /// <summary>
        /// Because the file is reopened from its start, both branches begin by skipping the tag and
        /// version before reading content.
        /// </summary>
        internal override Scenery ReadFormat(string filename, List<string>? liveries = null)
        {
            var scenery = new Scenery();

            FsdsFileType fsdsFileType = CheckFsdsFileType(filename);
            if (fsdsFileType != FsdsFileType.Unsupported)
            {
                _fscReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);

                switch (fsdsFileType)
                {
                    case FsdsFileType.Object:
                        ReadFscadDoc();
                        break;

                    case FsdsFileType.Part:
                        // Part files carry no unit field, so they are always read in meters and no
                        // scale is added.
                        InitialMemberVariables(FscUnit.Meter);
                        ReadFormatAndVersion();
                        ReadPart();
                        // Repeats the finishing steps ReadObjectList runs for object files: link
                        // parts by name, adjust ratio LODs, then clean up the model.
                        BuildHierarchy();
                        UpdateLods();
                        _objectModel.CleanUp(true);
                        break;
                }

                _fscReader.Close();
                if (_objectModel != null)
                {
                    scenery.AddItem(_objectModel);
                }
            }

            return scenery;
        }

        /// <summary>
        /// Header fields are read in the exact order stored, because the stream is sequential and a
        /// skipped field would misalign everything after it.
        /// </summary>
        private void ReadFscadDoc()
        {
            ReadFormatAndVersion();
            _fscReader.ReadString();  // modelName is not used
            _fscReader.ReadString();  // author is not used
            _fscReader.ReadString();  // credits is not used
            _fscReader.ReadString();  // guidelinesFile is not used
            _fscReader.ReadDouble();                // tracingFieldSpacing is not used
            // Any value other than 1 behaves like Meter, since only Foot is tested in
            // InitialMemberVariables.
            var unit = (FscUnit)_fscReader.ReadInt32();
            _fscReader.ReadString();  // mdlImportPath is not used
            // The global material and texture lists are read only to advance the stream; polygons
            // carry their own material and texture records inline.
            ReadMaterialList();
            ReadTextureList();
            ReadObjectList(unit);
        }

        /// <summary>
        /// Creates a fresh Z-up right-handed model and empty part lists. It must run before any
        /// ReadPart, which adds to these collections.
        /// </summary>
        private void InitialMemberVariables(FscUnit unit)
        {
            _objectModel = new ObjectModel(UpAxis.RightHandedZUp);
            _attachRoot = _objectModel.RootNode;

            _partList = new List<SceneGraphNode>();
            _nameDict = new Dictionary<SceneGraphNode, string>();
            _parentDict = new Dictionary<SceneGraphNode, string>();

            _lodValues = new List<int>();

            if (unit == FscUnit.Foot)
            {
                Transformation unitConvert = new Transformation();
                // Scales by 0.3048 on all axes, the meters in one foot, so a coordinate of 100 ft
                // becomes 30.48 m under this node.
                unitConvert.SetScale(0.3048, 0.3048, 0.3048);
                _attachRoot.TransformItems.Add(unitConvert);
            }
        }

        /// <summary>
        /// Resets state with the header unit, reads every object and its parts, and only then links
        /// parents and moves LODs, so names defined later in the file can still be found.
        /// </summary>
        private void ReadObjectList(FscUnit unit)
        {
            InitialMemberVariables(unit);

            int objectCount = _fscReader.ReadInt32();
            for (int i = 0; i < objectCount; i++)
            {
                ReadObject();
            }
            BuildHierarchy();
            UpdateLods();
            _objectModel.CleanUp(true);
        }

        /// <summary>
        /// Derives a far distance from the model's bounding radius and scales it by each stored
        /// ratio. It runs after every part has been read.
        /// </summary>
        private void UpdateLods()
        {
            double defLodFar = 2.45 * _objectModel.GetBoundingBox().Radius;
            foreach (int lodValue in _lodValues)
            {
                if (lodValue > 10000)
                {
                    // Example: radius 100 gives defLodFar 245; a stored value of 50000 gives 245 *
                    // 50000 / 1000000 = 12.25, truncated to 12, so LOD 50000 moves to 12.
                    int lodFar = (int)(defLodFar * lodValue / 1000000);
                    _objectModel.MoveLod(lodValue, lodFar);
                }
            }
        }

        /// <summary>
        /// For each part in read order, it searches the name dictionary for the first entry whose
        /// name equals the parent name and attaches the part there. With duplicate part names, only
        /// the match found first receives children, and the search makes the cost grow with the
        /// square of the part count.
        /// </summary>
        private void BuildHierarchy()
        {
            foreach (SceneGraphNode node in _partList)
            {
                string parentName = _parentDict[node];
                bool parentFound = false;
                if (parentName != string.Empty)
                {
                    foreach (KeyValuePair<SceneGraphNode, string> kvpair in _nameDict)
                    {
                        if (kvpair.Value == parentName)
                        {
                            kvpair.Key.AddChild(node);
                            parentFound = true;
                            break;
                        }
                    }
                    // A parent name that matches no part leaves the node under the attach root
                    // rather than dropping it.
                    if (!parentFound)
                    {
                        _attachRoot.AddChild(node);
                    }
                }
                else
                {
                    _attachRoot.AddChild(node);
                }
            }
        }

        /// <summary>
        /// Skips the object header, then sets _activeLod before reading the object's parts so all
        /// their polygons use it.
        /// </summary>
        private void ReadObject()
        {
            _fscReader.ReadInt16();  // objectVersion is not used
            _fscReader.ReadString(); // layer is not used
            _fscReader.ReadString(); // groupName is not used
            _fscReader.ReadString();  // pluginFilename is not used
            _fscReader.ReadString();  // itemData is not used
            _fscReader.ReadInt32();  // itemDataSize is not used
            _fscReader.ReadString();  // itemDataTag is not used
            _fscReader.ReadString();  // keeper is not used
            _fscReader.ReadDouble();  // velocity is not used
            _fscReader.ReadInt16();  // dynamicData is not used
            _fscReader.ReadInt32();   // width is not used
            _fscReader.ReadInt32();   // height is not used
            _fscReader.ReadInt32();   // depth is not used
            string lodString = _fscReader.ReadString();
            _fscReader.ReadInt32();  // numVertices
            int lodFar = _fscReader.ReadInt32();
            int lodNear = _fscReader.ReadInt32();
            // A name such as "Body_LOD_100" splits into "Body_" and "100", and the last token
            // becomes LOD 100. The name takes precedence over the stored distances.
            if (lodString.Contains("LOD_"))
            {
                string[] tokens = lodString.Split(new string[] { "LOD_" }, System.StringSplitOptions.RemoveEmptyEntries);
                _activeLod = System.Convert.ToInt32(tokens[tokens.Length - 1]);
            }
            else if (lodFar != 0 && lodNear != 0)
            {
                // LOD value is the near/far ratio scaled by 1,000,000, so near 50 and far 1000
                // gives 50000. The product is computed in 64-bit math; each distinct value is kept
                // once for UpdateLods.
                _activeLod = (int)(1000000L * lodNear / lodFar);
                if (!_lodValues.Contains(_activeLod))
                {
                    _lodValues.Add(_activeLod);
                }
            }
            else
            {
                // Falls back to LOD 100 when there is no "LOD_" name and either distance is zero.
                _activeLod = 100;
            }

            // The parts follow the LOD fields directly and inherit the _activeLod just chosen.
            int objectPartCount = _fscReader.ReadInt32();
            for (int i = 0; i < objectPartCount; i++)
            {
                ReadPart();
            }
        }

        /// <summary>
        /// The comparison ignores case, so "TICK18" also maps to "ambient"; any other part name is
        /// returned unchanged as the animation name.
        /// </summary>
        private static string MapAnimation(string namePart)
        {
            // Mapping animations from fsc-files to framework animations. Show/hide animations -> ambient animation
            if (string.Equals(namePart, "tick18", System.StringComparison.OrdinalIgnoreCase))
            {
                return "ambient";
            }
            return namePart;
        }

        /// <summary>
        /// Reads one part record in stored order: pivot, skipped fields, names and smoothing flag,
        /// then vertices, polygons, seven texture records, presets, animation keys and extra data.
        /// The node is created and registered before the polygons are read because ReadPolygon adds
        /// geometry to _localRoot.
        /// </summary>
        private void ReadPart()
        {
            _fscReader.ReadUInt32();  // flags is not used
            // The pivot is read before the keys because ReadKey subtracts _axisLocation and adds
            // _axisRotation.
            _axisLocation = new Vector3D(
                _fscReader.ReadDouble(),
                _fscReader.ReadDouble(),
                _fscReader.ReadDouble());

            _axisRotation = new Vector3D(
                _fscReader.ReadDouble(),
                _fscReader.ReadDouble(),
                _fscReader.ReadDouble());

            _fscReader.ReadInt32();  // numGuidePointI is not used
            // Each 24-byte block is skipped as raw bytes, the size of three doubles.
            _fscReader.ReadBytes(24); // guidePointA is not used
            _fscReader.ReadBytes(24); // guidePointB is not used
            _fscReader.ReadInt32();  // mountLevel is not used
            _fscReader.ReadInt32();  // referencePoint is not used
            _fscReader.ReadInt32();  // referenceHandle is not used
            _fscReader.ReadInt32();  // referenceLine is not used
            _fscReader.ReadInt32();  // tracingLines is not used
            _fscReader.ReadDouble();  // tracingFieldSpacing is not used
            string partName = _fscReader.ReadString();
            string parentName = _fscReader.ReadString();
            _fscReader.ReadUInt32();  // netDynamicSection is not used
            _fscReader.ReadInt32();  // netAnimationStartTime is not used
            _fscReader.ReadInt32();  // netAnimationEndTime is not used
            _fscReader.ReadInt32();  // mapRiseShelf is not used
            _fscReader.ReadInt32();  // netDynamicData is not used
            _fscReader.ReadInt32();  // netMeshId is not used
            _fscReader.ReadInt32();  // not used
            int smoothingGroup = _fscReader.ReadInt32();
            _fscReader.ReadInt32();  // transFlags is not used
            _fscReader.ReadUInt16();  // mapColor is not used
            _fscReader.ReadInt32();  // refCount is not used
            _fscReader.ReadInt32();  // matNum is not used
            _fscReader.ReadString();  // mappingFile is not used
            _fscReader.ReadInt32();  // numAnimKeys is not used
            _fscReader.ReadInt32();  // presetGroup is not used

            // Each part gets its own node; geometry and transforms go onto it, and BuildHierarchy
            // gives it a parent later.
            _localRoot = new SceneGraphNode();

            Transformation position = new Transformation();

            _partList.Add(_localRoot);
            // Keys are always new nodes, so Add never sees a duplicate key even when part names
            // repeat.
            _nameDict.Add(_localRoot, partName);
            _parentDict.Add(_localRoot, parentName);
            // A new list per part keeps polygon vertex indices local to this part.
            _vertexList = new List<Vertex>();

            int numVertices = _fscReader.ReadInt32();
            for (int i = 0; i < numVertices; i++)
            {
                _vertexList.Add(ReadVertex());
            }

            int numPolys = _fscReader.ReadInt32();
            for (int i = 0; i < numPolys; i++)
            {
                ReadPolygon(smoothingGroup);
            }

            // Seven fixed texture records follow the polygons; they are read only to keep the
            // stream aligned.
            for (int i = 0; i < 7; i++)
            {
                ReadTexture();
            }

            _fscReader.ReadInt32();  // numPresets is not used
            // The preset count is skipped, and ReadPreset reads its own key count from the next
            // integer.
            ReadPreset();

            // Translation and rotation keys go into two separate animations that share the part's
            // mapped name.
            Animation transAnim = new Animation { Name = MapAnimation(partName) };
            Animation rotAnim = new Animation { Name = MapAnimation(partName) };
            int nkeys = _fscReader.ReadInt32();
            for (int i = 0; i < nkeys; i++)
            {
                AnimationKey kt;
                AnimationKey kr;
                ReadKey(out kt, out kr);
                if (kt != null)
                {
                    transAnim.AddKey(kt);
                }

                if (kr != null)
                {
                    rotAnim.AddKey(kr);
                }
            }

            // The pivot translation is always applied. The static rotation is applied only when
            // there are no rotation keys, because each rotation key already includes
            // _axisRotation. Here Y is negated and the order is ZYX intrinsic.
            position.SetTranslation(_axisLocation);
            if (rotAnim.Keys.Count == 0)
            {
                position.SetRotation(_axisRotation.X, -_axisRotation.Y, _axisRotation.Z, AxisRotationOrder.ZYX_Intrinsic);
            }
            _localRoot.TransformItems.Add(position);

            // Transform items are added in this order: pivot position, then translation animation,
            // then rotation animation. An empty animation is never added.
            if (transAnim.Keys.Count > 0)
            {
                transAnim.EnsureZeroTimeKey();
                _localRoot.TransformItems.Add(transAnim);
            }

            if (rotAnim.Keys.Count > 0)
            {
                rotAnim.EnsureZeroTimeKey();
                _localRoot.TransformItems.Add(rotAnim);
            }

            // Extra data follows the animation keys in the record, so it is read last to reach the
            // next part or object.
            ReadExtra();
        }

        /// <summary>
        /// Each entry is a byte length, or 255 followed by a 16-bit length. For example, 20 reads
        /// 20 chars, while 255 followed by 300 reads 300. With the ASCII encoding, each char is one
        /// byte.
        /// </summary>
        private void ReadExtra()
        {
            int numExtra = _fscReader.ReadInt32();
            for (int i = 0; i < numExtra; i++)
            {
                int len = _fscReader.ReadByte();
                if (len == 255)
                {
                    len = _fscReader.ReadUInt16();
                }
                _fscReader.ReadChars(len);  // extraData is not used
            }
        }

        /// <summary>
        /// Reads one length-prefixed XML snippet and turns its Coord and Rot elements into keys at
        /// the frame given by AnimKey. A key whose element is absent stays null, and if an element
        /// repeats, the last one wins.
        /// </summary>
        private void ReadKey(out AnimationKey kt, out AnimationKey kr)
        {
            int len = _fscReader.ReadByte();
            if (len == 255)
            {
                len = _fscReader.ReadUInt16();
            }
            XmlTextReader reader = new XmlTextReader(new StringReader(new string(_fscReader.ReadChars(len))));
            // DTDs are skipped and no resolver is set, so the parser does not fetch external
            // resources named in the key text.
            reader.DtdProcessing = DtdProcessing.Ignore;
            reader.XmlResolver = null;
            kr = null;
            kt = null;
            // Stays 0 if a Coord or Rot element appears before any AnimKey.
            double frame = 0;
            while (reader.Read())
            {
                if (reader.Name == "AnimKey")
                {
                    frame = Converter.ToDouble(reader.GetAttribute("Frame"));
                }
                else if (reader.Name == "Coord")
                {
                    double tx = Converter.ToDouble(reader.GetAttribute("X"));
                    double ty = Converter.ToDouble(reader.GetAttribute("Y"));
                    double tz = Converter.ToDouble(reader.GetAttribute("Z"));
                    // Translation is stored relative to the pivot: pivot (1,2,3) and Coord (1,2,5)
                    // give key (0,0,2).
                    var trans = new Vector3D(tx, ty, tz) - _axisLocation;
                    kt = new AnimationKeyTranslation(frame, trans.X, trans.Y, trans.Z);
                }
                else if (reader.Name == "Rot")
                {
                    double rx = Converter.ToDouble(reader.GetAttribute("X"));
                    double ry = Converter.ToDouble(reader.GetAttribute("Y"));
                    double rz = Converter.ToDouble(reader.GetAttribute("Z"));
                    Transformation q = new Transformation();
                    // The key rotation combines the pivot rotation with the key's rotation, with X
                    // negated overall, in XZY intrinsic order. For example, pivot (0,10,0) with
                    // Rot (0,5,0) gives (0,15,0).
                    q.SetRotation(-_axisRotation.X - rx, _axisRotation.Y + ry, _axisRotation.Z + rz, AxisRotationOrder.XZY_Intrinsic);
                    Quaternion rot = q.GetRotationAsQuaternion();
                    kr = new AnimationKeyRotation(frame, rot);
                }
            }
        }

        /// <summary>
        /// Each preset key uses the same byte-or-255-then-ushort length prefix as ReadExtra; the
        /// data is only skipped.
        /// </summary>
        private void ReadPreset()
        {
            int numPresetKeys = _fscReader.ReadInt32();
            for (int i = 0; i < numPresetKeys; i++)
            {
                int len = _fscReader.ReadByte();
                if (len == 255)
                {
                    len = _fscReader.ReadUInt16();
                }
                _fscReader.ReadChars(len);  // presetKeyData is not used
            }
        }

        /// <summary>
        /// Reports progress as the fraction of the stream consumed, so 500 of 1000 bytes gives 0.5.
        /// It then reads the polygon's inline material, its vertex indices and UVs, and
        /// triangulates the polygon into the current part's mesh.
        /// </summary>
        private void ReadPolygon(int smoothing)
        {
            RaiseProgressEvent(_fscReader.BaseStream.Position / (double)_fscReader.BaseStream.Length);
            Polygon polygon = new Polygon();

            ReadVertex();  // polyRefPoint is not used
            Material material = ReadMaterial();
            _fscReader.ReadInt32();  // polyStat is not used
            _fscReader.ReadDouble();  // polyArea is not used
            _fscReader.ReadInt32();  // nsrc is not used
            _fscReader.ReadInt32();  // src is not used
            _fscReader.ReadInt32();  // nsrcLine is not used
            _fscReader.ReadInt32();  // srcLine is not used
            int numPolySides = _fscReader.ReadInt32();

            List<Vertex> vertices = new List<Vertex>();

            for (int i = 0; i < numPolySides; i++)
            {
                // Vertices are cloned so that writing this polygon's UVs does not change the
                // shared vertex or other polygons using it.
                vertices.Add(_vertexList[_fscReader.ReadInt32()].Clone());
            }

            _fscReader.ReadInt32();  // vnormIndex is not used
            Vector3D vnorm = ReadVector();
            vnorm.Type = Vector3D.VectorType.Normal;
            string texture = ReadTexture();

            _fscReader.ReadInt32();  // nplotMaps is not used
            int numTexCoords = _fscReader.ReadInt32();
            for (int i = 0; i < numTexCoords; i++)
            {
                if (i < numPolySides)
                {
                    // UVs are fixed-point values divided by 16384: 16384 gives 1.0 and 8192 gives
                    // 0.5. Extra UV pairs beyond the side count are read and discarded to keep the
                    // stream aligned.
                    vertices[i].TexCoor.X = _fscReader.ReadInt32() / 16384d;
                    vertices[i].TexCoor.Y = _fscReader.ReadInt32() / 16384d;
                }
                else
                {
                    _fscReader.ReadInt32();
                    _fscReader.ReadInt32();
                }
            }

            _fscReader.ReadInt32();  // texPlotMaps is not used

            // A polygon with no sides still consumes all its data but adds nothing to the model.
            if (numPolySides > 0)
            {
                foreach (Vertex vertex in vertices)
                {
                    polygon.AddVertex(vertex);
                }
                polygon.SetNormal(vnorm);
                // The material comes fresh from ReadMaterial for each polygon, so setting its
                // texture affects only this polygon; a null texture leaves DiffuseTexture unset.
                if (texture != null)
                {
                    material.DiffuseTexture = texture;
                }

                // Fetches the model part for the current node, this material and the active LOD
                // set by ReadObject, then casts it to MeshPart to add triangles.
                ModelPart modelPart = ObjectModel.GetPart(_localRoot, material, _activeLod, NodeRepresentation.External);

                List<Triangle> triangles = new List<Triangle>();
                bool complete;
                foreach (Triangle triangle in Triangulator.TriangulatePolygon(polygon, out complete))
                {
                    triangles.Add(triangle);
                }
                ((MeshPart)modelPart).AddTriangles(triangles);
                // Smoothing group value 1 triggers SmoothShade on the whole mesh part each time a
                // polygon is added to it.
                if (smoothing == 1)
                {
                    ((MeshPart)modelPart).SmoothShade();
                }
                // Triangles are still added when triangulation is incomplete; only a warning is
                // logged.
                if (!complete)
                {
                    RaiseLogEvent("The triangulation failed, some polygons might be missing!", EventLogLevel.Warning);
                }
            }
        }

        /// <summary>
        /// Skips a double and 24 raw bytes, then returns the next three doubles as the vector.
        /// </summary>
        private Vector3D ReadVector()
        {
            _fscReader.ReadDouble();  // vnormTransM is not used
            _fscReader.ReadBytes(24); // vnormTransMatrix is not used
            return new Vector3D(
                _fscReader.ReadDouble(),
                _fscReader.ReadDouble(),
                _fscReader.ReadDouble());
        }

        /// <summary>
        /// Consumes 32 bytes (a state integer, three doubles and an index) and keeps only the
        /// position.
        /// </summary>
        private Vertex ReadVertex()
        {
            _fscReader.ReadInt32();  //int vertexStates
            double x = _fscReader.ReadDouble();
            double y = _fscReader.ReadDouble();
            double z = _fscReader.ReadDouble();
            Vertex vertex = new Vertex(x, y, z);
            _fscReader.ReadInt32();  //int physicalUVNumber is not used
            return vertex;
        }

        /// <summary>
        /// Materials are read only to advance the stream; the returned objects are discarded.
        /// </summary>
        private void ReadMaterialList()
        {
            int numMaterials = _fscReader.ReadInt32();
            for (int i = 0; i < numMaterials; i++)
            {
                ReadMaterial();
            }
        }

        /// <summary>
        /// Each colour is built from one packed 32-bit value, and shininess becomes SpecularPower.
        /// </summary>
        private Material ReadMaterial()
        {
            _fscReader.ReadInt32();  // matFlags is not used
            _fscReader.ReadInt32();  // matRefCount is not used
            _fscReader.ReadString();  // matName is not used
            var ambient = new Color(_fscReader.ReadUInt32());
            var diffuse = new Color(_fscReader.ReadUInt32());
            var specular = new Color(_fscReader.ReadUInt32());
            var emission = new Color(_fscReader.ReadUInt32());
            double shininess = _fscReader.ReadDouble();
            var newMaterial = new Material(ambient, diffuse, specular, emission);
            newMaterial.SpecularPower = shininess;
            return newMaterial;
        }

        /// <summary>
        /// Texture records are read only to advance the stream; their names are discarded.
        /// </summary>
        private void ReadTextureList()
        {
            int numTextures = _fscReader.ReadInt32();
            for (int i = 0; i < numTextures; i++)
            {
                ReadTexture();
            }
        }

        /// <summary>
        /// Returns the texture name, or null when it is empty, so callers can tell that no texture
        /// is set.
        /// </summary>
        private string ReadTexture()
        {
            _fscReader.ReadInt32();  // texWrapMode is not used
            _fscReader.ReadInt32();  // texMinFilter is not used
            _fscReader.ReadInt32();  // texMagFilter is not used
            _fscReader.ReadInt32();  // texEnvironment is not used
            string texName = _fscReader.ReadString();
            _fscReader.ReadInt32();  // texRepeatVert is not used
            _fscReader.ReadInt32();  // texRepeatHorz is not used
            _fscReader.ReadString();  // texMaterial is not used
            _fscReader.ReadInt32();  // texMaterialMask is not used
            _fscReader.ReadInt32();  // texMaterialScale is not used
            _fscReader.ReadInt32();  // texMaterialLighting is not used
            _fscReader.ReadInt32();  // texMaterialIllumination is not used
            _fscReader.ReadInt32();  // texUnMaskedIllumination is not used
            _fscReader.ReadInt32();  // reflectionMode is not used
            _fscReader.ReadSingle();  // reflectionGain is not used
            _fscReader.ReadUInt32();  // uvTemplate is not used
            _fscReader.ReadInt32();  // nDecalMaps is not used
            _fscReader.ReadInt32();  // decalMaps is not used

            if (texName.Length > 0)
            {
                return texName;
            }

            return null;  // no texture
        }
    }
}
