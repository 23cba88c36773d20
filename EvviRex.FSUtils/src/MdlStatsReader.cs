/*
 * Scans a RIFF-structured model file chunk by chunk and collects summary statistics: version,
 * GUID, name, bounding box, textures, animation flag and per-LOD part counts. ReadStats checks the
 * header, then hands each chunk id to a Process method that consumes its known layout, or skips
 * the bytes. Texture names and material texture indices go into private lists that ProcessLode
 * resolves through. A part therefore gets a texture only when the TEXT and MATE or PBRM chunks
 * come before its LODE chunk. The reader and result live in fields that InitializeMembers resets
 * at the start of each read, so one instance handles one read at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EvviRex.Geometry;

namespace EvviRex.FSUtils
{
    public class MdlStatsReader
    {
        /// <summary>
        /// Maps a chunk id to whether that chunk contains child chunks and how long its own header
        /// data is; ReadUnknownSection uses it when skipping.
        /// </summary>
        private readonly Dictionary<string, RiffSectionInfo> _sectionInfoDict = RiffFormatInfo.GetFSXFormatInfo(true);

        private BinaryReader _mdlReader;
        private ObjectStatistics _stats;
        private List<string> _textureList;
        private List<int> _materialList;

        private ObjectStatistics ReadStats(string filename)
        {
            InitializeMembers(filename);

            // The start is recorded because the end is computed as this offset plus the RIFF size,
            // and a caller-supplied reader may not be at position 0.
            long mdlOffset = _mdlReader.BaseStream.Position;

            string riff = new string(_mdlReader.ReadChars(4));
            int size = _mdlReader.ReadInt32();
            string ident = new string(_mdlReader.ReadChars(4));

            // A file that is not RIFF, or whose form id is not listed, returns stats with only
            // FilePath set.
            if (riff != "RIFF")
            {
                return _stats;
            }

            if (ident != "MDLX" && ident != "PV20" && ident != "PV44" && ident != "MDL9" && ident != "MDL8" && ident != "GLTF")
            {
                return _stats;
            }

            SetFsVersion(ident);

            // The scan continues while one 8-byte chunk header still fits before mdlOffset + size.
            // With mdlOffset 0 and size 1000, the last chunk may start at byte 991.
            while (_mdlReader.BaseStream.Position + 8 < mdlOffset + size)
            {
                string chunkIdent = new string(_mdlReader.ReadChars(4));
                // Stops when the file ends before a size field, instead of letting ReadInt32 throw
                // at the end of the stream.
                if (_mdlReader.BaseStream.Length - _mdlReader.BaseStream.Position < 4)
                {
                    break;
                }
                int chunkSize = _mdlReader.ReadInt32();

                switch (chunkIdent)
                {
                    case "MDLG":
                        ProcessMdlg(chunkSize);
                        break;

                    case "MDLN":
                        ProcessMdln(chunkSize);
                        break;

                    case "BBOX":
                        ProcessBbox();
                        break;

                    case "TEXT":
                        ProcessText(chunkSize);
                        break;

                    // ReSharper disable once InconsistentNaming
                    case "MATE":
                    // ReSharper disable once InconsistentNaming
                    case "MAT3":
                        ProcessMate(chunkSize);
                        break;

                    case "PBRM":
                        ProcessPbrm(chunkSize);
                        break;

                    case "LODE":
                        ProcessLode(chunkSize);
                        break;

                    case "XANH":
                        ProcessXanh(chunkIdent, chunkSize);
                        break;

                    case "EMT1": // P3D only
                    case "SCRP": // P3D only?
                    case "UVST": // P3D only
                        ProcessP3dSpecific(chunkIdent, chunkSize);
                        break;

                    case "GXML":
                        ProcessGxml(chunkSize);
                        break;

                    default:
                        // Unlisted chunks are skipped by length. A negative length ends the scan
                        // and returns what has been read so far.
                        if (!ReadUnknownSection(chunkIdent, chunkSize))
                        {
                            return _stats;
                        }
                        break;
                }
            }

            return _stats;
        }
        private void ProcessXanh(string name, int length)
        {
            // Only the chunk's presence matters; its contents are skipped.
            _stats.HasAnimations = true;
            ReadUnknownSection(name, length);
        }
        private void ProcessP3dSpecific(string name, int length)
        {
            // Raises the version to at least Prepar3Dv4 by enum order, but never lowers a later
            // version.
            if (_stats.Version < FsVersion.Prepar3Dv4)
            {
                _stats.Version = FsVersion.Prepar3Dv4;
            }
            ReadUnknownSection(name, length);
        }
        private void ProcessMate(int length)
        {
            // A record is 120 bytes: three ints followed by 24, 16, 16 and 52 bytes. PV20 and PV44
            // files add 4 trailing bytes per record, making 124.
            int offsetSize = 120;

            if (_stats.Version == FsVersion.Prepar3Dv2 || _stats.Version == FsVersion.Prepar3Dv44)
            {
                offsetSize = 124;
            }

            for (int j = 0; j < length / offsetSize; j++)
            {
                int flags = _mdlReader.ReadInt32();
                _mdlReader.ReadInt32(); //zero
                int textureIndex = _mdlReader.ReadInt32();

                _mdlReader.ReadBytes(24);

                _mdlReader.ReadBytes(16); // ambient
                _mdlReader.ReadBytes(16); // diffuse
                _mdlReader.ReadBytes(52); //remaining materials
                if (_stats.Version == FsVersion.Prepar3Dv2 || _stats.Version == FsVersion.Prepar3Dv44)
                {
                    _mdlReader.ReadBytes(4);
                }

                // Flag bit 0x2 marks a material that uses its texture index. Other materials get
                // -1, so material numbers stay aligned with list positions for ProcessLode.
                if ((flags & 0x2) == 0x2)
                {
                    _materialList.Add(textureIndex);
                    continue;
                }
                else
                {
                    _materialList.Add(-1);
                }
            }
        }
        private void ProcessGxml(int length)
        {
            // Clamping keeps a size that runs past the end from requesting more characters than
            // remain. Malformed XML makes LoadXml throw an XmlException.
            string gxml = new string(_mdlReader.ReadChars(ClampToRemaining(length)));
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(gxml);
            XmlNode rootNode = xmlDocument.DocumentElement;

            if (rootNode != null)
            {
                // The guid and name attributes override values taken from earlier MDLG or MDLN
                // chunks.
                if (rootNode.Attributes.GetNamedItem("guid") != null)
                {
                    _stats.GUID = new Guid(rootNode.Attributes.GetNamedItem("guid").Value);
                }
                if (rootNode.Attributes.GetNamedItem("name") != null)
                {
                    _stats.Name = rootNode.Attributes.GetNamedItem("name").Value;
                }
            }
        }
        private void ProcessLode(int length)
        {
            var lod = new StatisticsLod {Value = _mdlReader.ReadInt32()};

            // Each PART record is 44 bytes: the 4-character id plus ten ints. For a length of 92,
            // the loop reads (92 - 4) / 44 = 2 parts.
            for (int k = 0; k < (length - 4) / 44; k++)
            {
                string partIdent = new string(_mdlReader.ReadChars(4)); // PART
                if (partIdent == "PART")
                {
                    var part = new StatisticsPart();
                    _mdlReader.ReadInt32(); //vertexlist
                    _mdlReader.ReadInt32(); //polygonlist
                    _mdlReader.ReadInt32(); //skininfo
                    int materialList = _mdlReader.ReadInt32();
                    _mdlReader.ReadInt32(); //vertextype
                    _mdlReader.ReadInt32();
                    int vertexCount = _mdlReader.ReadInt32();
                    _mdlReader.ReadInt32();
                    // The stored count is of indices, three per triangle, so 36 gives 12
                    // triangles.
                    int polygonCount = _mdlReader.ReadInt32() / 3;
                    _mdlReader.ReadInt32();

                    part.Triangles = polygonCount;
                    part.Vertices = vertexCount;

                    // Both indices are range-checked. A part whose material is -1, or whose index
                    // falls outside either list, gets no texture.
                    if (materialList >= 0 && materialList < _materialList.Count)
                    {
                        int textureIndex = _materialList[materialList];
                        if (textureIndex >= 0 && textureIndex < _textureList.Count)
                        {
                            part.Texture = _textureList[textureIndex];
                        }
                    }

                    lod.PartList.Add(part);
                }
            }

            _stats.LOD.Add(lod);
        }
        private void ProcessPbrm(int length)
        {
            // Each 184-byte record is 44 skipped bytes, the texture index, then 136 skipped bytes.
            // No flag is checked, so the index is stored as read.
            for (int j = 0; j < length / 184; j++)
            {
                _mdlReader.ReadBytes(44);

                int textureIndex = _mdlReader.ReadInt32();
                _materialList.Add(textureIndex);

                _mdlReader.ReadBytes(136);
            }
        }
        private void ProcessText(int length)
        {
            for (int j = 0; j < length / 64; j++)
            {
                // Names are fixed 64-character fields padded with NULs. Adding each name to the
                // private list gives it the index that materials refer to.
                string textureName = new string(_mdlReader.ReadChars(64)).Trim('\0');
                _textureList.Add(textureName);
                _stats.TextureList.Add(textureName);
            }
        }
        private void ProcessMdlg(int length)
        {
            // The Guid byte-array constructor requires exactly 16 bytes, so the chunk must hold
            // that many.
            _stats.GUID = new Guid(_mdlReader.ReadBytes(ClampToRemaining(length)));
        }
        private void ProcessMdln(int length)
        {
            _stats.Name = new string(_mdlReader.ReadChars(ClampToRemaining(length)));
            _stats.Name = _stats.Name.Trim('\0');
        }
        private void ProcessBbox()
        {
            // Reads two corners of three floats each; only these 24 bytes are read, whatever the
            // chunk size.
            float n1X = _mdlReader.ReadSingle();
            float n1Y = _mdlReader.ReadSingle();
            float n1Z = _mdlReader.ReadSingle();
            float n2X = _mdlReader.ReadSingle();
            float n2Y = _mdlReader.ReadSingle();
            float n2Z = _mdlReader.ReadSingle();

            // Y and Z are swapped when building the vectors, so file order x, y, z becomes (x, z,
            // y).
            _stats.BoundingBox.min = new Vector3D(n1X, n1Z, n1Y);
            _stats.BoundingBox.max = new Vector3D(n2X, n2Z, n2Y);
        }
        private void SetFsVersion(string ident)
        {
            // MDL9 has no case of its own and falls into the FS2004 default.
            switch (ident)
            {
                case "MDLX":
                    _stats.Version = FsVersion.FSX;
                    break;
                case "PV20":
                    _stats.Version = FsVersion.Prepar3Dv2;
                    break;
                case "PV44":
                    _stats.Version = FsVersion.Prepar3Dv44;
                    break;
                case "MDL8":
                    _stats.Version = FsVersion.FS2002;
                    break;
                case "GLTF":
                    _stats.Version = FsVersion.MSFS;
                    break;
                default:
                    _stats.Version = FsVersion.FS2004;
                    break;
            }
        }
        private void InitializeMembers(string filename)
        {
            _stats = new ObjectStatistics { FilePath = filename };
            _textureList = new List<string>();
            _materialList = new List<int>();
        }
        public ObjectStatistics GetStatistics(BinaryReader reader, string filename)
        {
            // Uses the caller's reader from its current position and leaves it open. Unlike the
            // filename overload, it does not fill in a missing name.
            _mdlReader = reader;
            ObjectStatistics stats = ReadStats(filename);

            return stats;
        }
        public ObjectStatistics GetStatistics(string filename)
        {
            // ASCII makes each ReadChars character one byte, which the fixed 4- and 64-character
            // fields depend on. FileShare.ReadWrite allows the file to stay open for writing
            // elsewhere during the read.
            _mdlReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), System.Text.Encoding.ASCII);

            ObjectStatistics stats = ReadStats(filename);
            // A missing or empty name falls back to the file name without its extension.
            if (string.IsNullOrEmpty(stats.Name))
            {
                stats.Name = Path.GetFileNameWithoutExtension(filename);
            }

            _mdlReader.Close();

            return stats;
        }
        private int ClampToRemaining(int length)
        {
            long remaining = _mdlReader.BaseStream.Length - _mdlReader.BaseStream.Position;
            // Limits a requested length to the bytes left: 500 with 120 remaining gives 120, and a
            // negative request gives 0.
            return (int)Math.Max(0, Math.Min(length, remaining));
        }
        private bool ReadUnknownSection(string name, int length)
        {
            if (length < 0)
            {
                return false;
            }

            length = ClampToRemaining(length);

            if (_sectionInfoDict.TryGetValue(name, out var section))
            {
                // For a chunk with children, only its header data is consumed, so the main loop
                // reads the children next as if they were top-level chunks.
                if (!section.HasChild)
                {
                    var sectionValue = new byte[length];
                    _mdlReader.Read(sectionValue, 0, length);
                    return true;
                }
                var childValue = new byte[section.DataLength];
                _mdlReader.Read(childValue, 0, section.DataLength);
                return true;
            }
            // Ids absent from the map are skipped by their full, clamped length.
            var unknownValue = new byte[length];
            _mdlReader.Read(unknownValue, 0, length);
            return true;
        }
    }
}
