/*
 * Reads FSX/P3D MDL models, which are RIFF files, into an ObjectModel wrapped in a Scenery.
 * ReadFormat or ReadStream hands an outer reader to ReadMdl. ReadMdl copies the RIFF package into
 * memory, walks its tagged sections and dispatches each tag to a Read* method that fills instance
 * fields: vertex and index buffers, textures, materials, per-node maps and animations. LODE parts
 * cut their geometry out of those buffers, so buffer, texture and material sections must come
 * before it. After the loop, PostProcessSceneGraph turns the per-node maps into a node tree, tags
 * are pulled from attach points, and an optional shadow model from SHAM is attached under the
 * root.
 */
using System.Text;
using EvviRex.Geometry;
using EvviRex.Interfaces.Events;
using EvviRex.Interfaces.Interfaces;
using EvviRex.Object.DataModel;
using EvviRex.Object.DataModel.Interfaces;
using EvviRex.Utils;
using EvviRex.Utils.FS;
using static EvviRex.Object.DataModel.Material;

namespace EvviRex.Object.Reader.Mdl_Bgl;

/// <summary>
/// All read state lives in instance fields, so one instance handles one read at a time. ReadMdl
/// rebuilds most of the buffers on each call, and CleanUp closes the readers and drops the state
/// afterwards.
/// </summary>
public class MdlXReader : ObjectReader
{
    /// <summary>
    /// Reader over the in-memory copy of the RIFF package; every section reader reads from it.
    /// CanRead and ValidateStream also use it briefly for the signature check.
    /// </summary>
    private BinaryReader? _binReader;
    /// <summary>
    /// Outer reader over the file or caller stream; ReadMdl reads the RIFF header and the package
    /// bytes from it.
    /// </summary>
    private BinaryReader? _mdlReader;

    /// <summary>
    /// Internal constructor; ReadSham also creates a nested instance of this reader to parse an
    /// embedded shadow model.
    /// </summary>
    internal MdlXReader() : base(true, ["mdl"], ["FSX/P3D MDL object"], [ShortFormat.MDL_X], [], true, TextureLayoutStyle.FS_P3D)
    {
    }

    /// <summary>
    /// Section tags the main loop does not decode itself. Entries whose flag is true are
    /// containers: only DataLength header bytes are consumed, so their child sections are read by
    /// the following loop iterations. The other entries have their whole payload skipped.
    /// </summary>
    private readonly Dictionary<string, RiffSectionInfo> _sectionInfoDict = new()
    {
        { "MDLD", new RiffSectionInfo(true) },
        { "VERB", new RiffSectionInfo(true) },
        { "LODT", new RiffSectionInfo(true) },
        { "ANIB", new RiffSectionInfo(8, true) },
        { "XANL", new RiffSectionInfo(true) },
        { "XANH", new RiffSectionInfo(8, false) },
        { "XANI", new RiffSectionInfo(156, true) },
        { "XANS", new RiffSectionInfo(12, true) },
        { "XANK", new RiffSectionInfo(4, true) }
    };

    /// <summary>
    /// Per-vertex-buffer data, indexed by the buffer number that a LODE part gives as bufIndex.
    /// VERT appends positions, normals and UVs in file order. UVST, VCLR and SKIN pad their lists
    /// with nulls up to their own stored index so that positions line up.
    /// </summary>
    private List<float[]>? _positionBuffer;
    private List<float[]>? _normalBuffer;
    private List<float[]>? _texCoordBuffer;
    private List<float[]>? _texCoord2Buffer;
    private List<float[]>? _weightBuffer;
    private List<float[]>? _colorBuffer;
    private List<int[]>? _boneIndexBuffer;

    /// <summary>
    /// Flat triangle index list with the winding of each triangle reversed; each INDE, IND3 or INDX
    /// section replaces it whole.
    /// </summary>
    private int[]? _indexList;
    /// <summary>
    /// Texture names in TEXT order; material records refer to textures by position in this list.
    /// </summary>
    private List<string>? _textureList;
    /// <summary>
    /// Materials in file order; LODE parts pick them by index, and EMT1 and SCRP patch existing
    /// entries by index.
    /// </summary>
    private List<Material>? _materialList;
    /// <summary>
    /// Model parts built by LODE, in creation order; _partSceneRefList holds, at the same position,
    /// the scene node index each part belongs to.
    /// </summary>
    private List<SceneGraphNode>? _partList;
    /// <summary>
    /// Maps the SKIN-local bone slot to the bone id stored in BMAP.
    /// </summary>
    private Dictionary<int, int>? _boneMapping;
    private List<IKConstraints>? _ikConstraintList;
    private List<IKChain>? _ikChainList;

    private List<int>? _partSceneRefList;

    /// <summary>
    /// Matrices from TRAN, selected per scene node through _transMap.
    /// </summary>
    private List<Transformation>? _transformationList;

    /// <summary>
    /// Animations grouped by the animation index read in each XANS; SGAL maps scene nodes to these
    /// indices.
    /// </summary>
    private Dictionary<int, List<Geometry.Animation>>? _animationList;

    /// <summary>
    /// Per-scene-node lookup tables, all indexed by scene node number. Here -1 means "none", and
    /// _childMap and _peerMap describe the tree shape.
    /// </summary>
    private List<int>? _transMap;
    private List<int>? _animMap;
    private List<int>? _childMap;
    private List<int>? _peerMap;
    private List<int>? _visCondMap;
    private List<int>? _boneMap;
    private List<int>? _jointConstraintMap;

    /// <summary>
    /// Each platform read from PLAT, mapped to the scene node index it belongs to.
    /// </summary>
    private Dictionary<AttachedPlatform, int>? _platformSceneGraphDict;

    private ObjectModel? _objectModel;

    /// <summary>
    /// Name of the XANI animation being read; ReadXans copies it into every animation it creates.
    /// </summary>
    private string? _activeAnimationName;
    private Geometry.Animation? _currentAnimation;
    /// <summary>
    /// Scene node index to attach point name, filled by REFP; REFL must come first because it
    /// creates the dictionary.
    /// </summary>
    private Dictionary<int, string>? _refpSceneDict;
    /// <summary>
    /// Attach point objects from ATTO, keyed by name; PostProcessSceneGraph looks them up by the
    /// names in _refpSceneDict.
    /// </summary>
    private Dictionary<string, AttachedObject>? _attoDict;
    private CrashTree? _crashTree;
    /// <summary>
    /// Visibility condition names in VISL order; SGVL values index this list.
    /// </summary>
    private List<string>? _conditionList;

    /// <summary>
    /// Mouse rectangle names in MREI order; a LODE part's mouseRectIndex indexes this list.
    /// </summary>
    private List<string>? _mouseRectangleList;
    /// <summary>
    /// Random-access copy of the MREC or MRE2 payload; MREI entries are byte offsets into it.
    /// </summary>
    private BinaryReader? _rectReader;

    /// <summary>
    /// Set once any UVST or VCLR section has been read; LODE copies the second UV set or the colors
    /// only when the matching flag is set.
    /// </summary>
    private bool _hasTexCoor2;
    private bool _hasColor;

    /// <summary>
    /// Model parsed from an embedded SHAM section by a nested reader; it is added under the root
    /// node at the end of ReadMdl.
    /// </summary>
    private ObjectModel? _shadowModel;

    [Flags]
    private enum PrimaryMaterialFlags : uint
    {
        None = 0x0,
        IsSpecular = 0x1,
        HasDiffuseTexture = 0x2,
        HasBumpmapTexture = 0x4,
        HasSpecularTexture = 0x8,
        HasDetailTexture = 0x10,
        HasReflectionTexture = 0x20,
        UseGlobalEnvironmentMap = 0x40,
        HasEmissiveTexture = 0x80,
        HasFresnelRampTextureReflection = 0x100,
        HasFresnelRampTextureDiffuse = 0x200,
        HasFresnelRampTextureSpecular = 0x400,
        ApplyOffsetToPrecipitation = 0x800,
        TakeIntoAccountPrecipitation = 0x1000,
        BlendEnvironmentByInverseDiffuseAlpha = 0x2000,
        BlendEnvironmentBySpecularAlpha = 0x4000,
        AssumeVerticalNormal = 0x8000,
        ZWriteAlpha = 0x10000,
        NoZWrite = 0x20000,
        BloomMaterialByCopying = 0x40000,
        BloomMaterialModulatingByAlpha = 0x80000,
        VolumeShadow = 0x100000,
        NoShadow = 0x200000,
        ZTestAlpha = 0x400000,
        EmissiveModeBlend = 0x800000,
        SetFinalAlphaValueAtRenderTime = 0x1000000,
        SkinnedMesh = 0x4000000,
        AllowSpecularBloom = 0x8000000,
        AllowEmissiveBloom = 0x10000000,
        BlendDiffuseByDiffuseAlpha = 0x20000000,
        BlendDiffuseByInverseSpecularAlpha = 0x40000000,
        PrelitVertices = 0x80000000
    }

    [Flags]
    private enum SecondaryMaterialFlags : uint
    {
        None = 0x0,
        BlendConstant = 0x1,
        ForceTextureAddressWrap = 0x2,
        ForceTextureAddressClamp = 0x4,
        DoubleSided = 0x8,
        EmissiveModeAdditiveNightOnlyUserControlled = 0x10,
        EmissiveModeBlendUserControlled = 0x20,
        EmissiveModeMultiplyBlend = 0x40,
        EmissiveModeMultiplyBlendUserControlled = 0x80,
        EmissiveModeAdditive = 0x100,
        EmissiveModeAdditiveUserControlled = 0x200,
        MaskFinalAlphaBlendByDetailBlendMask = 0x400,
        UseEmissiveAlphaAsHeatMap = 0x800,
        DetailBlendModeMultiply = 0x1000,
        DetailBlendModeBlend = 0x2000,
        UseDetailAlphaAsBlendMask = 0x4000,
        MaskDiffuseBlendsByDetailBlendMask = 0x8000
    }

    [Flags]
    private enum PbrMaterialFlags : uint
    {
        None = 0x0,
        AlphaToCoverage = 0x1,
        MetallicHasOcclusion = 0x2,
        AssumeVerticalNormal = 0x4,
        DoubleSided = 0x8,
        PrelitVertices = 0x10,
        MetallicHasReflectance = 0x20,
        NoShadowCast = 0x40,
        ClearCoatContainsNormals = 0x80,
        VertexColorsAlbedoMultiply = 0x200,
        VertexColorsWindWeight = 0x400,
        PrecipitationEffects = 0x800,
        SnowOnVerticalSurfacesOnly = 0x1000,
        Puddles = 0x2000,
        TwoSidedThin = 0x4000,
        CameraFacingNormals = 0x8000,
        HasPixelMovement = 0x10000
    }

    public override bool CanRead(string filename)
    {
        // Checks the file with the cfg check active, so an MDL that CfgReader finds a parent cfg
        // file for is rejected here.
        return CanRead(filename, false);
    }

    public bool CanRead(string filename, bool ignoreCfgCheck)
    {
        // The extension is compared after lowercasing, so "MODEL.MDL" passes as well.
        if(Path.GetExtension(filename.ToLowerInvariant()) != ".mdl")
        {
            return false;
        }
        // The signature is read only when the cfg check is skipped or CfgReader.HasParentCfgFile
        // reports no parent cfg; otherwise the result is false.
        if(ignoreCfgCheck || !CfgReader.HasParentCfgFile(filename, out _))
        {
            _binReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            // Offset 8 skips the four-character "RIFF" tag and the 32-bit package length, landing
            // on the form type.
            _binReader.BaseStream.Position = 8;
            var sig = new string(_binReader.ReadChars(4));
            _binReader.Close();
            // Accepts the three form types that ReadMdl also accepts, so a file passing here is
            // not rejected later by the signature check.
            return sig is "MDLX" or "PV20" or "PV44"; 
        }
        return false;
    }

    public bool ValidateStream(BinaryReader read)
    {
        _binReader = read;
        // The position is saved and restored so the caller can pass the same reader straight to
        // ReadStream, which expects to start at the RIFF tag.
        var pos = _binReader.BaseStream.Position;
        _binReader.BaseStream.Position += 8;
        var sig = new string(_binReader.ReadChars(4));

        _binReader.BaseStream.Position = pos;
        return sig is "MDLX" or "PV20" or "PV44";
    }

    /// <summary>
    /// Closes both readers and the mouse rectangle reader, then drops the buffers and maps so the
    /// next ReadMdl starts from fresh state.
    /// </summary>
    internal override void CleanUp()
    {
        _binReader?.Close();
        _mdlReader?.Close();

        _hasTexCoor2 = false;
        _hasColor = false;

        _binReader = null;
        _mdlReader = null;

        _positionBuffer = null;
        _normalBuffer = null;
        _texCoordBuffer = null;
        _texCoord2Buffer = null;
        _weightBuffer = null;
        _boneIndexBuffer = null;

        _boneMapping = null;

        _ikConstraintList = null;
        _ikChainList = null;
        
        _indexList = null;
        _materialList = null;
        _textureList = null;
        _partList = null;

        _transformationList = null;
        _animationList = null;

        _transMap = null;
        _animMap = null;
        _childMap = null;
        _peerMap = null;
        _boneMap = null;
        _visCondMap = null;

        _objectModel = null;
        _refpSceneDict = null;
        _attoDict = null;
        _crashTree = null;
        _conditionList = null;

        _partSceneRefList = null;

        _platformSceneGraphDict = null;

        _currentAnimation = null;

        _mouseRectangleList = null;

        _shadowModel = null;

        _rectReader?.Close();
        _rectReader = null;
    }

    public ObjectModel? ReadStream(BinaryReader read, uint len)
    {
        // Reads an MDL whose RIFF header starts at the reader's current position; len bounds the
        // section loop in ReadMdl. ReadSham uses this to read the shadow model.
        _mdlReader = read;
        return ReadMdl(len, new List<string>());
    }

    /// <summary>
    /// Returns null when the header or form type is wrong or a section length is out of range;
    /// otherwise the finished model. Closing of the package reader on success is left to the caller
    /// (ReadFormat, CleanUp).
    /// </summary>
    private ObjectModel? ReadMdl(long len, List<string>? liveries)
    {
        _objectModel = new ObjectModel(UpAxis.FS, -999);
        if(liveries != null)
        {
            _objectModel.Liveries.AddRange(liveries);
        }

        // Every call starts with empty buffers; section readers append to them or pad them by
        // index.
        _positionBuffer = new List<float[]>();
        _normalBuffer = new List<float[]>();
        _texCoordBuffer = new List<float[]>();
        _texCoord2Buffer = new List<float[]>();
        _colorBuffer = new List<float[]>();
        _weightBuffer = new List<float[]>();
        _boneIndexBuffer = new List<int[]>();
        _animationList = new Dictionary<int, List<Geometry.Animation>>();
        _partList = new List<SceneGraphNode>();
        _partSceneRefList = new List<int>();
        _platformSceneGraphDict = new Dictionary<AttachedPlatform, int>();
        _conditionList = new List<string>();
        _mouseRectangleList = new List<string>();
        _shadowModel = null;

        // Outer RIFF chunk: four-character tag, then the package length, then that many bytes
        // copied into a MemoryStream for the section readers.
        var header = new string(_mdlReader!.ReadChars(4));
        var packageLength = _mdlReader.ReadInt32();
        _binReader = new BinaryReader(new MemoryStream(_mdlReader.ReadBytes(packageLength)));

        var sig = new string(_binReader.ReadChars(4));
        // Header must be "RIFF" and sig "MDLX", "PV20" or "PV44"
        if (header != "RIFF" || (sig != "MDLX" && sig != "PV20" && sig != "PV44"))
        {
            RaiseLogEvent($"This is not a supported MDL file, file is of type {sig}", EventLogLevel.Error);
            return null;
        }

        // Sections are 4-character tag plus 32-bit length plus payload; the loop also stops early
        // when fewer than 4 bytes remain for a length field.
        while(_binReader.BaseStream.Position < len)
        {   
            // Zero bytes between sections are padding and are skipped one at a time.
            if(_binReader.PeekChar() == 0)
            {
                _binReader.BaseStream.Position++;
                continue;
            }
            header = new string(_binReader.ReadChars(4));

            if (_binReader.BaseStream.Length - _binReader.BaseStream.Position < 4)
            {
                break;
            }
            var length = _binReader.ReadInt32();

            // A negative length, or one that runs past the package, aborts the read; both readers
            // are closed and null is returned.
            if (length < 0 || length > _binReader.BaseStream.Length - _binReader.BaseStream.Position)
            {
                RaiseLogEvent($"Invalid section length for section {header}", EventLogLevel.Error);
                _binReader.Close();
                _mdlReader.Close();
                return null;
            }

            if (ObjectReaderSettings.Default.DebugMode)
            {
                RaiseLogEvent($"Found section {header}", EventLogLevel.Information);
            }
            // Progress is the fraction of the in-memory package consumed so far, for example
            // position 500 of 2000 reports 0.25.
            RaiseProgressEvent((double)_binReader.BaseStream.Position / (double)_binReader.BaseStream.Length);

            switch (header)
            {
                case "MDLG":
                    // Reads all length bytes into the GUID constructor, which needs exactly 16.
                    _objectModel.Guid = new Guid(_binReader.ReadBytes(length));
                    break;
                case "MDLN":
                    // Trailing NUL padding is cut from the model name.
                    _objectModel.Name = new string(_binReader.ReadChars(length)).TrimEnd('\0');
                    break;
                case "RADI":
                    _objectModel.OverrideRadius = _binReader.ReadSingle();
                    break;
                case "BBOX":
                    ReadBbox();
                    break;
                case "CRAS":
                    ReadCras(length);
                    break;
                case "TEXT":
                    // Section lengths are turned into record counts by dividing by the record
                    // size: 64-byte texture names, 120-byte MATE materials, or 124 bytes for MAT3
                    // (extra ZBias float), EMT1 and so on.
                    ReadText(length / 64);
                    break;
                case "MATE":
                    ReadMate(length / 120, false);
                    break;
                case "MAT3":
                    ReadMate(length / 124, true);
                    break;
                case "EMT1":
                    ReadEmt1(length / 124);
                    break;
                case "PBRM":
                    // A PBRM record is 184 bytes: flags and colors, five texture indices, five UV
                    // channels, scales, clear coat, emissive, precipitation, two floats and 40
                    // skipped bytes.
                    ReadPbrm(length / 184);
                    break;
                case "VERT":
                    // Each vertex is 32 bytes: 3 position floats, 3 normal floats and 2 UV floats.
                    ReadVert(length / 32);
                    break;
                case "VCLR":
                    ReadVclr(length);
                    break;
                case "UVST":
                    ReadUvst(length);
                    break;
                case "INDE":
                    // INDE holds 16-bit indices, so a 600-byte section gives 300 indices; IND3 and
                    // INDX hold 32-bit indices and are divided by 4.
                    ReadInde(length / 2);
                    break;
                case "IND3":
                case "INDX":
                    ReadInd3(length / 4);
                    break;
                case "LODE":
                    // The first four bytes of LODE are the LOD value, so only the rest is left for
                    // PART subsections.
                    ReadLode(length - 4);
                    break;
                case "TRAN":
                    ReadTran(length / 64);
                    break;
                case "AMAP":
                    ReadAmap(length / 8);
                    break;
                case "SCEN":
                    // Scene records are four 16-bit values (8 bytes); SGAL, SGVL, SGJC and SGBR
                    // hold one 16-bit value per scene node.
                    ReadScen(length / 8);
                    break;
                case "SGAL":
                    ReadSgal(length / 2);
                    break;
                case "SGVL":
                    ReadSgvl(length / 2);
                    break;
                case "SGJC":
                    ReadSgjc(length / 2);
                    break;
                case "SGBR":
                    ReadSgbr(length / 2);
                    break;
                case "XANH":
                    // XANH is handled here by reading one float, so its _sectionInfoDict entry is
                    // not consulted.
                    _binReader.ReadSingle();
                    break;
                case "XANI":
                    ReadXani(length);
                    break;
                case "REFL":
                    // REFL resets the attach point name map; REFP entries that follow add to it.
                    _refpSceneDict = new Dictionary<int, string>();
                    break;
                case "REFP":
                    ReadRefp();
                    break;
                case "ATTO":
                    ReadAtto(length);
                    break;
                case "PLAT":
                    ReadPlat();
                    break;
                case "SHAM":
                    ReadSham(length);
                    break;
                case "VISL":
                    ReadVisl(length);
                    break;
                case "MREC":
                case "MRE2":
                    ReadMrec(length);
                    break;
                case "MREI":
                    ReadMrei(length, false);
                    break;
                case "MRI2":
                    ReadMrei(length, true);
                    break;
                case "BMAP":
                    ReadBmap(length / 4);
                    break;
                case "SKIN":
                    ReadSkin(length);
                    break;
                case "IKJC":
                    ReadIkjc(length);
                    break;
                case "IKCL":
                    ReadIkcl(length);
                    break;
                case "SCRP":
                    ReadScrp(length);
                    break;
                default:
                    // For a container, only its own header bytes are consumed; its children are
                    // then read as ordinary sections by the loop.
                    if (_sectionInfoDict.ContainsKey(header))
                    {
                        var info = _sectionInfoDict[header];
                        if (!info.HasChild)
                        {
                            _binReader.Read(new byte[length], 0, length);
                            break;
                        }
                        _binReader.Read(new byte[info.DataLength], 0, info.DataLength);
                    }
                    else
                    {
                        // An unknown tag is logged and its whole payload is skipped, so later
                        // sections still line up.
                        RaiseLogEvent("Unsupported RIFF section: " + header, EventLogLevel.Warning);
                        _binReader.Read(new byte[length], 0, length);
                    }
                    break;
            }
            
        }

        // The tree is built only after every section is read, because the per-node maps, parts and
        // animations can appear in any order before this point.
        PostProcessSceneGraph();

        // Tag extraction runs after the scene graph is built.
        CheckAttachPointTags();

        _objectModel.CorrectAttachPointOrientationFs(true);

        _objectModel.OptimizeSceneGraph();

        _objectModel.CalculateBonePoseMatrices();

        if (_shadowModel != null)
        {
            // The shadow model is attached whole under the root, after the main model's
            // optimisation and pose steps.
            _objectModel.RootNode.AddChild(_shadowModel.RootNode);
        }

        return _objectModel;
    }

    private void CheckAttachPointTags()
    {
        // Walks backwards so RemoveAt does not shift the entries that still have to be visited.
        for (int i = _objectModel!.AttachedObjectList.Count-1; i >= 0; i--)
        {
            var name = _objectModel.AttachedObjectList[i].Name;
            if (name == "_MCX_CURCOR_")
            {
                _objectModel.AddTag(ObjectTag.ProjectCorrectionGeometry, "FlatToRound");
                _objectModel.AttachedObjectList.RemoveAt(i);
            }
            else if (name == "_MCX_ATTCOR_")
            {
                _objectModel.AddTag(ObjectTag.ProjectCorrectionAttachedObjects, "FlatToRoundXy");
                _objectModel.AttachedObjectList.RemoveAt(i);
            }
            else if (name.StartsWith("_MCX_Tag_"))
            {
                // The text after "_MCX_Tag_" (9 characters) is split on underscores: the first
                // piece must name an ObjectTag member, otherwise Enum.Parse throws, and the second
                // piece is the tag value. These entries stay in the list.
                var spt = name[9..].Split('_');
                var tag = Enum.Parse<ObjectTag>(spt[0]);
                _objectModel.AddTag(tag, spt[1]);
            }
        }
    }

    private void ReadBbox()
    {
        // The file order is min X, Z, Y and then max X, Z, Y; the second float of each triple
        // becomes the Z component and the third the Y component.
        var minX = _binReader!.ReadSingle();
        var minZ = _binReader.ReadSingle();
        var minY = _binReader.ReadSingle();
        var maxX = _binReader.ReadSingle();
        var maxZ = _binReader.ReadSingle();
        var maxY = _binReader.ReadSingle();
        var bbox = new BoundingBox { Min = new Vector3D(minX, minY, minZ), Max = new Vector3D(maxX, maxY, maxZ) };
        _objectModel!.OverrideBoundingBox = bbox;
    }

    private void ReadSham(int length)
    {
        // SHAM carries a bare MDLD payload; a RIFF/MDLX/MDLD header is written in front of it so a
        // nested MdlXReader can parse it as a full MDL.
        using var str = new MemoryStream(); 
        {
            
            var writer = new BinaryWriter(str);
            writer.Write("RIFF".ToCharArray());
            // The package length is the payload plus 12 bytes for "MDLX", "MDLD" and the MDLD
            // length.
            writer.Write(length + 12);
            writer.Write("MDLX".ToCharArray());
            writer.Write("MDLD".ToCharArray());
            writer.Write(length);
            str.Write(_binReader!.ReadBytes(length), 0, length);
            var r = new BinaryReader(str);
            r.BaseStream.Position = 0;
            var reader = new MdlXReader();
            // The nested reader has its own state, so parsing the shadow model does not touch this
            // reader's buffers.
            _shadowModel = reader.ReadStream(r, Convert.ToUInt32(length));
            _shadowModel!.SetRepresentation(NodeRepresentation.Shadow);
        }
    }

    private void ReadCras(int length)
    {
        if (length > 0)
        {
            _crashTree = new CrashTree();
            // Header layout: two skipped ints, a position vector, a size vector and the node
            // count, 36 bytes in all.
            _binReader!.ReadInt32();
            _binReader.ReadInt32();
            var x = _binReader.ReadSingle();
            var y = _binReader.ReadSingle();
            var z = _binReader.ReadSingle();
            _crashTree.Position = new Vector3D(x, y, z);
            x = _binReader.ReadSingle();
            y = _binReader.ReadSingle();
            z = _binReader.ReadSingle();
            _crashTree.Size = new Vector3D(x, y, z);
            var nodeCount = _binReader.ReadInt32();
            // Each node is 8 ints (32 bytes); the count is checked against the bytes left in the
            // package before any node is read.
            if (nodeCount * 8 * 4 < _binReader.BaseStream.Length - _binReader.BaseStream.Position)
            {
                for (var i = 0; i < nodeCount; i++)
                {
                    _crashTree.AddNode(new[]
                    {
                        _binReader.ReadInt32(), _binReader.ReadInt32(),
                        _binReader.ReadInt32(), _binReader.ReadInt32(),
                        _binReader.ReadInt32(), _binReader.ReadInt32(),
                        _binReader.ReadInt32(), _binReader.ReadInt32()
                    });
                }
            }
            else
            {
                RaiseLogEvent("CRAS section node count doesn't match file length, skipping reading of crashbox", EventLogLevel.Warning);
                // On a bad count the rest of the section is skipped, the section length minus the
                // 36 header bytes already read; geometry is still generated for the empty tree.
                _binReader.ReadBytes(length - 36);
            }
            _crashTree.GenerateGeometry();
        }
    }

    private void ReadPlat()
    {
        // Layout: platform type, scene node index, vertex count, then three floats per vertex.
        var type = _binReader!.ReadInt32();
        var boneIndex = _binReader.ReadInt32();
        var vertCount = _binReader.ReadInt32();
        var poly = new Polygon();
        
        for (var i = 0; i < vertCount; i++)
        {
            poly.AddVertex(new Vertex(_binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle()));
        }
        // the "default" winding order in MSFS is counter-clockwise
        // even though this is odd, this way we get the correct normal signs after triangulation
        // for both clock- and counter clockwise generated triangles
        poly.SetNormal(AutoNormalOptions.manual_noarg, false);

        // Names run "platform00", "platform01" and so on, by the number of platforms already
        // stored.
        var plat = new AttachedPlatform(true)
        {
            Name = "platform" + _platformSceneGraphDict!.Count.ToString("00"),
            PlatformType = (PlatformType) type
        };

        plat.TriangleList.AddRange(Triangulator.TriangulatePolygon(poly));


        // The scene node index decides which node the platform hangs under in
        // PostProcessSceneGraph.
        _platformSceneGraphDict.Add(plat, boneIndex);
    }

    private void ReadAtto(int length)
    {
        // Each ATTO section replaces the dictionary; records are read until the section's end
        // position.
        _attoDict = new Dictionary<string, AttachedObject>();
        var endPos = _binReader!.BaseStream.Position + length;

        while (_binReader.BaseStream.Position < endPos)
        {
            // Per record: 4 skipped bytes, type, the record's data length, a length used to split
            // the name from the rest, 18 skipped bytes, the payload and 4 trailing bytes.
            _binReader.BaseStream.Position += 4;
            var first = _binReader.ReadUInt16();
            var length2 = _binReader.ReadUInt16();
            var mdlNameLength = _binReader.ReadUInt16();
            _binReader.BaseStream.Position += 18;
            if (first == 2)
            {
                var obj = new AttachedLibraryObject();
                // The name takes what is left after mdlNameLength, for example length2 100 and
                // mdlNameLength 60 give a 40-character name.
                var nameLength = length2 - mdlNameLength;
                obj.Guid = new Guid(_binReader.ReadBytes(16));
                obj.Scale = _binReader.ReadSingle();
                var name = new string(_binReader.ReadChars(nameLength)).Trim('\0');
                obj.Name = name;
                // TryAdd keeps the first attach point with a given name; later duplicates are only
                // logged.
                if (!_attoDict.TryAdd(name, obj))
                {
                    RaiseLogEvent("Attachpoint with duplicate name found, this one skipped: " + name, EventLogLevel.Warning);
                }
                
            }
            else if (first == 4)
            {
                var obj = new AttachedEffect();
                var nameLength = length2 - mdlNameLength;
                // The effect id takes the bytes before the name: length2 - nameLength - 24, which
                // is mdlNameLength - 24. With length2 100 and mdlNameLength 60 that is 36 id
                // characters and 40 name characters, 76 bytes in all.
                var idLength = length2 - nameLength - 24;
                var effectId = new string(_binReader.ReadChars(idLength)).Trim('\0');
                var name = new string(_binReader.ReadChars(nameLength)).Trim('\0');
                // NUL separates the effect name from its parameters, for example "A\0B" gives name
                // "A" and parameters "B"; with no second piece the parameters are "0".
                var idSegments = effectId.Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
                if (idSegments.Length > 0)
                {
                    obj.EffectName = idSegments[0];
                }
                obj.EffectParameters = idSegments.Length > 1 ? idSegments[1] : "0";
                obj.Name = name;
                if (!_attoDict.TryAdd(name, obj))
                {
                    RaiseLogEvent("Attachpoint with duplicate name found, this one skipped: " + name, EventLogLevel.Warning);
                }
                
            }
            else
            {
                // Other record types are skipped by the same payload size the effect branch
                // consumes, length2 minus 24.
                _binReader.BaseStream.Position += length2 - 24;
            }

            _binReader.BaseStream.Position += 4;
        }
    }

    private void ReadBmap(int length)
    {
        // One leading int is skipped, and the remaining length-1 ints are stored as slot-to-id
        // pairs; a 20-byte section gives slots 0 to 3.
        _binReader!.ReadInt32();
        _boneMapping = new Dictionary<int, int>();
        for (int i = 0; i < length - 1; i++)
        {
            var id = _binReader.ReadInt32();
            _boneMapping.Add(i, id);
        }
    }

    private void ReadSkin(int length)
    {
        // Layout: target vertex buffer index, then 8 bytes per vertex (four bone slot bytes, then
        // four weight bytes).
        var idx = _binReader!.ReadInt32();
        var count = (length - 4) / 8;
        var weightList = new float[count * 4];
        var indexList = new int[count * 4];

        for (var i = 0; i < count; i++)
        {
            var boneIndex = _binReader.ReadBytes(4);
            var boneWeight = _binReader.ReadBytes(4);
            for (var j = 0; j < 4; j++)
            {
                if (boneWeight[j] > 0)
                {
                    // Weights are bytes scaled to 0..1, for example 255 gives 1.0 and 51 gives
                    // 0.2; a zero weight leaves both the weight and bone entry at 0.
                    weightList[i * 4 + j] = (float)(Convert.ToSingle(boneWeight[j]) / 255.0);
                    // Bone slots are translated through the BMAP table, so BMAP must be read
                    // before SKIN.
                    indexList[i * 4 + j] = _boneMapping![boneIndex[j]];
                }
            }
        }

        // Both lists are padded with nulls up to idx, so the weights land at the same list
        // position as the VERT buffer they belong to.
        while(_weightBuffer!.Count < idx)
        {
            _weightBuffer.Add(null!);
            _boneIndexBuffer!.Add(null!);
        }

        _weightBuffer.Add(weightList);
        _boneIndexBuffer!.Add(indexList);
    }

    private void ReadRefp()
    {
        // Layout: scene node index, name length, name; REFL must precede it, and Dictionary.Add
        // throws if the same node index appears twice.
        var index = _binReader!.ReadInt32();
        var length = _binReader.ReadInt32();
        var refpname = new string(_binReader.ReadChars(length)).Trim('\0');
        _refpSceneDict!.Add(index, refpname);
    }

    internal override Scenery ReadFormat(string? filename, List<string>? liveries = null)
    {
        // The file is opened with FileShare.ReadWrite so other processes may keep it open; the
        // file length bounds the section loop.
        _mdlReader = new BinaryReader(new FileInfo(filename!).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
        var radTree = ReadMdl(_mdlReader.BaseStream.Length, liveries);
        _binReader!.Close();
        _mdlReader.Close();
        var scenery = new Scenery();
        // A failed read still returns a Scenery, only without items.
        if (radTree != null)
        {
            scenery.AddItem(radTree);
        }
        return scenery;
    }

    private void ReadLode(int length)
    {
        // remain counts down by each PART's length plus its 8-byte header until the section's
        // bytes are used up.
        var remain = length;
        var nextLod =  _binReader!.ReadInt32();
        while (remain > 0)
        {
            var sigPart = new string(_binReader.ReadChars(4));
            if (sigPart == "PART")
            {
                var partLength = _binReader.ReadInt32();
                remain -= partLength + 8;
                _binReader.ReadInt32();
                // The PART body holds nine ints: one skipped, scene node index, material, vertex
                // buffer, vertex offset and count, index offset and count, and mouse rectangle
                // index.
                var refIndex = _binReader.ReadInt32();
                var matIndex = _binReader.ReadInt32();
                var bufIndex = _binReader.ReadInt32();
                var vertOff = _binReader.ReadInt32();
                var vertCount = _binReader.ReadInt32();
                var indexOff = _binReader.ReadInt32();
                var indexCount = _binReader.ReadInt32();
                var mouseRectIndex = _binReader.ReadInt32();
                // Every slice must lie within its buffer before Buffer.BlockCopy is used; one bad
                // part stops this LODE section, leaving any further parts in it unread.
                if (bufIndex < 0 || bufIndex >= _positionBuffer!.Count || bufIndex >= _normalBuffer!.Count || bufIndex >= _texCoordBuffer!.Count
                    || !CoversRange(_indexList, indexOff, indexCount, 1)
                    || !CoversRange(_positionBuffer[bufIndex], vertOff, vertCount, 3)
                    || !CoversRange(_normalBuffer[bufIndex], vertOff, vertCount, 3)
                    || !CoversRange(_texCoordBuffer[bufIndex], vertOff, vertCount, 2))
                {
                    RaiseLogEvent("Invalid geometry range for part in LODE section", EventLogLevel.Error);
                    return;
                }
                var node = new ModelPart();
                _partList!.Add(node);
                _partSceneRefList!.Add(refIndex);
                node.Lod = nextLod;
                // An out-of-range material index keeps the part's default material and only logs a
                // warning.
                if (matIndex < _materialList!.Count)
                {
                    node.Material = _materialList[matIndex];
                }
                else
                {
                    RaiseLogEvent($"Invalid material index for part, default material will be set", EventLogLevel.Warning);
                }

                // A part gets a mouse rectangle only when MREI has already produced that many
                // names.
                if (mouseRectIndex > -1 && _mouseRectangleList!.Count > mouseRectIndex)
                {
                    node.MouseRectangle = _mouseRectangleList[mouseRectIndex];
                }

                var indexData = new uint[indexCount];
                var positionData = new float[vertCount * 3];
                var normalData = new float[vertCount * 3];
                var uvData = new float[vertCount * 2];
                float[]? weightList = null;
                int[]? indexList = null;
                float[]? texCoord2List = null;
                float[]? colorList = null;

                // Offsets are in elements, and BlockCopy works in bytes, hence the factor 4:
                // vertOff 10 with vertCount 4 copies position floats 30 to 41, bytes 120 to 167.
                Buffer.BlockCopy(_indexList!, indexOff * 4, indexData, 0, indexCount * 4);
                Buffer.BlockCopy(_positionBuffer![bufIndex], vertOff * 3 * 4, positionData, 0, vertCount * 3 * 4);
                Buffer.BlockCopy(_normalBuffer![bufIndex], vertOff * 3 * 4, normalData, 0, vertCount * 3 * 4);
                Buffer.BlockCopy(_texCoordBuffer![bufIndex], vertOff * 2 * 4, uvData, 0, vertCount * 2 * 4);

                // Optional channels are copied only when the buffer for this bufIndex exists and
                // covers the range; null padding from UVST, VCLR or SKIN fails CoversRange, so
                // those parts get null.
                if (_hasTexCoor2 && _texCoord2Buffer!.Count > bufIndex && CoversRange(_texCoord2Buffer[bufIndex], vertOff, vertCount, 2))
                {
                    texCoord2List = new float[vertCount * 2];
                    Buffer.BlockCopy(_texCoord2Buffer[bufIndex], vertOff * 2 * 4, texCoord2List, 0, vertCount * 2 * 4);
                }
                if (_hasColor && _colorBuffer!.Count > bufIndex && CoversRange(_colorBuffer[bufIndex], vertOff, vertCount, 4))
                {
                    colorList = new float[vertCount * 4];
                    Buffer.BlockCopy(_colorBuffer[bufIndex], vertOff * 4 * 4, colorList, 0, vertCount * 4 * 4);
                }
                // Weights and bone indices are only used as a pair; if either slice is missing,
                // the part is unskinned.
                if (_weightBuffer!.Count > bufIndex && CoversRange(_weightBuffer[bufIndex], vertOff, vertCount, 4)
                    && _boneIndexBuffer!.Count > bufIndex && CoversRange(_boneIndexBuffer[bufIndex], vertOff, vertCount, 4))
                {
                    weightList = new float[vertCount * 4];
                    indexList = new int[vertCount * 4];
                    Buffer.BlockCopy(_weightBuffer[bufIndex], vertOff * 4 * 4, weightList, 0, vertCount * 4 * 4);
                    Buffer.BlockCopy(_boneIndexBuffer![bufIndex], vertOff * 4 * 4, indexList, 0, vertCount * 4 * 4);

                }

                // Slices are copied rather than shared, so several parts can read the same vertex
                // buffer.
                node.SetGeometry(indexData, positionData, normalData, uvData, weightList, indexList, texCoord2List, colorList);
                node.OptimizeVertices();
            }
            else
            {
                RaiseLogEvent("Unexpected section " + sigPart + " instead LODE", EventLogLevel.Error);
                return;
            }
        }
    }

    private static bool CoversRange(Array? buffer, int offset, int count, int stride)
    {
        // Checks that offset..offset+count elements of the given stride fit in the array, in long
        // arithmetic so large values cannot wrap; offset 10, count 4, stride 3 needs at least 42
        // elements.
        return buffer != null && offset >= 0 && count >= 0 && ((long)offset + count) * stride <= buffer.Length;
    }

    private void ReadXank(int length)
    {
        
        // A leading type byte of 4 selects a rotation key of five floats (21 bytes with the type
        // byte); any other value selects a translation key of four floats (17 bytes).
        if (_binReader!.ReadByte() == 4) // Rotation
        {
            var key = new AnimationKeyRotation(
                _binReader.ReadSingle(),
                _binReader.ReadSingle(),
                _binReader.ReadSingle(),
                _binReader.ReadSingle(),
                _binReader.ReadSingle());
            _currentAnimation!.AddKey(key, true);
            // Bytes beyond the fixed key size are skipped so the next subsection starts at the
            // right place.
            if (length > 21)
            {
                _binReader.ReadBytes(length - 21);
            }
        }
        else // Translation
        {
            var key = new AnimationKeyTranslation(_binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle());
            _currentAnimation!.AddKey(key, true);
            if (length > 17)
            {
                _binReader.ReadBytes(length - 17);
            }
        }
        
    }

    private void ReadXans()
    {
        // XANS header: animation type, animation index and length, 12 bytes, followed by its XANK
        // keys.
        _currentAnimation = new Geometry.Animation { Type = (AnimationType)_binReader!.ReadInt32() };
        var animIndex = _binReader.ReadInt32();
        _currentAnimation.Length = _binReader.ReadSingle();
        _currentAnimation.Name = _activeAnimationName;

        // Animations sharing an index are collected together; a scene node mapped to that index
        // through SGAL gets all of them.
        if (_animationList!.TryGetValue(animIndex, out var anims))
        {
            anims.Add(_currentAnimation);
        }
        else
        {
            _animationList.Add(animIndex, new List<Geometry.Animation> { _currentAnimation });
        }
        var subId = new string(_binReader.ReadChars(4));
        var length = _binReader.ReadInt32();
        var end = false;
        // Consumes consecutive XANK subsections; the first tag that is not XANK ends the loop.
        while (!end && subId == "XANK")
        {
            ReadXank(length);
            if (_binReader.BaseStream.Length - _binReader.BaseStream.Position > 8)
            {
                subId = new string(_binReader.ReadChars(4));
                length = _binReader.ReadInt32();
            }
            else
            {
                end = true;
            }
            
        }
        // The 8 header bytes of that other subsection are put back so the caller reads them again;
        // when 8 or fewer bytes remained, nothing was read ahead and nothing is rewound.
        if (!end)
        {
            _binReader.BaseStream.Position -= 8;
        }
    }

    private void ReadXani(int length)
    {
        // A zero length means the end is unknown; otherwise the reader is moved to the section end
        // after the subsections.
        var end = length != 0;
        var pos = _binReader!.BaseStream.Position + length;
        var guid = new Guid(_binReader.ReadBytes(16));
        _activeAnimationName = ModelDef.Instance.FindAnimationName(guid);
        var frameRate = _binReader.ReadSingle();
        // Layout: GUID, frame rate, a 16-character frame count field, then a NUL-terminated user
        // property string read one character at a time.
        var frameCount = new string(_binReader.ReadChars(16)).Trim('\0');
        // read user props
        string userProps = "";
        var c = _binReader.ReadChar();
        while (c != 0)
        {
            userProps += c;
            c = _binReader.ReadChar();
        }
        if (ObjectReaderSettings.Default.DebugMode)
        {
            RaiseLogEvent($"Processing animation: {_activeAnimationName}", EventLogLevel.Information);
        }
        var subId = new string(_binReader.ReadChars(4));
        var l = _binReader.ReadInt32();
        var fetchOpFinalized = false;
        // XANS, XAPS and XAPC subsections follow in any order; another tag stops the loop and is
        // rewound below.
        while (!fetchOpFinalized && (subId == "XANS" || subId == "XAPS" || subId == "XAPC"))
        {
            if (subId == "XAPC") // condition
            {
                var condition = new string(_binReader.ReadChars(l)).Trim('\0');
                // When ModelDef has no name for the GUID, the condition code is looked up and, if
                // still unknown, registered together with the GUID and timing data.
                if (_activeAnimationName == "unknown")
                {
                    _activeAnimationName = ModelDef.Instance.FindAnimationCode(condition);
                    if (_activeAnimationName == null)
                    {
                        _activeAnimationName = ModelDef.Instance.AddAnimationCode(guid, frameRate, frameCount, userProps, condition);
                        if(ObjectReaderSettings.Default.DebugMode)
                        {
                            RaiseLogEvent($"Animation defined as: {_activeAnimationName}", EventLogLevel.Information);
                        }
                    }
                }
                else if(!ModelDef.Instance.UpdateAnimationCode(guid, frameRate, frameCount, userProps, condition))
                {
                    RaiseLogEvent("Unexpected number of animation condition elements encountered", EventLogLevel.Warning);
                }
            }
            else if (subId == "XAPS") // simvar/unit
            {
                var var = new string(_binReader.ReadChars(l)).Trim('\0');
                if (_activeAnimationName == "unknown")
                {
                    _activeAnimationName = ModelDef.Instance.FindAnimationSim(var);
                    if (_activeAnimationName == null)
                    {
                        _activeAnimationName = ModelDef.Instance.AddAnimationSim(guid, frameRate, frameCount, userProps, var);
                        if(ObjectReaderSettings.Default.DebugMode)
                        {
                            RaiseLogEvent($"Animation defined as: {_activeAnimationName}", EventLogLevel.Information);
                        }
                    }
                }
                else
                {
                    // For a known animation the sim variable only updates its definition; unlike
                    // the condition branch, the result is not checked.
                    ModelDef.Instance.UpdateAnimationSim(guid, frameRate, frameCount, userProps, var);
                }
            }
            else if (subId == "XANS")
            {
                ReadXans();
            }
            else
            {
                _binReader.BaseStream.Position += l;
            }

            if (_binReader.BaseStream.Length - _binReader.BaseStream.Position > 8)
            {
                subId = new string(_binReader.ReadChars(4));
                l = _binReader.ReadInt32();
            }
            else
            {
                fetchOpFinalized = true;
            }

        }
        // Puts back the header of the subsection that ended the loop.
        if (!fetchOpFinalized)
        {
            _binReader.BaseStream.Position -= 8;
        }

        // With a known length, the position jumps to the section end even when the subsections
        // stopped short or ran past it.
        if (end)
        {
            if (_binReader.BaseStream.Position != pos)
            {
                _binReader.BaseStream.Position = pos;
            }
        }
    }

    private void ReadScrp(int len)
    {
        // 80-byte records: skipped int, material index, 8 skipped characters, 64-character script
        // name.
        var count = len / 80;
        for (var i = 0; i < count; i++)
        {
            _binReader!.ReadInt32();
            var matIndex = _binReader.ReadInt32();
            _ = _binReader.ReadChars(8);
            var name = new string(_binReader.ReadChars(64)).Trim('\0');
            // Patches a material already in the list, so MATE, MAT3 or PBRM must precede SCRP.
            _materialList![matIndex].Script = name;
        }
    }

    private void ReadIkjc(int count)
    {
        // Each joint has six constraints of two 16-bit flags and two floats, 12 bytes each, 72
        // bytes per joint; count here is the byte length.
        var joints = count / ((2 * 2 + 4 * 2) * 6);
        _ikConstraintList = new List<IKConstraints>();
        for (var i = 0; i < joints; i++)
        {
            // C# evaluates constructor arguments and initializer assignments left to right, which
            // gives the file order X, Y, Z rotation and then X, Y, Z translation.
            var constraint = new IKConstraints
            {
                XRot = new IKJointConstraint(_binReader!.ReadInt16() == 1, _binReader.ReadInt16() == 1, _binReader.ReadSingle(), _binReader.ReadSingle()),
                YRot = new IKJointConstraint(_binReader.ReadInt16() == 1, _binReader.ReadInt16() == 1, _binReader.ReadSingle(), _binReader.ReadSingle()),
                ZRot = new IKJointConstraint(_binReader.ReadInt16() == 1, _binReader.ReadInt16() == 1, _binReader.ReadSingle(), _binReader.ReadSingle()),
                XTrans = new IKJointConstraint(_binReader.ReadInt16() == 1, _binReader.ReadInt16() == 1, _binReader.ReadSingle(), _binReader.ReadSingle()),
                YTrans = new IKJointConstraint(_binReader.ReadInt16() == 1, _binReader.ReadInt16() == 1, _binReader.ReadSingle(), _binReader.ReadSingle()),
                ZTrans = new IKJointConstraint(_binReader.ReadInt16() == 1, _binReader.ReadInt16() == 1, _binReader.ReadSingle(), _binReader.ReadSingle())
            };
            _ikConstraintList.Add(constraint);
        }
    }

    private void ReadIkcl(int count)
    {
        // 68-byte records: 64-character chain name, then start and end scene node indices as
        // 16-bit values.
        var sets = count / (2 + 2 + 64);
        _ikChainList = new List<IKChain>();
        for (var i = 0; i < sets; i++)
        {
            var chain = new IKChain
            {
                Name = new string(_binReader!.ReadChars(64)).Trim('\0'),
                StartBone = _binReader.ReadInt16(),
                EndBone = _binReader.ReadInt16()
            };
            _ikChainList.Add(chain);
        }
    }
    private void ReadSgjc(int count)
    {
        // Per scene node, the index into _ikConstraintList, or -1.
        _jointConstraintMap = new List<int>();
        for (var i = 0; i < count; i++)
        {
            var index = _binReader!.ReadInt16();
            _jointConstraintMap.Add(index);
        }
    }
    private void ReadSgal(int count)
    {
        // Per scene node, the animation index into _animationList, or -1.
        _animMap = new List<int>();
        for (var i = 0; i < count; i++)
        {
            var index = _binReader!.ReadInt16();
            _animMap.Add(index);
        }
    }
    private void ReadScen(int count)
    {
        // Per scene node, two of the four 16-bit values are kept: the first child and the next
        // peer, -1 for none.
        _childMap = new List<int>();
        _peerMap = new List<int>();

        for (var i = 0; i < count; i++)
        {
            var child = _binReader!.ReadInt16();
            var peer = _binReader.ReadInt16();
            _binReader.ReadInt16();
            _binReader.ReadInt16();
            _childMap.Add(child);
            _peerMap.Add(peer);
        }
    }
    private void ReadSgbr(int count)
    {
        // Per scene node, the bone index, or -1 when the node is not a bone.
        _boneMap = new List<int>();

        for (var i = 0; i < count; i++)
        {
            var bone = _binReader!.ReadInt16();
            _boneMap.Add(bone);
        }
    }
    private void ReadSgvl(int count)
    {
        // Per scene node, the index into _conditionList, or -1.
        _visCondMap = new List<int>();

        for (var i = 0; i < count; i++)
        {
            var index = _binReader!.ReadInt16();
            _visCondMap.Add(index);
        }
    }

    private void ReadVisl(int length)
    {
        // pos counts bytes used, including each 8-byte subsection header, until the section length
        // is reached.
        var pos = 0;
        while (pos < length)
        {
            var subId = new string(_binReader!.ReadChars(4));
            var secLength = _binReader.ReadInt32();
            pos += secLength + 8;
            if (subId == "VISS") // simvar/unit
            {
                var s = new string(_binReader.ReadChars(secLength));
                s = s.Trim('\0');
                // Conditions are looked up in ModelDef by text and registered when new; list order
                // must follow the file, because SGVL refers to positions.
                var cond = ModelDef.Instance.FindVisibilitySim(s) ?? ModelDef.Instance.AddNewVisibilitySim(s);
                _conditionList!.Add(cond);
            }
            else if (subId == "VISC") // condition
            {
                var c = new string(_binReader.ReadChars(secLength));
                c = c.Trim('\0');
                var cond = ModelDef.Instance.FindVisibilityCode(c) ?? ModelDef.Instance.AddNewVisibilityCode(c);
                _conditionList!.Add(cond);
            }
            else
            {
                // Other subsections are skipped by their length.
                _binReader.ReadBytes(secLength);
            }
        }
    }

    private void ReadMrec(int length)
    {
        // The rectangle table is kept in memory because MREI entries point into it by byte offset;
        // MREC or MRE2 must come before MREI.
        var ms = new MemoryStream();
        ms.Write(_binReader!.ReadBytes(length), 0, length);
        _rectReader = new BinaryReader(ms);

    }

    private void ReadMrei(int length, bool p3dv2)
    {
        var count = length / 4;
        for (var i = 0; i < count; i++)
        {
            // Each 4-byte entry is an offset into the rectangle table; MRI2 passes p3dv2 so
            // MouseRect.Read uses that layout.
            var off = _binReader!.ReadInt32();
            _rectReader!.BaseStream.Position = off;
            MouseRect rect = new();
            rect.Read(_rectReader, p3dv2);
            // Names are appended in entry order, which is the index LODE parts use.
            var name = ModelDef.Instance.FindMouseRect(rect) ?? ModelDef.Instance.AddNewMouseRect(rect);
            _mouseRectangleList!.Add(name);
        }
    }

    private void ReadAmap(int count)
    {
        // 8-byte entries; the first int is skipped and the second is the transformation index for
        // that scene node.
        _transMap = new List<int>();
        for (var i = 0; i < count; i++)
        {
            _binReader!.ReadInt32();
            var trans = _binReader.ReadInt32();
            _transMap.Add(trans);
        }
    }

    /// <summary>
    /// Each transformation is 16 floats (64 bytes).
    /// </summary>
    private void ReadTran(int count)
    {
        _transformationList = new List<Transformation>();
        for (var i = 0; i < count; i++)
        {
            var trans = new Transformation();
            var vals = new double[4,4];
            for (var j = 0; j < 4; j++)
            {
                for (var k = 0; k < 4; k++)
                {
                    // The inner loop fills column j, so each group of four floats in the file
                    // becomes one matrix column.
                    vals[k,j] = _binReader!.ReadSingle();
                }
            }
            trans.Matrix = new Matrix(vals);
            _transformationList.Add(trans);
        }
    }

    private void ReadInde(int count)
    {
        // 16-bit indices are widened to int and each triangle is stored reversed, so 0, 1, 2
        // becomes 2, 1, 0.
        _indexList = new int[count];
        for (int i = 0; i < count; i += 3)
        {
            var i1 = _binReader!.ReadUInt16();
            var i2 = _binReader.ReadUInt16();
            var i3 = _binReader.ReadUInt16();
            _indexList[i] = i3;
            _indexList[i + 1] = i2;
            _indexList[i + 2] = i1;
        }
    }

    private void ReadInd3(int count)
    {
        // Same reversal as ReadInde, for 32-bit indices.
        _indexList = new int[count];
        for (int i = 0; i < count; i += 3)
        {
            var i1 = _binReader!.ReadInt32();
            var i2 = _binReader.ReadInt32();
            var i3 = _binReader.ReadInt32();
            _indexList[i] = i3;
            _indexList[i + 1] = i2;
            _indexList[i + 2] = i1;
        }
    }

    private void ReadVclr(int length)
    {
        // Layout: target vertex buffer index, then 16 bytes per vertex holding four color floats.
        var idx = _binReader!.ReadInt32();
        var count = (length - 4) / 16;
        var colorList = new float[count * 4];

        for (var i = 0; i < count; i++)
        {
            colorList[i * 4] = _binReader.ReadSingle();
            colorList[i * 4 + 1] = _binReader.ReadSingle();
            colorList[i * 4 + 2] = _binReader.ReadSingle();
            colorList[i * 4 + 3] = _binReader.ReadSingle();
        }

        // Nulls fill the list up to idx so the colors line up with their VERT buffer.
        while (_colorBuffer!.Count < idx)
        {
            _colorBuffer.Add(null!);
        }
        _colorBuffer.Add(colorList);
        _hasColor = true;
    }
    private void ReadUvst(int length)
    {
        // Layout: target vertex buffer index, then two floats per vertex for the second UV set,
        // padded into place by index like the colors.
        var idx = _binReader!.ReadInt32();
        var count = (length - 4) / 8;
        var texCoord2List = new float[count * 2];

        for (var i = 0; i < count; i++)
        {
            texCoord2List[i * 2] = _binReader.ReadSingle();
            texCoord2List[i * 2 + 1] = _binReader.ReadSingle();
        }

        while (_texCoord2Buffer!.Count < idx)
        {
            _texCoord2Buffer.Add(null!);
        }
        _texCoord2Buffer.Add(texCoord2List);
        _hasTexCoor2 = true;
    }

    private void ReadVert(int count)
    {
        // VERT buffers have no index field; their list position is their order in the file, and
        // bufIndex in LODE and idx in UVST, VCLR and SKIN refer to it.
        var posArr = new float[count * 3];
        var normArr = new float[count * 3];
        var uvArr = new float[count * 2];

        for (var i = 0; i < count; i++)
        {
            posArr[3 * i] = _binReader!.ReadSingle();
            posArr[3 * i + 1] = _binReader.ReadSingle();
            posArr[3 * i + 2] = _binReader.ReadSingle();

            var normX = _binReader.ReadSingle();
            var normY = _binReader.ReadSingle();
            var normZ = _binReader.ReadSingle();
            // A normal with any NaN component is set to zero as a whole.
            if (float.IsNaN(normX) || float.IsNaN(normY) || float.IsNaN(normZ))
            {
                normX = 0;
                normY = 0;
                normZ = 0;
            }
            normArr[3 * i] = normX;
            normArr[3 * i + 1] = normY;
            normArr[3 * i + 2] = normZ;

            uvArr[2 * i] = _binReader.ReadSingle();
            uvArr[2 * i + 1] = _binReader.ReadSingle();
        }
        // Positions, normals and UVs are appended together, so the three lists always have the
        // same count.
        _positionBuffer!.Add(posArr);
        _normalBuffer!.Add(normArr);
        _texCoordBuffer!.Add(uvArr);
    }

    // Additional properties introduced with MSFS
    private void ReadEmt1(int count)
    {
        // Record i adds to material i from MATE or MAT3, so those must be read first and hold at
        // least count entries.
        for (var i = 0; i < count; i++)
        {
            var m = _materialList![i];
            m.TemperatureScale = _binReader!.ReadSingle();
            m.DetailOffsetU = _binReader.ReadSingle();
            m.DetailOffsetV = _binReader.ReadSingle();
            // The file stores the rotation in radians; it is stored in degrees, so π/2 becomes 90.
            m.DetailRotation = _binReader.ReadSingle() * 180.0 / Math.PI;
            m.DetailScaleV = _binReader.ReadSingle();
            m.DetailBlendWeight = _binReader.ReadSingle();
            m.DetailColor = new Color(_binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle());
            m.DiffuseUvChannel = _binReader.ReadInt32();
            m.DetailUvChannel = _binReader.ReadInt32();
            m.SpecularUvChannel = _binReader.ReadInt32();
            m.BumpUvChannel = _binReader.ReadInt32();
            m.EmissiveUvChannel = _binReader.ReadInt32();
            _binReader.ReadChars(64);
        }
    }

    private static bool MaterialFlagSet(PrimaryMaterialFlags value, PrimaryMaterialFlags test)
    {
        // True only when every bit of test is set; each call here tests a single bit.
        return (value & test) == test;
    }

    private static bool MaterialFlag2Set(SecondaryMaterialFlags value, SecondaryMaterialFlags test)
    {
        return (value & test) == test;
    }

    private static bool PbrMaterialFlagSet(PbrMaterialFlags value, PbrMaterialFlags test)
    {
        return (value & test) == test;
    }

    private void ReadPbrm(int count)
    {
        // ??= keeps materials already read, so PBR materials are appended and their indices follow
        // on; ReadMate, by contrast, replaces the list.
        _materialList ??= new List<Material>();
        for (var i = 0; i < count; i++)
        {
            var mat = new Material { IsPbrMaterial = true };
            _materialList!.Add(mat);

            // Flags
            var matFlags = (PbrMaterialFlags)_binReader!.ReadUInt32();
            mat.AlphaToCoverage = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.AlphaToCoverage);
            mat.MetallicHasOcclusion = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.MetallicHasOcclusion);
            mat.AssumeVerticalNormal = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.AssumeVerticalNormal);
            mat.DoubleSided = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.DoubleSided);
            mat.PrelitVertices = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.PrelitVertices);
            mat.MetallicHasReflectance = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.MetallicHasReflectance);
            mat.NoShadow = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.NoShadowCast);
            mat.ClearCoatContainsNormals = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.ClearCoatContainsNormals);
            mat.VertexColorAlbedoMultiply = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.VertexColorsAlbedoMultiply);
            mat.VertexColorWindWeight = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.VertexColorsWindWeight);
            mat.Precipitation = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.PrecipitationEffects);
            mat.SnowOnVerticalSurfacesOnly = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.SnowOnVerticalSurfacesOnly);
            mat.Puddles = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.Puddles);
            mat.TwoSidedThin = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.TwoSidedThin);
            mat.CameraFacingNormals = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.CameraFacingNormals);
            mat.HasPixelMovement = PbrMaterialFlagSet(matFlags, PbrMaterialFlags.HasPixelMovement);

            // Layout after flags: RGBA color, metallic, smoothness, render mode, smoothness
            // source, emissive mode and masked threshold.
            mat.DiffuseColor = new Color(_binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle());
            mat.Metallic = _binReader.ReadSingle();
            mat.Smoothness = _binReader.ReadSingle();
            mat.RenderMode = (ERenderMode)_binReader.ReadInt32();
            mat.SmoothnessSource = (ESmoothnessSource)_binReader.ReadInt32();
            mat.EmissiveModePbr = (EmissiveModePbr)_binReader.ReadInt32();
            mat.MaskedThreshold = _binReader.ReadSingle();

            // Texture indices
            var texIndex = _binReader.ReadInt32();
            // -1 means no texture; other values index _textureList, so TEXT must be read first.
            if (texIndex != -1)
            {
                mat.DiffuseTexture = _textureList![texIndex];
            }
            texIndex = _binReader.ReadInt32();
            if (texIndex != -1)
            {
                mat.MetallicSmoothAoTexture = _textureList![texIndex];
            }
            texIndex = _binReader.ReadInt32();
            if (texIndex != -1)
            {
                mat.BumpTexture = _textureList![texIndex];
            }
            texIndex = _binReader.ReadInt32();
            if (texIndex != -1)
            {
                mat.EmissiveTexture = _textureList![texIndex];
            }
            texIndex = _binReader.ReadInt32();
            if (texIndex != -1)
            {
                mat.DetailTexture = _textureList![texIndex];
            }

            mat.DiffuseUvChannel = _binReader.ReadInt32();
            mat.MetallicUvChannel = _binReader.ReadInt32();
            mat.BumpUvChannel = _binReader.ReadInt32();
            mat.EmissiveUvChannel = _binReader.ReadInt32();
            mat.DetailUvChannel = _binReader.ReadInt32();

            mat.ZBias = _binReader.ReadInt32();
            mat.DetailScaleX = _binReader.ReadSingle();
            mat.DetailScaleY = _binReader.ReadSingle();
            mat.NormalScaleX = _binReader.ReadSingle();
            mat.NormalScaleY = _binReader.ReadSingle();

            // reflection texture
            var refTex = _binReader.ReadInt32();
            var refTexUvChan = _binReader.ReadInt32();
            // Clear coat is set only when both a texture index and a non-zero UV channel are
            // given.
            if (refTex != -1 && refTexUvChan != 0)
            {
                mat.ClearCoatUvChannel = refTexUvChan;
                mat.ClearCoatTexture = _textureList![refTex];
            }

            // emissive factor
            var eR = _binReader.ReadSingle();
            var eG = _binReader.ReadSingle();
            var eB = _binReader.ReadSingle();
            var eA = _binReader.ReadSingle();
            // An all-zero emissive factor leaves the material's default emissive color.
            if (eR != 0 || eG != 0 || eB != 0 || eA != 0)
            {
                mat.EmissiveColor = new Color(eR, eG, eB, eA);
            }

            // precipitation texture
            var precTex = _binReader.ReadInt32();
            var precTexUvChan = _binReader.ReadInt32();
            // Same rule as the clear coat: a texture index and a non-zero UV channel are both
            // needed.
            if (precTex != -1 && precTexUvChan != 0)
            {
                mat.PrecipitationUvChannel = precTexUvChan;
                mat.PrecipitationTexture = _textureList![precTex];
            }

            mat.Porousness = _binReader.ReadSingle();
            mat.Snow = _binReader.ReadSingle();

            // Unused data +  padding
            _binReader.ReadBytes(40);
        }
    }

    private string GetTexture(int index)
    {
        // A negative index throws NotAllowedReadException; an index past the list, or a missing
        // list, gives an empty string.
        if (index < 0)
        {
            throw new NotAllowedReadException();
        }
        if (_textureList != null && index < _textureList.Count)
        {
            return _textureList[index];
        }
        return string.Empty;
    }

    private void ReadMate(int count, bool p3dv2)
    {
        // Each MATE or MAT3 section replaces the list, dropping any PBRM materials read earlier.
        _materialList = new List<Material>();
        for (var i = 0; i < count; i++)
        {
            var diffuseTex = string.Empty;
            var matFlags = (PrimaryMaterialFlags) _binReader!.ReadUInt32();
            var matFlags2 = (SecondaryMaterialFlags) _binReader.ReadUInt32();
            var diffuseTexId = _binReader.ReadInt32();
            var detailTexId = _binReader.ReadInt32();
            var bumpTextureId = _binReader.ReadInt32();
            var specularTextureId = _binReader.ReadInt32();
            var emissiveTextureId = _binReader.ReadInt32();
            var reflectTextureId = _binReader.ReadInt32();
            var fresnelTextureId = _binReader.ReadInt32();

            var diffuseColor = new Color(_binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle());

            var specularColor = new Color(_binReader.ReadSingle(), _binReader.ReadSingle(), _binReader.ReadSingle(), 1.0f);

            // Emissive takes the diffuse RGB, and ambient starts black.
            var emissiveColor = new Color(diffuseColor.r, diffuseColor.g, diffuseColor.b);

            var ambientColor = new Color(0.0f, 0.0f, 0.0f);

            // A texture index is read only when its flag is set, so unflagged ids are never
            // checked.
            if (MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasDiffuseTexture))
            {
                diffuseTex = GetTexture(diffuseTexId);
            }

            // Without a diffuse texture name, the untextured constructor is used.
            var material = string.IsNullOrEmpty(diffuseTex) ? new Material(diffuseColor, emissiveColor, specularColor, ambientColor) : new Material(diffuseTex, diffuseColor, emissiveColor, specularColor, ambientColor);

            if (MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasBumpmapTexture))
            {
                material.BumpTexture = GetTexture(bumpTextureId);
            }
            if (MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasDetailTexture))
            {
                material.DetailTexture = GetTexture(detailTexId);
            }
            if(MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasEmissiveTexture))
            {
                material.EmissiveTexture = GetTexture(emissiveTextureId);
            }
            if(MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasFresnelRampTextureDiffuse) 
             || MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasFresnelRampTextureReflection) 
             || MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasFresnelRampTextureSpecular))
            {
                material.FresnelTexture = GetTexture(fresnelTextureId);
            }
            if(MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasReflectionTexture))
            {
                material.EnvironmentTexture = GetTexture(reflectTextureId);
            }
            if(MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasSpecularTexture))
            {
                material.SpecularTexture = GetTexture(specularTextureId);
            }

            // One float between the texture block and the specular power is skipped.
            _binReader.ReadSingle();

            material.SpecularPower = _binReader.ReadSingle();
            material.DetailMapScale = _binReader.ReadSingle();
            material.BumpMapScale = _binReader.ReadSingle();
            material.ReflectionScale = _binReader.ReadSingle();
            material.PrecipitationOffset = _binReader.ReadSingle();
            material.SpecularMapPowerScale = _binReader.ReadSingle();
            material.SpecularBloomFloor = _binReader.ReadSingle();
            material.AmbientLightScale = _binReader.ReadSingle();
            material.SourceBlend = (EBlend)_binReader.ReadInt32();
            // Unknown blend and alpha test values are logged but kept as cast.
            if(!Enum.IsDefined(material.SourceBlend))
            {
                RaiseLogEvent($"Unknown source blend value {material.SourceBlend}", EventLogLevel.Warning);
            }
            material.DestinationBlend = (EBlend)_binReader.ReadInt32();
            if (!Enum.IsDefined(material.DestinationBlend))
            {
                RaiseLogEvent($"Unknown destination blend value {material.DestinationBlend}", EventLogLevel.Warning);
            }
            material.AlphaTestFunction = (EAlphaTest)_binReader.ReadInt32();
            if (!Enum.IsDefined(material.AlphaTestFunction))
            {
                RaiseLogEvent($"Unknown alpha test function value {material.AlphaTestFunction}", EventLogLevel.Warning);
            }
            material.AlphaTestThreshold = _binReader.ReadSingle();
            material.AlphaFinalMultiply = _binReader.ReadSingle();

            // P3Dv2 contains additional data at the end of the material section
            if (p3dv2)
            {
                material.ZBias = _binReader.ReadSingle();
            }

            // set remaining values
            material.NoBaseMaterialSpecular = !MaterialFlagSet(matFlags, PrimaryMaterialFlags.IsSpecular);
            material.UseGlobalEnvironmentMap = MaterialFlagSet(matFlags, PrimaryMaterialFlags.UseGlobalEnvironmentMap);
            material.FresnelDiffuse = MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasFresnelRampTextureDiffuse);
            material.FresnelReflection = MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasFresnelRampTextureReflection);
            material.FresnelSpecular = MaterialFlagSet(matFlags, PrimaryMaterialFlags.HasFresnelRampTextureSpecular);
            material.ApplyPrecipitationOffset = MaterialFlagSet(matFlags, PrimaryMaterialFlags.ApplyOffsetToPrecipitation);
            material.Precipitation = MaterialFlagSet(matFlags, PrimaryMaterialFlags.TakeIntoAccountPrecipitation);
            material.BlendEnvironmentByInverseDiffuseAlpha = MaterialFlagSet(matFlags, PrimaryMaterialFlags.BlendEnvironmentByInverseDiffuseAlpha);
            material.BlendEnvironmentBySpecularAlpha = MaterialFlagSet(matFlags, PrimaryMaterialFlags.BlendEnvironmentBySpecularAlpha);
            material.AssumeVerticalNormal = MaterialFlagSet(matFlags, PrimaryMaterialFlags.AssumeVerticalNormal);
            material.ZWriteAlpha = MaterialFlagSet(matFlags, PrimaryMaterialFlags.ZWriteAlpha);
            material.NoZWrite = MaterialFlagSet(matFlags, PrimaryMaterialFlags.NoZWrite);
            material.BloomMaterialByCopying = MaterialFlagSet(matFlags, PrimaryMaterialFlags.BloomMaterialByCopying);
            material.BloomMaterialModulatingByAlpha = MaterialFlagSet(matFlags, PrimaryMaterialFlags.BloomMaterialModulatingByAlpha);
            material.VolumeShadow = MaterialFlagSet(matFlags, PrimaryMaterialFlags.VolumeShadow);
            material.NoShadow = MaterialFlagSet(matFlags, PrimaryMaterialFlags.NoShadow);
            material.ZTestAlpha = MaterialFlagSet(matFlags, PrimaryMaterialFlags.ZTestAlpha);
            material.SetFinalAlphaRender = MaterialFlagSet(matFlags, PrimaryMaterialFlags.SetFinalAlphaValueAtRenderTime);
            material.SkinnedMesh = MaterialFlagSet(matFlags, PrimaryMaterialFlags.SkinnedMesh);
            material.AllowBloom = MaterialFlagSet(matFlags, PrimaryMaterialFlags.AllowSpecularBloom);
            material.AllowEmissiveBloom = MaterialFlagSet(matFlags, PrimaryMaterialFlags.AllowEmissiveBloom);
            material.BlendDiffuseByDiffuseAlpha = MaterialFlagSet(matFlags, PrimaryMaterialFlags.BlendDiffuseByDiffuseAlpha);
            material.BlendDiffuseByInverseSpecularAlpha = MaterialFlagSet(matFlags, PrimaryMaterialFlags.BlendDiffuseByInverseSpecularAlpha);
            material.PrelitVertices = MaterialFlagSet(matFlags, PrimaryMaterialFlags.PrelitVertices);

            // secondary flags
            material.BlendConstant = MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.BlendConstant);
            material.ForceTextureWrap = MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.ForceTextureAddressWrap);
            material.ForceTextureClamp = MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.ForceTextureAddressClamp);
            material.DoubleSided = MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.DoubleSided);
            material.UseEmissiveMapAlphaAsHeatMap = MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.UseEmissiveAlphaAsHeatMap);
            material.MaskByDetailBlendMask = MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.MaskFinalAlphaBlendByDetailBlendMask);
            material.MaskDiffuseBlendsByDetailBlendMask = MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.MaskDiffuseBlendsByDetailBlendMask);
            material.UseDetailAlphaAsBlendMask = MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.UseDetailAlphaAsBlendMask);

            // When both detail blend bits are set, Multiply wins; with neither set, the material's
            // default mode stays.
            if (MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.DetailBlendModeMultiply))
            {
                material.DetailBlendMode = EDetailBlend.Multiply;
            }
            else if (MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.DetailBlendModeBlend))
            {
                material.DetailBlendMode = EDetailBlend.Blend;
            }

            // Emissive mode precedence: the primary Blend bit first, then the secondary bits in
            // this order; no bit set means AdditiveNightOnly.
            if (MaterialFlagSet(matFlags, PrimaryMaterialFlags.EmissiveModeBlend))
            {
                material.EmissiveMode = EmissiveMode.Blend;
            }
            else if (MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.EmissiveModeAdditive))
            {
                material.EmissiveMode = EmissiveMode.Additive;
            }
            else if (MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.EmissiveModeAdditiveNightOnlyUserControlled))
            {
                material.EmissiveMode = EmissiveMode.AdditiveNightOnlyUserControlled;
            }
            else if (MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.EmissiveModeAdditiveUserControlled))
            {
                material.EmissiveMode = EmissiveMode.AdditiveUserControlled;
            }
            else if (MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.EmissiveModeBlendUserControlled))
            {
                material.EmissiveMode = EmissiveMode.BlendUserControlled;
            }
            else if (MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.EmissiveModeMultiplyBlend))
            {
                material.EmissiveMode = EmissiveMode.MultiplyBlend;
            }
            else if (MaterialFlag2Set(matFlags2, SecondaryMaterialFlags.EmissiveModeMultiplyBlendUserControlled))
            {
                material.EmissiveMode = EmissiveMode.MultiplyBlendUserControlled;
            }
            else
            {
                material.EmissiveMode = EmissiveMode.AdditiveNightOnly; // FSX default mode
            }

            _materialList.Add(material);
        }
    }

    private void ReadText(int count)
    {
        // 64-byte records decoded with Encoding.Default.
        _textureList = new List<string>();
        for (var i = 0; i < count; i++)
        { 
            var l = Encoding.Default.GetString(_binReader!.ReadBytes(64));
            var j = l.IndexOf('\0');
            // The name ends at the first NUL; a record with no NUL makes IndexOf return -1 and the
            // range throws.
            l = l[..j];
            _textureList.Add(l);
        }
    }

    private void PostProcessSceneGraph()
    {
        // Without SCEN there is no tree, and only the crash tree is attached.
        if (_peerMap != null)
        {
            // nList[i] is the node under which scene node i's content is attached; node 0 hangs
            // under the root.
            SceneGraphNode[] nList = new SceneGraphNode[_peerMap.Count];
            nList[0] = _objectModel!.RootNode;
            if (_ikChainList != null)
            {
                // Chain ends are scene node indices, turned into bone indices through SGBR; chains
                // with an end of -1 are left out.
                foreach (var chain in _ikChainList)
                {
                    if (chain.StartBone != -1 && chain.EndBone != -1)
                    {
                        chain.StartBone = _boneMap![chain.StartBone];
                        chain.EndBone = _boneMap[chain.EndBone];
                        _objectModel.IkChainList.Add(chain);
                    }
                }
            }
            // Nodes are handled in index order, so a node must be reached as the child or peer of
            // an earlier node before its nList entry is read. For example, node 0 with child 1,
            // and node 1 with peer 2: nodes 1 and 2 both attach under node 0's first content node.
            for (var i = 0; i < _peerMap.Count; i++)
            {
                List<SceneGraphNode> eventualNodes = new();

                // Collects every part whose LODE scene reference is this node.
                for (var j = 0; j < _partSceneRefList!.Count; j++)
                {
                    if (_partSceneRefList[j] == i)
                    {
                        eventualNodes.Add(_partList![j]);
                    }
                }

                // A bone entry adds a Bone node; when its joint constraint index is not -1 and
                // IKJC was read, the constraints are attached to it.
                if (i < _boneMap!.Count && _boneMap[i] != -1)
                {
                    var bone = new Bone { Index = _boneMap[i] };
                    eventualNodes.Add(bone);
                    if (_jointConstraintMap![i] != -1 && _ikConstraintList!=null)
                    {
                        bone.InverseKinematicConstraints = _ikConstraintList[_jointConstraintMap[i]];
                    }
                }
                // An attach point name without a matching ATTO entry still gets a plain
                // AttachedObject with that name.
                if (_refpSceneDict?.ContainsKey(i) ?? false)
                {
                    if (_attoDict?.ContainsKey(_refpSceneDict[i]) ?? false)
                    {
                        eventualNodes.Add(_attoDict[_refpSceneDict[i]]);
                    }
                    else
                    {
                        var attoNode = new AttachedObject {Name = _refpSceneDict[i]};
                        eventualNodes.Add(attoNode);
                    }
                }
                // Platforms whose triangulation produced no triangles are left out.
                foreach (var (platformNode, bo) in _platformSceneGraphDict!)
                {
                    if (bo == i && platformNode.TriangleList.Count > 0)
                    {
                        eventualNodes.Add(platformNode);
                    }
                }

                // empty nodes are still needed to reserve the place for peers and child
               if (eventualNodes.Count == 0)
               {
                   eventualNodes.Add(new SceneGraphNode());
               }

               // Set only when animations apply; if several content nodes exist, the value from
               // the last OrderTransformationsAndAnimations call is kept.
               var transformationNode = default(SceneGraphNode);

               // The visibility condition is applied only when SGVL covers this node and VISL
               // produced conditions.
               if (i < _visCondMap!.Count && _visCondMap[i] != -1 && _conditionList!.Count > 0)
               {
                    foreach (var node in eventualNodes)
                    {
                        node.VisibilityCondition = _conditionList[_visCondMap[i]];
                    }
               }
                // Each content node gets its own clone of the transformation, so later changes to
                // one node do not affect another.
                if (_transMap![i] != -1)
                {
                    foreach (var node in eventualNodes)
                    {
                        node.TransformItems.Add(_transformationList![_transMap[i]].Clone());
                    }
                }
                // Animation clones are added after the transformation; the node then orders its
                // transform items and returns the node used as a wrapper.
                if (i < _animMap!.Count)
                {
                    if (_animMap[i] != -1 && _animationList!.Count > 0 && _animationList.TryGetValue(_animMap[i], out var animations))
                    {
                        foreach (var node in eventualNodes)
                        {
                            foreach (var anim in animations)
                            {
                                node.TransformItems.Add(anim.Clone());
                            }

                            transformationNode = node.OrderTransformationsAndAnimations();
                        }
                    }
                }

                // With animations, the content nodes hang under the wrapper, which hangs under the
                // parent; otherwise they hang under the parent directly.
                if (transformationNode != null)
                {
                    transformationNode.AddChild(eventualNodes);
                    nList[i].AddChild(transformationNode);
                }
                else
                {
                    foreach (var node in eventualNodes)
                    {
                        nList[i].AddChild(node);
                    }
                }

                // Children of this node attach under its first content node.
                if (_childMap![i] != -1)
                {
                    nList[_childMap[i]] = eventualNodes[0];
                }

                // A peer shares this node's parent.
                if (_peerMap[i] != -1)
                {
                    nList[_peerMap[i]] = nList[i];
                }
            }
        }
        // The crash tree takes the LOD from GetHighestLod and is added directly under the root.
        if (_crashTree != null)
        {
            _crashTree.Lod = _objectModel!.GetHighestLod(-1);
            _objectModel!.RootNode.AddChild(_crashTree);
        }
    }
}
