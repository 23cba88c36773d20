/*
 * Reads a RIFF-structured model file and builds an ObjectStatistics summary: name, GUID, version,
 * bounding box, textures and triangle and vertex counts per LOD part. ReadStats checks the outer
 * header, then walks the top-level chunks and hands each known tag to a Process method that
 * consumes its bytes; other tags are skipped through ReadUnknownSection. Texture names from TEXT
 * and material-to-texture indices from MATE/MAT3 or PBRM are kept in per-parse lists that
 * ProcessLode uses to name each part's texture, so those chunks must come before LODE. The version
 * taken from the outer form tag also decides the MATE entry size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using EvviRex.Geometry;

namespace EvviRex.Utils.FS
{
    /// <summary>
    /// MDL file parser
    /// Known limitation : p3d v4 bones are not counted
    /// </summary>
    public class MdlStatsReader
    {
        /// <summary>
        /// Set by either GetStatistics overload and read by every Process method; parsing works
        /// only by advancing this reader's position.
        /// </summary>
        private BinaryReader _mdlReader;
        private ObjectStatistics _statistics;
        /// <summary>
        /// Per-parse texture names in file order, indexed by the values stored in _materialList.
        /// </summary>
        private List<string> _textureList;
        /// <summary>
        /// One entry per material, holding a texture index or -1, indexed by a part's material
        /// index.
        /// </summary>
        private List<int> _materialList;

        // Dictionary to store RIFF section definitions
        private readonly Dictionary<string, RiffSectionInfo> _sectionInfoDict = RiffFormatInfo.GetFsxFormatInfo(true);

        private ObjectStatistics ReadStats(string filename)
        {
            // Each call replaces the previous results, so one instance can be reused for several
            // files but holds only the last result.
            InitializeMembers(filename);

            long startPos = _mdlReader.BaseStream.Position;
            string header = new string(_mdlReader.ReadChars(4));
            int length = _mdlReader.ReadInt32();
            string name = new string(_mdlReader.ReadChars(4));

            if (header == "RIFF" && (name == "MDLX" || name == "PV20" || name == "PV44" || 
                                    name == "MDL9" || name == "MDL8" || name == "GLTF"))
            {
                SetFsVersion(name);

                // For example, startPos 0 and length 1000 stop the loop once a further 8-byte
                // chunk header would no longer end before position 1000.
                long riffEnd = startPos + length;
                while (_mdlReader.BaseStream.Position + 8 < riffEnd)
                {
                    name = new string(_mdlReader.ReadChars(4));
                    // Stops if the size field cannot be read, since ReadInt32 would throw
                    // EndOfStreamException on a truncated file.
                    if (_mdlReader.BaseStream.Length - _mdlReader.BaseStream.Position < 4)
                        break;
                    // From here length is the current chunk's size; the loop bound is kept in riffEnd.
                    length = _mdlReader.ReadInt32();

                    switch (name)
                    {
                        case "MDLG":
                            ProcessMdlg(length);
                            break;
                        case "MDLN":
                            ProcessMdln(length);
                            break;
                        case "BBOX":
                            ProcessBbox();
                            break;
                        case "TEXT":
                            ProcessText(length);
                            break;
                        case "MATE":
                        case "MAT3":
                            ProcessMate(length);
                            break;
                        case "PBRM":
                            ProcessPbrm(length);
                            break;
                        case "LODE":
                            ProcessLode(length);
                            break;
                        case "XANH":
                            ProcessXanh(name, length);
                            break;
                        case "UVST" or "EMT1" or "SCRP":
                            ProcessP3dSpecific(name, length);
                            break;
                        case "GXML":
                            ProcessGxml(length);
                            break;
                        default:
                            // Only here does a failed skip end the parse: with a negative size the
                            // stream cannot be advanced, so the partial statistics are returned.
                            if (!ReadUnknownSection(name, length))
                                return _statistics;
                            break;
                    }
                }
            }

            return _statistics;
        }

        private void ProcessXanh(string name, int length)
        {
            // Specific P3D V3.2
            _statistics.HasAnimations = true;
            // The XANH content is not needed; its presence alone marks the model as animated.
            ReadUnknownSection(name, length);
        }

        /// <summary>
        /// Raises the version to at least Prepar3Dv4 without lowering a later one already set from
        /// the form tag, then skips the chunk.
        /// </summary>
        private void ProcessP3dSpecific(string name, int length)
        {
            // Specific P3D V4.x
            if (_statistics.Version < FsVersion.Prepar3Dv4)
                _statistics.Version = FsVersion.Prepar3Dv4;
            ReadUnknownSection(name, length);
        }

        private void ProcessMate(int length)
        {
            // The reads below total 120 bytes (4+4+4+24+16+16+52), plus 4 for lltype on the two
            // formats that use 124; for example, a 240-byte FSX chunk yields two entries.
            int entryLength = 120;
            // Different format for p3d v2 && 4.4
            if (_statistics.Version is FsVersion.Prepar3Dv2 or FsVersion.Prepar3Dv44)
                entryLength = 124;

            // Each mate entry is 120 or 124 bytes
            for (int count = 0; count < length / entryLength; count++)
            {
                int bits = _mdlReader.ReadInt32();
                _mdlReader.ReadInt32(); // chunkLength
                int textureIndex = _mdlReader.ReadInt32();
                _mdlReader.ReadBytes(24); // diffuse
                _mdlReader.ReadBytes(16); // specular
                _mdlReader.ReadBytes(16); // emissive
                _mdlReader.ReadBytes(52); // params + name

                if (_statistics.Version is FsVersion.Prepar3Dv2 or FsVersion.Prepar3Dv44)
                    _mdlReader.ReadBytes(4); // lltype

                // Bit 1 of the flags says whether the texture index applies; otherwise -1 keeps
                // the list aligned with material numbering and makes ProcessLode's range check
                // fail.
                if ((bits & 2) == 2)
                    _materialList.Add(textureIndex);
                else
                    _materialList.Add(-1);
            }
        }

        private void ProcessGxml(int length)
        {
            // Any parse error, including a malformed guid attribute, is swallowed; a field set
            // before the error stays set.
            try
            {
                // The chunk size is clamped to the bytes left in the stream.
                string gxmlString = new string(_mdlReader.ReadChars(LimitToRemaining(length)));
                XmlDocument gxmlXmlDocument = new XmlDocument();
                gxmlXmlDocument.LoadXml(gxmlString);
                XmlNode gxmlNode = gxmlXmlDocument.DocumentElement;

                if (gxmlNode != null)
                {
                    if (gxmlNode.Attributes.GetNamedItem("guid") != null) // FSX_Acceleration
                        _statistics.Guid = new Guid(gxmlNode.Attributes.GetNamedItem("guid").Value);
                    if (gxmlNode.Attributes.GetNamedItem("name") != null)
                        _statistics.Name = gxmlNode.Attributes.GetNamedItem("name").Value;
                }
            }
            catch { }
        }

        private void ProcessLode(int length)
        {
            // The first 4 bytes give the LOD level; the rest is 44-byte PART entries (tag plus ten
            // Int32 fields), hence (length - 4) / 44.
            StatisticsLod sll = new StatisticsLod { Lod = _mdlReader.ReadInt32() };

            // Each PART entry is 44 bytes
            for (int count = 0; count < (length - 4) / 44; count++)
            {
                String part = new string(_mdlReader.ReadChars(4));
                if (part == "PART")
                {
                    StatisticsPart ss = new StatisticsPart();

                    _mdlReader.ReadInt32();  // v1.flags
                    _mdlReader.ReadInt32();  // vertexType
                    _mdlReader.ReadInt32();  // primType
                    int materialIndex = _mdlReader.ReadInt32();
                    _mdlReader.ReadInt32();  // vertexOffset
                    _mdlReader.ReadInt32();  // vertexSize
                    int vertices = _mdlReader.ReadInt32(); // numVertices
                    _mdlReader.ReadInt32();// indicesOffset
                    // Indices are counted as a triangle list: 36 indices give 12 triangles.
                    int triangles = _mdlReader.ReadInt32() / 3; // numIndices
                    _mdlReader.ReadInt32();// indicesSize

                    ss.Triangles = triangles;
                    ss.Vertices = vertices;

                    // Both lookups must be in range: the material index into _materialList, then
                    // the stored texture index into _textureList; a -1 entry or an empty list
                    // leaves Texture unset.
                    if (materialIndex >= 0 && materialIndex < _materialList.Count &&
                        _materialList[materialIndex] >= 0 && _materialList[materialIndex] < _textureList.Count)
                    {
                        ss.Texture = _textureList[_materialList[materialIndex]];
                    }

                    sll.PartList.Add(ss);
                }
            }

            _statistics.StatisticsLodList.Add(sll);
        }

        private void ProcessPbrm(int length)
        {
            // PBR MATERIAL 184 bytes blocs
            for (int count = 0; count < length / 184; count++)
            {
                // Each PBR entry is 44 bytes, a 4-byte texture index and 136 bytes, 184 in all;
                // the index is stored without the flag test used for MATE.
                _mdlReader.ReadBytes(44); // name 32 ; ao_txd 4; diffuse_power_scale 4; ....shinynessstrength 4; displacement_scale 4
                int textureIndex = _mdlReader.ReadInt32();
                _materialList.Add(textureIndex);
                _mdlReader.ReadBytes(136);
            }
        }

        private void ProcessText(int length)
        {
            // Each texture entry is 64 bytes
            for (int count = 0; count < length / 64; count++)
            {
                // Names are fixed 64-character fields padded with NUL characters, which Trim
                // removes.
                String texture = new string(_mdlReader.ReadChars(64)).Trim('\0');
                // _textureList serves the index lookups for parts, while the statistics copy is
                // the reported texture list.
                _textureList.Add(texture);
                _statistics.TextureList.Add(texture);
            }
        }

        /// <summary>
        /// new Guid(byte[]) requires exactly 16 bytes, so the chunk size decides whether this
        /// succeeds.
        /// </summary>
        private void ProcessMdlg(int length)
        {
            // FSX-Acceleration only (new file GUID)
            _statistics.Guid = new Guid(_mdlReader.ReadBytes(LimitToRemaining(length)));
        }

        private void ProcessMdln(int length)
        {
            _statistics.Name = new string(_mdlReader.ReadChars(LimitToRemaining(length)));
            _statistics.Name = _statistics.Name.Trim('\0');
        }

        /// <summary>
        /// Always reads six floats (24 bytes), whatever size the chunk declares.
        /// </summary>
        private void ProcessBbox()
        {
            // BBox
            float minX = _mdlReader.ReadSingle();
            float minY = _mdlReader.ReadSingle();
            float minZ = _mdlReader.ReadSingle();
            float maxX = _mdlReader.ReadSingle();
            float maxY = _mdlReader.ReadSingle();
            float maxZ = _mdlReader.ReadSingle();

            // Y and Z are swapped, so the stored Y is the file's third component.
            _statistics.BoundingBox.Min = new Vector3D(minX, minZ, minY);
            _statistics.BoundingBox.Max = new Vector3D(maxX, maxZ, maxY);
        }

        private void SetFsVersion(string ident)
        {
            switch (ident)
            {
                case "MDLX":
                    _statistics.Version = FsVersion.FSX;
                    break;
                case "PV20":
                    _statistics.Version = FsVersion.Prepar3Dv2;
                    break;
                case "PV44":
                    _statistics.Version = FsVersion.Prepar3Dv44;
                    break;
                case "MDL8":
                    _statistics.Version = FsVersion.FS2002;
                    break;
                case "GLTF":
                    _statistics.Version = FsVersion.MSFS2020;
                    break;
                // ReadStats calls this only with an accepted form tag, so only MDL9 reaches the
                // default branch.
                default:
                    // MDL9
                    _statistics.Version = FsVersion.FS2004;
                    break;
            }
        }

        private void InitializeMembers(string filename)
        {
            _statistics = new ObjectStatistics { FilePath = filename };
            _textureList = new List<string>();
            _materialList = new List<int>();
        }

        /// <summary>
        /// Gets the statistics.
        /// </summary>
        /// <param name="reader">BinaryReader Instance from a *.mdl file.</param>
        /// <param name="filename">The *.mdl filename.</param>
        public ObjectStatistics GetStatistics(BinaryReader reader, string filename)
        {
            // The caller's reader is used from its current position and is not closed here.
            _mdlReader = reader;
            return ReadStats(filename);
        }

        /// <summary>
        /// Gets the statistics.
        /// </summary>
        /// <param name="filename">Filename for the *.mdl file.Including path.</param>
        public ObjectStatistics GetStatistics(string filename)
        {
            // FileShare.ReadWrite allows opening a file another process holds for writing; ASCII
            // makes ReadChars consume one byte per character, which the fixed-size text fields
            // rely on.
            _mdlReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            ObjectStatistics statistics = ReadStats(filename);

            // The name falls back to the file name; for example, plane.mdl gives plane.
            if (String.IsNullOrEmpty(statistics.Name))
            {
                // Failsafe, should not happen with standard MDL
                statistics.Name = System.IO.Path.GetFileNameWithoutExtension(filename);
            }

            _mdlReader.Close();
            return statistics;
        }

        private int LimitToRemaining(int length)
        {
            long remaining = _mdlReader.BaseStream.Length - _mdlReader.BaseStream.Position;
            // Returns the declared size or the bytes left, whichever is smaller; for example,
            // length 100 with 40 bytes left gives 40.
            return (int)Math.Min(length, Math.Max(remaining, 0));
        }

        private bool ReadUnknownSection(string name, int length)
        {
            // A negative size cannot be skipped, so false lets the caller stop.
            if (length < 0)
                return false;

            // Check in the dictionnary
            if (_sectionInfoDict.TryGetValue(name, out RiffSectionInfo sectionInfo))
            {
                // Sections without children are skipped whole.
                if (!sectionInfo.HasChild)
                {
                    // No child = Read the entire section
                    int sectionLength = LimitToRemaining(length);
                    byte[] buffer = new byte[sectionLength];
                    _mdlReader.Read(buffer, 0, sectionLength);
                    return true;
                }

                // Has child: Read first $DataLen bytes and ignore the rest
                byte[] bufferChild = new byte[sectionInfo.DataLength];
                // Container sections consume only DataLength bytes, so the main loop then reads
                // their child chunks as ordinary chunks.
                _mdlReader.Read(bufferChild, 0, sectionInfo.DataLength);
                return true;
            }

            // Section not in the dictionnary = Read the entire section
            int unknownLength = LimitToRemaining(length);
            // Unlisted tags are skipped by their declared size, limited to the end of the file.
            byte[] buff = new byte[unknownLength];
            _mdlReader.Read(buff, 0, unknownLength);
            return true;
        }
    }
}
