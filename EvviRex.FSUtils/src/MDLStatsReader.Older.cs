/*
 * Extracts summary statistics from a model file in a RIFF-style chunk layout without building a
 * tree. A GetStatistics overload stores a BinaryReader in a shared field, then ReadStats checks
 * the RIFF header and form type, sets a version from it, and walks the following chunks in one
 * flat loop. Known tags fill the ObjectStatistics directly; other chunks go through
 * ReadUnknownSection, which uses the FSX table to skip either a whole leaf or only a container's
 * header, so the same loop then meets the container's children. Textures and materials must come
 * before LODE chunks for part textures to resolve.
 */
using EvviRex.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvviRex.FSUtils
{
    /// <summary>
    /// A small and fast mdl reader specialized to retrieve metadata
    /// </summary>
    public class MDLStatsReader
    {
        /// <summary>
        /// Set by each GetStatistics call before ReadStats runs and read by every helper, so calls
        /// on one instance must not overlap.
        /// </summary>
        private BinaryReader mdlReader;

        /// <summary>
        /// Built from the reader variant of the FSX table, in which LODE is a leaf and several
        /// animation tags are containers with fixed header sizes; ReadUnknownSection uses it to
        /// decide how many bytes to skip.
        /// </summary>
        private readonly Dictionary<string, RIFFSectionInfo> sectionInfoDict;

        public MDLStatsReader()
        {
            sectionInfoDict = RIFFFormatInfo.GetFSXFormatInfo(true);
        }

        /// <summary>
        /// Read stats
        /// </summary>
        private ObjectStatistics ReadStats(string filename)
        {
            ObjectStatistics os = new ObjectStatistics { FilePath = filename };
            string name;
            string formatId;
            int length;
            int parlen;
            List<string> texturesOrderList = new List<string>();
            List<int> textureIndices = new List<int>();

            // Position of the RIFF header itself; the loop bound below is measured from here.
            long pos = mdlReader.BaseStream.Position;
            name = new string(mdlReader.ReadChars(4));//read name
            parlen = mdlReader.ReadInt32();//read parent length
            formatId = new string(mdlReader.ReadChars(4));//read format ID

            // A stream that does not start with RIFF, or carries a form type not listed here,
            // returns stats holding only FilePath.
            if (name == "RIFF")
            {//should be true

                if (formatId == "MDLX" ||//FSX MDL
                    formatId == "PV20" ||//P3DV2 MDL
                    formatId == "PV44" ||//P3DV4.4 MDL
                    formatId == "MDL9" ||//FS2004 MDL
                    formatId == "MDL8")//FS2002 MDL
                {
                    #region For FSX and UP it does not have to be the first in the model
                    if (formatId == "MDLX")
                    {
                        os.Version = FSVersion.FSX;
                    }
                    else if (formatId == "PV20")
                    {
                        os.Version = FSVersion.Prepar3Dv2;
                    }
                    else if (formatId == "PV44")
                    {
                        os.Version = FSVersion.Prepar3Dv44;
                    }
                    else if (formatId == "MDL8")
                    {
                        os.Version = FSVersion.FS2002;
                    }
                    else
                    {
                        os.Version = FSVersion.FS2004;
                    }
                    #endregion

                    // With pos 0 and parlen 1000 the loop continues while the position is below
                    // 992, so it stops before a trailing fragment too short for a chunk header.
                    while (mdlReader.BaseStream.Position + 8 < pos + parlen)//continue for the full parent
                    {
                        name = new string(mdlReader.ReadChars(4));//read name
                        // When fewer than 4 bytes remain after the tag, the loop ends and the
                        // stats gathered so far are returned.
                        if (mdlReader.BaseStream.Length - mdlReader.BaseStream.Position >= 4)
                        {//We at least need 4 bytes for a length

                            length = mdlReader.ReadInt32();//read length of chunk

                            switch (name)
                            {
                                case "MDLG":
                                    // The chunk length, clamped to what is left in the stream,
                                    // decides how many bytes reach the Guid constructor.
                                    os.GUID = new Guid(mdlReader.ReadBytes(LimitToRemaining(length)));//assume chunk contains a valid guid
                                    break;
                                case "MDLN":
                                    os.Name = new string(mdlReader.ReadChars(LimitToRemaining(length)));
                                    // Names are stored null-padded, so the padding is trimmed.
                                    os.Name = os.Name.Trim(new char[] { '\0' });
                                    break;
                                case "BBOX":
                                    // Exactly six floats (24 bytes) are read here, whatever the
                                    // chunk length says.
                                    float minX = mdlReader.ReadSingle();
                                    float minY = mdlReader.ReadSingle();
                                    float minZ = mdlReader.ReadSingle();
                                    //Next is max. Swap Y and Z
                                    float maxX = mdlReader.ReadSingle();
                                    float maxY = mdlReader.ReadSingle();
                                    float maxZ = mdlReader.ReadSingle();

                                    os.BoundingBox.min = new Vector3d(minX, minZ, minY);
                                    os.BoundingBox.max = new Vector3d(maxX, maxZ, maxY);
                                    break;
                                case "TEXT":
                                    // Each texture name occupies a fixed 64-byte slot, so a length
                                    // of 192 gives 3 names and any remainder below 64 bytes is not
                                    // read. The name is added to both lists so it can later be
                                    // found by its position.
                                    for (int i = 0; i < length / 64; i++)
                                    {
                                        string texture = new string(mdlReader.ReadChars(64)).Trim(new char[] { '\0' });
                                        texturesOrderList.Add(texture);
                                        os.TextureList.Add(texture);
                                    }
                                    break;
                                case "MATE":
                                case "MAT3":
                                    // A material record is three 4-byte ints plus 24+16+16+52
                                    // skipped bytes, 120 in all; the Prepar3Dv2 and Prepar3Dv44
                                    // forms add 4 more bytes, giving 124.
                                    int chunkSize = 120;
                                    if (os.Version == FSVersion.Prepar3Dv2 ||
                                        os.Version == FSVersion.Prepar3Dv44)
                                    {
                                        chunkSize = 124;
                                    }

                                    for (int i = 0; i < length / chunkSize; i++)
                                    {
                                        int mapFlags = mdlReader.ReadInt32();
                                        mdlReader.ReadInt32();// mapBits
                                        int textureIndex = mdlReader.ReadInt32();

                                        mdlReader.ReadBytes(24);
                                        mdlReader.ReadBytes(16);
                                        mdlReader.ReadBytes(16);
                                        mdlReader.ReadBytes(52);
                                        if (os.Version == FSVersion.Prepar3Dv2 ||
                                            os.Version == FSVersion.Prepar3Dv44)
                                        {
                                            mdlReader.ReadBytes(4);
                                        }

                                        // Bit 0x02 of the map flags marks the record's texture
                                        // index as used; otherwise -1 is stored, so the entry
                                        // keeps its material position but resolves to no texture.
                                        if ((mapFlags & 0x02) == 0x02)
                                        {
                                            textureIndices.Add(textureIndex);
                                        }
                                        else
                                        {
                                            textureIndices.Add(-1);
                                        }
                                    }
                                    break;
                                case "PBRM":
                                    // Each record is 184 bytes: 44 skipped, a 4-byte texture
                                    // index, then 136 skipped; the index is kept without any flag
                                    // check. MATE, MAT3 and PBRM entries all append to the same
                                    // textureIndices list in the order they are met.
                                    for (int i = 0; i < length / 184; i++)
                                    {
                                        mdlReader.ReadBytes(44);
                                        int textureIndex = mdlReader.ReadInt32();
                                        textureIndices.Add(textureIndex);
                                        mdlReader.ReadBytes(136);
                                    }
                                    break;
                                case "LODE":
                                    StatisticsLOD so = new StatisticsLOD();
                                    so.Value = mdlReader.ReadInt32();
                                    // After the 4-byte LOD value, entries are taken as 44 bytes
                                    // each, a 4-byte tag plus ten 32-bit ints; a length of 92
                                    // gives (92-4)/44 = 2 entries.
                                    for (int e = 0; e < (length - 4) / 44; e++)
                                    {
                                        name = new string(mdlReader.ReadChars(4));
                                        if (name == "PART")
                                        {
                                            StatisticsPart sp = new StatisticsPart();
                                            int bitflags = mdlReader.ReadInt32();
                                            int partType = mdlReader.ReadInt32();
                                            int meshType = mdlReader.ReadInt32();

                                            int materialIndex = mdlReader.ReadInt32();
                                            int blendMode = mdlReader.ReadInt32();
                                            int meshFlags2 = mdlReader.ReadInt32();

                                            int numVerts = mdlReader.ReadInt32();
                                            int typeFlags = mdlReader.ReadInt32();

                                            // The index count is divided by 3 to give triangles,
                                            // so 300 indices count as 100 triangles.
                                            int numIndices = mdlReader.ReadInt32() / 3;
                                            int primType = mdlReader.ReadInt32();

                                            sp.Triangles = numIndices;
                                            sp.Vertices = numVerts;

                                            // The material index selects an entry in
                                            // textureIndices, which in turn selects a name in
                                            // texturesOrderList; an out-of-range or -1 value
                                            // leaves the part without a texture.
                                            if (materialIndex >= 0 &&
                                                materialIndex < textureIndices.Count &&
                                                textureIndices[materialIndex] >= 0 &&
                                                textureIndices[materialIndex] < texturesOrderList.Count)
                                            {
                                                sp.Texture = texturesOrderList[textureIndices[materialIndex]];
                                            }
                                            so.PartList.Add(sp);
                                        }
                                    }
                                    os.LOD.Add(so);
                                    break;
                                case "XANH":
                                    // Any XANH chunk marks the model as animated; its body is then
                                    // skipped like an unknown chunk.
                                    os.HasAnimations = true;
                                    ReadUnknownSection(name, length);
                                    break;
                                case "EMT1":
                                case "SCRP":
                                case "UVST":
                                    // These tags set the version to Prepar3Dv4 unless it is
                                    // already Prepar3Dv44, so a MATE or MAT3 chunk read after this
                                    // point uses the 120-byte stride.
                                    if (os.Version != FSVersion.Prepar3Dv44)
                                    {
                                        os.Version = FSVersion.Prepar3Dv4;
                                    }
                                    ReadUnknownSection(name, length);
                                    break;
                                default:
                                    //return if error
                                    if (!ReadUnknownSection(name, length))
                                    {
                                        return os;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return os;
        }

        /// <summary>
        /// Reads from the reader's current position and leaves the reader open, so the caller keeps
        /// ownership; unlike the file-name overload, no name fallback is applied.
        /// </summary>
        public ObjectStatistics GetStatistics(BinaryReader reader, string filename)
        {
            mdlReader = reader;
            return ReadStats(filename);
        }

        public ObjectStatistics GetStatistics(string filename)
        {
            // ASCII encoding makes ReadChars consume one byte per character, so each
            // four-character tag spans exactly 4 bytes; FileShare.ReadWrite lets the file be
            // opened while other handles have it open for writing.
            mdlReader = new BinaryReader(new FileInfo(filename).Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
            ObjectStatistics os = ReadStats(filename);

            // When no MDLN chunk supplied a name, the file name without its extension is used
            // instead.
            if (string.IsNullOrEmpty(os.Name))
            {
                os.Name = Path.GetFileNameWithoutExtension(filename);
            }

            mdlReader.Close();

            return os;
        }

        /// <summary>
        /// Clamps a chunk length to the bytes left in the stream: a length of 100 with 40 bytes
        /// remaining gives 40, and when remaining is negative and below length the result is 0.
        /// </summary>
        private int LimitToRemaining(int length)
        {
            long remaining = mdlReader.BaseStream.Length - mdlReader.BaseStream.Position;
            return remaining < length ? (int)Math.Max(remaining, 0L) : length;
        }

        /// <summary>
        /// Skips a chunk whose tag and length are already read. A leaf, or a tag missing from the
        /// table, is skipped by its full length clamped to the stream; a listed container skips
        /// only its DataLength header bytes, so its children are read next by the main loop as
        /// separate chunks.
        /// </summary>
        private bool ReadUnknownSection(string name, int length)
        {
            if (length < 0)
            {
                return false;
            }
            length = LimitToRemaining(length);
            if (sectionInfoDict.TryGetValue(name, out RIFFSectionInfo rsi))
            {
                if (!rsi.HasChild)
                {
                    byte[] sectionData = new byte[length];
                    mdlReader.Read(sectionData, 0, length);
                    return true;
                }
                byte[] headerData = new byte[rsi.DataLength];
                mdlReader.Read(headerData, 0, rsi.DataLength);
                return true;
            }
            byte[] unknownData = new byte[length];
            mdlReader.Read(unknownData, 0, length);
            return true;
        }
    }
}
