/*
 * Describes RIFF chunk layouts as tables mapping each four-character tag to whether the chunk
 * holds subchunks and how many header bytes come before them, and uses such a table to read a file
 * into a tree. RIFFObject.Read parses the root header, then ReadChildren recurses into every chunk
 * the table marks as a container and stores leaf bodies as raw bytes; Write serializes the tree
 * through the inherited WriteToStream. The GetFSXFormatInfo flag switches between the flat LODE
 * layout that MDLStatsReader parses itself and a layout where LODE contains PART chunks.
 */
using System.Collections.Generic;
using System.IO;

namespace EvviRex.FSUtils
{
    public static class RIFFFormatInfo
    {
        /// <summary>
        /// In this layout RIFF is a container whose 4-byte header is the form type, and EXTE is the
        /// only other container.
        /// </summary>
        public static Dictionary<string, RIFFSectionInfo> GetFS2004FormatInfo()
        {
            return new Dictionary<string, RIFFSectionInfo>()
            {
                {"RIFF", new RIFFSectionInfo(true, 4)},
                {"MDLH", new RIFFSectionInfo(false, 0)},
                {"ISFT", new RIFFSectionInfo(false, 0)},
                {"CRAS", new RIFFSectionInfo(false, 0)},
                {"BBOX", new RIFFSectionInfo(false, 0)},
                {"DICT", new RIFFSectionInfo(false, 0)},
                {"SHAD", new RIFFSectionInfo(false, 0)},
                {"EXTE", new RIFFSectionInfo(true, 0)},
                {"TEXT", new RIFFSectionInfo(false, 0)},
                {"MATE", new RIFFSectionInfo(false, 0)},
                {"VERT", new RIFFSectionInfo(false, 0)},
                {"BGL ", new RIFFSectionInfo(false, 0)},
                {"TRAN", new RIFFSectionInfo(false, 0)},
                {"ANIP", new RIFFSectionInfo(false, 0)},
                {"ANIC", new RIFFSectionInfo(false, 0)},
                {"SCEN", new RIFFSectionInfo(false, 0)},
                {"ATTA", new RIFFSectionInfo(false, 0)},
                {"ATTO", new RIFFSectionInfo(false, 0)},
                {"PLAT", new RIFFSectionInfo(false, 0)},
            };
        }

        /// <summary>
        /// After the shared tags, a branch on mdlReader decides the rest: true makes LODE a leaf
        /// and ANIB, XANL, XANI and XANS containers with 8, 0, 45 and 12 header bytes; false makes
        /// LODE a container with a 4-byte header, PART and ANIB leaves, and SHAM a container.
        /// Dictionary.Add throws on a repeated key, so a tag may appear only once across the shared
        /// lines and either branch.
        /// </summary>
        public static Dictionary<string, RIFFSectionInfo> GetFSXFormatInfo(bool mdlReader = true)
        {
            Dictionary<string, RIFFSectionInfo> rileInfo = new Dictionary<string, RIFFSectionInfo>();
            rileInfo.Add("RIFF", new RIFFSectionInfo(true, 4));
            rileInfo.Add("MDLH", new RIFFSectionInfo(false, 0));
            rileInfo.Add("MDLG", new RIFFSectionInfo(false, 0));
            rileInfo.Add("MDLN", new RIFFSectionInfo(false, 0));
            rileInfo.Add("SMAP", new RIFFSectionInfo(false, 0));
            rileInfo.Add("PARA", new RIFFSectionInfo(false, 0));
            rileInfo.Add("CRAS", new RIFFSectionInfo(false, 0));
            rileInfo.Add("BBOX", new RIFFSectionInfo(false, 0));
            rileInfo.Add("RADI", new RIFFSectionInfo(false, 0));
            rileInfo.Add("MDLD", new RIFFSectionInfo(true, 0));
            rileInfo.Add("TEXT", new RIFFSectionInfo(false, 0));
            rileInfo.Add("MATE", new RIFFSectionInfo(false, 0));
            rileInfo.Add("MAT3", new RIFFSectionInfo(false, 0));
            rileInfo.Add("PBRM", new RIFFSectionInfo(false, 0));
            rileInfo.Add("INDE", new RIFFSectionInfo(false, 0));
            rileInfo.Add("IND3", new RIFFSectionInfo(false, 0));
            rileInfo.Add("INDX", new RIFFSectionInfo(false, 0));
            rileInfo.Add("VERB", new RIFFSectionInfo(true, 0));
            rileInfo.Add("VERT", new RIFFSectionInfo(false, 0));
            rileInfo.Add("TANS", new RIFFSectionInfo(false, 0));
            rileInfo.Add("VTXC", new RIFFSectionInfo(false, 0));
            rileInfo.Add("BMAP", new RIFFSectionInfo(false, 0));
            rileInfo.Add("SKIN", new RIFFSectionInfo(false, 0));
            rileInfo.Add("TRAN", new RIFFSectionInfo(false, 0));
            rileInfo.Add("IKJC", new RIFFSectionInfo(false, 0));
            rileInfo.Add("IKCL", new RIFFSectionInfo(false, 0));
            rileInfo.Add("VISL", new RIFFSectionInfo(false, 0));
            rileInfo.Add("MREC", new RIFFSectionInfo(false, 0));
            rileInfo.Add("MRE2", new RIFFSectionInfo(false, 0));
            rileInfo.Add("MREI", new RIFFSectionInfo(false, 0));
            rileInfo.Add("MRI2", new RIFFSectionInfo(false, 0));
            rileInfo.Add("AMAP", new RIFFSectionInfo(false, 0));
            rileInfo.Add("SCEN", new RIFFSectionInfo(false, 0));
            rileInfo.Add("SGAL", new RIFFSectionInfo(false, 0));
            rileInfo.Add("SGVL", new RIFFSectionInfo(false, 0));
            rileInfo.Add("SGJC", new RIFFSectionInfo(false, 0));
            rileInfo.Add("SGBR", new RIFFSectionInfo(false, 0));
            rileInfo.Add("SGBN", new RIFFSectionInfo(false, 0));
            rileInfo.Add("LODT", new RIFFSectionInfo(true, 0));
            
            if (mdlReader)
            {
                rileInfo.Add("LODE", new RIFFSectionInfo(false, 0));
                rileInfo.Add("ANIB", new RIFFSectionInfo(true, 8));
                rileInfo.Add("SHAM", new RIFFSectionInfo(false, 0));
                rileInfo.Add("XANH", new RIFFSectionInfo(false, 0));
                rileInfo.Add("XANL", new RIFFSectionInfo(true, 0));
                rileInfo.Add("XANI", new RIFFSectionInfo(true, 45));
                rileInfo.Add("XAPS", new RIFFSectionInfo(false, 0));
                rileInfo.Add("XAPC", new RIFFSectionInfo(false, 0));
                rileInfo.Add("XANS", new RIFFSectionInfo(true, 12));
                rileInfo.Add("XANK", new RIFFSectionInfo(false, 0));
            }
            else
            {
                rileInfo.Add("LODE", new RIFFSectionInfo(true, 4));
                rileInfo.Add("PART", new RIFFSectionInfo(false, 0));
                rileInfo.Add("ANIB", new RIFFSectionInfo(false, 0));
                rileInfo.Add("SHAM", new RIFFSectionInfo(true, 0));
            }
            rileInfo.Add("REFL", new RIFFSectionInfo(true, 0));
            rileInfo.Add("REFP", new RIFFSectionInfo(false, 0));
            rileInfo.Add("ATTO", new RIFFSectionInfo(false, 0));
            rileInfo.Add("PLAL", new RIFFSectionInfo(true, 0));
            rileInfo.Add("PLAT", new RIFFSectionInfo(false, 0));
            rileInfo.Add("SCRP", new RIFFSectionInfo(false, 0));
            rileInfo.Add("UVST", new RIFFSectionInfo(false, 0));
            rileInfo.Add("EMT1", new RIFFSectionInfo(false, 0));
            
            return rileInfo;
        }
    }

    public class RIFFObject : RIFFSection
    {
        private Dictionary<string, RIFFSectionInfo> riffFormatInfo;
        private BinaryReader riffReader;

        public RIFFObject() { }

        /// <summary>
        /// Each call replaces the table and the reader; the root's 12 header bytes are tag, length
        /// and a 4-byte form type, and the last of these is kept as Data.
        /// </summary>
        public void Read(string filename, Dictionary<string, RIFFSectionInfo> formatInfo)
        {
            riffFormatInfo = formatInfo;

            riffReader = new BinaryReader(new FileStream(filename, FileMode.Open, FileAccess.Read));
            string name = new string(riffReader.ReadChars(4));
            int length = riffReader.ReadInt32();
            byte[] data = riffReader.ReadBytes(4);

            Name = name;
            Data = data;
            ReadChildren(this, length);

            riffReader.Close();
        }

        /// <summary>
        /// Reads consecutive chunks into riff until the span of parlen bytes from the current
        /// position, less 4, is used up. For the root, reading starts at position 12, so a length
        /// of 1000 gives a bound of 1012 - 4 = 1008, the end of an 8 + 1000 byte file, because the
        /// length already counts the 4 form-type bytes.
        /// </summary>
        private void ReadChildren(RIFFSection riff, int parlen)
        {
            long pos = this.riffReader.BaseStream.Position + (long)parlen;
            while (this.riffReader.BaseStream.Position < pos - 4L)
            {
                string name = new string(this.riffReader.ReadChars(4));
                int length = this.riffReader.ReadInt32();
                RIFFSection ss = new RIFFSection();
                ss.Name = name;
                // A tag absent from the table makes the dictionary indexer throw
                // KeyNotFoundException, which ends the read.
                if (riffFormatInfo[name].HasChild)
                {
                    // A container's fixed header is read as its Data before recursing, and the
                    // length minus that header is passed on, so the child span ends where the
                    // container ends.
                    if (riffFormatInfo[name].DataLength > 0)
                    {
                        ss.Data = this.riffReader.ReadBytes(riffFormatInfo[name].DataLength);
                    }
                    this.ReadChildren(ss, length - riffFormatInfo[name].DataLength);
                }
                else
                {
                    // Leaf bodies are clamped to the bytes remaining in the stream.
                    ss.Data = this.riffReader.ReadBytes(LimitToRemaining(length));
                }
                riff.AddChild(ss);
            }
        }

        /// <summary>
        /// Same clamping as in MDLStatsReader: a length of 100 with 40 bytes left gives 40, and a
        /// negative remaining count below length gives 0.
        /// </summary>
        private int LimitToRemaining(int length)
        {
            long remaining = riffReader.BaseStream.Length - riffReader.BaseStream.Position;
            return remaining < length ? (int)System.Math.Max(remaining, 0L) : length;
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file, and the output is whatever the inherited
        /// WriteToStream emits for this tree.
        /// </summary>
        public void Write(string filename)
        {
            using (BinaryWriter writer = new BinaryWriter(new FileStream(filename, FileMode.Create)))
            {
                WriteToStream(writer);
                writer.Close();
            }
        }
    }

    /// <summary>
    /// Per-tag layout rule: HasChild marks a container, and DataLength is the number of header
    /// bytes read before its children; both readers ignore DataLength for leaves.
    /// </summary>
    public class RIFFSectionInfo
    {
        public bool HasChild { get; set; }
        public int DataLength { get; set; }

        public RIFFSectionInfo(bool hasChild, int dataLength)
        {
            HasChild = hasChild;
            DataLength = dataLength;
        }
    }
}
